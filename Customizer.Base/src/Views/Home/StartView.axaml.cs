using System;
using System.Reactive;
using Avalonia.Interactivity;
using Customizer.Models;
using Customizer.ViewModels.Home;
using ReactiveUI;

namespace Customizer.Views.Home;

/// <summary>
/// First page of every tab: new, open, read from device, firmware update, and the pinned and recent files.
/// </summary>
public partial class StartView : ViewBase<StartViewModel>
{
    public StartView()
    {
        InitializeComponent();
    }

    // The view model creates its commands when it activates, so each click takes the current one.

    private void RouteButton_OnClick(object? sender, RoutedEventArgs e)
    {
        if ((sender as Avalonia.Controls.Control)?.DataContext is RouteOptionModel route)
            ViewModel?.RouteCommand?.Execute(route).Subscribe();
    }

    private void UpdateButton_OnClick(object? sender, RoutedEventArgs e) =>
        ViewModel?.UpdateCommand?.Execute(Unit.Default).Subscribe();

    private void OpenFileButton_OnClick(object? sender, RoutedEventArgs e) =>
        Execute(sender, ViewModel?.OpenFileCommand);

    private void TogglePinButton_OnClick(object? sender, RoutedEventArgs e) =>
        Execute(sender, ViewModel?.TogglePinCommand);

    private void OpenFileLocationButton_OnClick(object? sender, RoutedEventArgs e) =>
        Execute(sender, ViewModel?.OpenFileLocationCommand);

    private void RemoveFileButton_OnClick(object? sender, RoutedEventArgs e) =>
        Execute(sender, ViewModel?.RemoveFileCommand);

    private static void Execute(object? sender, ReactiveCommand<StorageFileModel, Unit>? command)
    {
        if ((sender as Avalonia.Controls.Control)?.DataContext is StorageFileModel file)
            command?.Execute(file).Subscribe();
    }
}
