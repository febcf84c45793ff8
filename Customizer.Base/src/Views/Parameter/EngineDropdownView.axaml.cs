/*
 * Shows a settings row whose header and description come from the view model, with a combo box of
 * its items. While the view is active, those values flow one way from the view model; user
 * selections write the index back to ViewInputValue, and SetViewValue values set the index, both
 * on the view model's main-thread scheduler.
 */
using ReactiveUI;
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.ReactiveUI;
using Avalonia.Data;
using Avalonia.Controls.Primitives;
using Avalonia.Markup.Xaml;
using Avalonia.Layout;
using Customizer.ViewModels;
using Customizer.Views;
using Customizer.ViewModels.Parameter;
using FluentAvalonia.UI.Controls;
using Avalonia.Reactive;
using System.Runtime.InteropServices.JavaScript;

namespace Customizer.Views.Parameter;

public class EngineDropdownView : ViewBase<EngineDropdownViewModel>
{
    #region insider
    internal FASettingsExpander Root;
    internal ComboBox ComboBox;
    #endregion

    public EngineDropdownView() : base()
    {
        // Must run first, since the activation bindings below dereference Root and ComboBox.
        InitializeComponent();

        this.WhenActivated(d =>
        {
            this.OneWayBind(ViewModel,
                vm => vm.Header,
                view => view.Root.Header)
            .DisposeWith(d);

            this.OneWayBind(ViewModel,
                vm => vm.Comment,
                view => view.Root.Description)
            .DisposeWith(d);

            this.OneWayBind(ViewModel,
                vm => vm.IsEnabled,
                view => view.ComboBox.IsEnabled)
            .DisposeWith(d);

            this.OneWayBind(ViewModel,
                vm => vm.Items,
                view => view.ComboBox.ItemsSource)
            .DisposeWith(d);


            // The event is hooked by its string name, so renaming it would only fail at runtime.
            Observable.FromEventPattern(ComboBox, "SelectionChanged")
             .ObserveOn(ViewModel.MainThreadScheduler).Select(x => x.EventArgs as Avalonia.Controls.SelectionChangedEventArgs)
             .Subscribe((x) =>
             {
                 if (x is null || ViewModel is null)
                     return;
                 ViewModel.ViewInputValue = ComboBox.SelectedIndex;
             })
             .DisposeWith(d);

            ViewModel.SetViewValue
            .ObserveOn(ViewModel.MainThreadScheduler)
            .Subscribe(x =>
            {
                // A null value selects the first item.
                ComboBox.SelectedIndex = x??0;
            })
            .DisposeWith(d);

            // Runs only after the bindings and subscriptions above are in place.
            ViewModel.OnRefresh();
        });
    }

    /// <summary>
    /// With loadXaml false the markup is not loaded, but the named controls are still looked up.
    /// </summary>
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }
        Root = this.FindNameScope()?.Find<FluentAvalonia.UI.Controls.FASettingsExpander>("Root");
        ComboBox = this.FindNameScope()?.Find<Avalonia.Controls.ComboBox>("ComboBox");
    }
}
