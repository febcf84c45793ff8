/*
 * Shows a parameter as a labelled combo box and keeps its selected index in sync with the view
 * model while the view is active. On activation it binds header, comment, enabled state and items
 * one way, writes user selections into ViewInputValue, applies SetViewValue values to the combo
 * box, then calls OnRefresh.
 */
using ReactiveUI;
using Splat;
using System;
using System.IO;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Customizer.ViewModels.Parameter;

namespace Customizer.Views.Parameter;

public partial class UnitDropdownView : ViewBase<UnitDropdownViewModel>
{
    public UnitDropdownView()
    {
        InitializeComponent();

        this.WhenActivated(d =>
        {
            if (ViewModel is null)
            {
                this.Log().Error("View model is null");
                // Activation cannot continue without a view model, so it logs and throws.
                throw new InvalidDataException("View model is null");
            }

            this.OneWayBind(ViewModel, vm => vm.Header, view => view.Root.Header)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.Comment, view => view.Root.Description)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.IsEnabled, view => view.ComboBox.IsEnabled)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.Items, view => view.ComboBox.ItemsSource)
                .DisposeWith(d);

            // interaction
            Observable
                .FromEventPattern(ComboBox, "SelectionChanged")
                .ObserveOn(ViewModel.MainThreadScheduler!)
                .Select(x => x.EventArgs as SelectionChangedEventArgs)
                .Subscribe(x =>
                {
                    // Events whose arguments are not SelectionChangedEventArgs are ignored.
                    if (x is null || ViewModel is null)
                        return;

                    ViewModel.ViewInputValue = ComboBox.SelectedIndex;
                })
                .DisposeWith(d);

            ViewModel.SetViewValue
                .ObserveOn(ViewModel!.MainThreadScheduler!)
                .Subscribe(x =>
                {
                    // A null value selects the first item, index 0.
                    ComboBox.SelectedIndex = x ?? 0;
                })
                .DisposeWith(d);

            // Called only after every binding and subscription is attached.
            ViewModel.OnRefresh();
        });
    }
}
