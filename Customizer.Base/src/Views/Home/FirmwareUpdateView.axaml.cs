/*
 * Connects the firmware update screen to its view model: commands drive the buttons, the device
 * list fills an items control, and an info bar reports the result of an update. All bindings are
 * made when the view activates and are disposed through the activation scope when it deactivates,
 * so none outlive the view.
 */
using System;
using System.Reactive.Disposables;
using Avalonia.Interactivity;
using Customizer.ViewModels.Home;
using FluentAvalonia.UI.Windowing;
using ReactiveUI;

namespace Customizer.Views.Home;

public partial class FirmwareUpdateView : ViewBase<FirmwareUpdateViewModel>
{
    public FirmwareUpdateView()
    {
        InitializeComponent();

        this.WhenActivated(d =>
        {
            this.BindCommand(ViewModel, vm => vm.BackCommand, v => v.BackButton)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.UpdateDfuCommand, view => view.RecoveryButton)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.ViewFirmwareFilesCommand, view => view.ViewFirmwareFiles)
                .DisposeWith(d);

            this.BindCommand(ViewModel, vm => vm.CancelCommand, view => view.CancelButton)
                .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.DeviceCollection, view => view.ProductItemsControl.ItemsSource)
                .DisposeWith(d);

            // The empty-state grid shows when the collection is null or has no items; a null
            // collection counts as 0, so the grid appears.
            this.OneWayBind(ViewModel, vm => vm.DeviceCollection, view => view.NoDevicesGrid.IsVisible,
                    connections => (connections?.Count ?? 0) <= 0)
                .DisposeWith(d);

            ViewModel.WhenAnyValue(x => x.IsUpdating,
                    x => x.DevicesUpdating)
                .Subscribe(updating =>
                {
                    // The tuple is (IsUpdating, DevicesUpdating); the list is enabled only for
                    // (false, false), and Cancel shows only for (true, false), so (true, true)
                    // disables the list and hides Cancel.
                    ProductItemsControl.IsEnabled = updating is { Item1: false, Item2: false };
                    CancelButton.IsVisible = updating is { Item1: true, Item2: false };
                })
                .DisposeWith(d);

           this.OneWayBind(ViewModel, vm => vm.UpdateInfoTitle, view => view.UpdateInfoBar.Title)
                .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.UpdateInfoMessage, view => view.UpdateInfoBar.Message)
                .DisposeWith(d);

            this
                .OneWayBind(ViewModel, vm => vm.UpdateSucceeded, view => view.UpdateInfoBar.Severity,
                    succeeded => succeeded
                        ? FluentAvalonia.UI.Controls.FAInfoBarSeverity.Success
                        : FluentAvalonia.UI.Controls.FAInfoBarSeverity.Error)
                .DisposeWith(d);

            // This binding is two-way, so when the bar is closed in the UI, UpdateInfoOpen is
            // written back.
            this.Bind(ViewModel, vm => vm.UpdateInfoOpen, view => view.UpdateInfoBar.IsOpen)
                .DisposeWith(d);
        });
    }

    private void MenuFlyoutItem_OnClick(object? sender, RoutedEventArgs e)
    {
        if (sender == null)
            return;

        // Only flyout items whose data context is a FirmwareUpdateMenuItem start an update; other
        // senders, or a missing view model, do nothing.
        if (sender is FluentAvalonia.UI.Controls.FAMenuFlyoutItem { DataContext: FirmwareUpdateMenuItem update })
            ViewModel?.UpdateInvoke(update);
    }
}
