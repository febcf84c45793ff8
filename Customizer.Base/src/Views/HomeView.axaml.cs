/*
 * Connects the tab control to HomeViewModel while the view is active, mirroring its tab list,
 * selection and add command, and forwarding tab close requests to the view model's RemoveTab.
 */
using Avalonia.Controls;
using Customizer.Models;
using Customizer.ViewModels;
using ReactiveUI;
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Customizer.Views;

public partial class HomeView : ViewBase<HomeViewModel>
{
    public HomeView()
    {
        InitializeComponent(true);

        // Every binding and subscription registered with d is disposed on deactivation and created
        // again on the next activation.
        this.WhenActivated(d =>
        {
            this.OneWayBind(ViewModel, vm => vm.TabItems, view => view.TabCtrl.TabItemsSource)
                .DisposeWith(d);
            // Two-way, so a tab the user picks is written back to SelectedItem.
            this.Bind(ViewModel, vm => vm.SelectedItem, view => view.TabCtrl.SelectedItem)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.AddTabCommand, view => view.TabCtrl.AddTabButtonCommand)
                    .DisposeWith(d);

            Observable
                .FromEventPattern<FluentAvalonia.UI.Controls.FATabViewTabCloseRequestedEventArgs>(TabCtrl, nameof(TabCtrl.TabCloseRequested))
                .Select(x => x.EventArgs)
                .Subscribe(x =>
                {
                    // A close request is ignored if no view model is set or the closed item is not
                    // a TabItemModel.
                    if (ViewModel is HomeViewModel vm && x.Item is TabItemModel deletedTab)
                        vm.RemoveTab(deletedTab);
                })
                .DisposeWith(d);
        });
    }
}
