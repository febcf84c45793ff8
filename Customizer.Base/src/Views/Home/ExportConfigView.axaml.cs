using System;
using System.Reactive.Disposables;
using Avalonia;
using Avalonia.Controls;
using Avalonia.LogicalTree;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.Templates;
using Customizer.Components.Transitions;
using Customizer.ViewModels.Home;
using FluentAvalonia.UI.Controls;
using ReactiveUI;

namespace Customizer.Views.Home;

public partial class ExportConfigView : ViewBase<ExportConfigViewModel>
{
#if false // Avalonia's name generator declares these fields
    internal CommandBarButton BackButton;

    internal InfoBar ExportInfoBar;

    internal Button CancelButton;

    internal ScrollViewer ContentScrollView;

    internal ItemsControl ProductItemsControl;

    internal Grid NoDevicesGrid;
#endif

    public ExportConfigView()
    {
        InitializeComponent();
        this.WhenActivated(d =>
        {
            this.BindCommand(ViewModel, vm => vm.BackCommand, 
                v => v.BackButton).DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.CancelCommand,
                view => view.CancelButton).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.DeviceCollection,
                view => view.ProductItemsControl.ItemsSource).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.DeviceCollection,
                view => view.NoDevicesGrid.IsVisible,
                x => (x?.Count ?? 0) <= 0).DisposeWith(d);
            
            ViewModel?.WhenAnyValue(x => x.IsUpdating, x => x.DevicesUpdating)
                .Subscribe(updating =>
                {
                    ProductItemsControl.IsEnabled = !updating.Item1 && !updating.Item2;
                    CancelButton.IsVisible = updating.Item1 && !updating.Item2;
                })
                .DisposeWith(d);
            
            this.OneWayBind(ViewModel, vm => vm.ExportInfoTitle,
                view => view.ExportInfoBar.Title).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.ExportInfoMessage,
                view => view.ExportInfoBar.Message).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.ExportSucceeded,
                view => view.ExportInfoBar.Severity,
                succeeded => succeeded ? FAInfoBarSeverity.Success : FAInfoBarSeverity.Error)
                .DisposeWith(d);
            this.Bind(ViewModel, vm => vm.ExportInfoOpen,
                view => view.ExportInfoBar.IsOpen).DisposeWith(d);
        });
    }

    private void SettingsExpander_OnClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        if (sender == null) return;
        
        if (sender is FASettingsExpander settingsExpander && 
            settingsExpander.DataContext is ExportSelectionModel exportSelection)
        {
            ViewModel?.ProductSelected(exportSelection);
        }
    }
}
