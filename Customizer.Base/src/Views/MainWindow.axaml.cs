/*
 * Main application window: it loads its markup, then creates a notification model and a reflash
 * view model, which are held in read-only fields for the window's lifetime.
 */
using Avalonia;
using Avalonia.Interactivity;
using FluentAvalonia.UI.Windowing;
using Avalonia.ReactiveUI;
using Customizer.Components.Contractors;
using BeldaVan.Core;
using CustomerServiceTool.Views;
using Customizer.Components;
using Customizer.Views;
using FluentAvalonia.Styling;
using ReactiveUI;

namespace Customizer.Views;

public partial class MainWindow : AppWindow
{
    private readonly NotificationModel _notificationModel;
    private readonly ReflashViewModel _reflashViewModel;
    private int backwardsTargetSize = 300;

    public MainWindow()
    {
        // Loads the window's markup-defined content before either model is created.
        InitializeComponent();
        _notificationModel = new NotificationModel();
        _reflashViewModel = new ReflashViewModel();

    }
}
