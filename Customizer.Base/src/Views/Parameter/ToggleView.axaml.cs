/*
 * Shows a boolean parameter as a toggle switch inside a settings-style root control, with header,
 * description, enabled state and on/off labels bound one way from the view model. Switch changes
 * flow to the view model's ViewInputValue, and values from its SetViewValue stream set the switch,
 * both observed on its main-thread scheduler.
 */
using Avalonia.Input;
using Avalonia.Interactivity;
using FluentAvalonia.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text.Json;
using Customizer.Interfaces;
using Customizer.ViewModels.Parameter;
using Avalonia;
using Avalonia.Markup.Xaml;
using Avalonia.Styling;
using System.ComponentModel;
using FluentAvalonia.UI.Controls;
using Avalonia.Controls;
using Avalonia.Markup.Xaml.Templates;
using DynamicData.Binding;
using ReactiveUI;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Primitives;
using DynamicData;

namespace Customizer.Views.Parameter
{
    public partial class ToggleView : ViewBase<ToggleViewModel>
    {
        public ToggleView()
        {
            this.InitializeComponent();

            this.WhenActivated(disposables =>
            {
                this.OneWayBind(ViewModel, vm => vm.Header, view => view.Root.Header)
                    .DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.Comment, view => view.Root.Description)
                    .DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.IsEnabled, view => view.Switch.IsEnabled)
                    .DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.PositiveLabel, view => view.Switch.OnContent)
                    .DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.NegativeLabel, view => view.Switch.OffContent)
                    .DisposeWith(disposables);

                // The event is subscribed by name, and each notification is marshalled to the view
                // model's scheduler before handling.
                Observable.FromEventPattern(Switch, "IsCheckedChanged")
                    .ObserveOn(ViewModel!.MainThreadScheduler)
                    .Select(x => x.EventArgs as RoutedEventArgs)
                    .Subscribe(x =>
                    {
                        // Skips notifications whose args are not routed events, or that arrive
                        // when no view model is attached.
                        if(x is null || ViewModel is null)
                            return;

                        // An indeterminate (null) state is sent as false.
                        ViewModel.ViewInputValue = Switch.IsChecked!.GetValueOrDefault();
                    }).DisposeWith(disposables);

                // A change made here raises IsCheckedChanged, so the handler above also writes the
                // value back to ViewInputValue.
                ViewModel!.SetViewValue.ObserveOn(ViewModel.MainThreadScheduler)
                    .Subscribe(x => { Switch.IsChecked = x; })
                    .DisposeWith(disposables);

                // Runs after both subscriptions exist, so any value it pushes through SetViewValue
                // reaches the switch.
                ViewModel.OnRefresh();
            });
        }

        protected override void OnInitialized()
        {
            // Event parameters get the nested theme only if the application defines that resource;
            // otherwise the default theme stays.
            if (ViewModel!.IsEvent && Application.Current!.TryGetResource("NestedSettingsExpander", out var res))
            {
                Root.Theme = res as ControlTheme;
            }

            base.OnInitialized();
        }
    }
}
