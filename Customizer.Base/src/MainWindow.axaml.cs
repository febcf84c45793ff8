/*
 * Main window that resolves the account service from the Splat locator, tracks login state and
 * opens dropped files as tabs. When an account service exists, the first close attempt is
 * cancelled, the window hidden and account data saved asynchronously on the main-thread scheduler,
 * after which Close is called again. That second pass skips the account step via
 * _isAccountCloseHandled, terminates USB driver connections if a driver service is registered,
 * then closes.
 */
using System;
using System.Reactive.Concurrency;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Platform.Storage;
using Customizer.Interfaces;
using Customizer.Services;
using FluentAvalonia.UI.Controls;
using FluentAvalonia.UI.Windowing;
using Licensing;
using ReactiveUI;
using Splat;

namespace Customizer;

public partial class MainWindow : FAAppWindow, IEnableLogger
{
    private AccountService? _accountService;
    private bool _isLoggedIn;
    private bool _isAccountCloseHandled;

    public MainWindow()
    {
        _accountService = Locator.Current.GetService<AccountService>();

        InitializeComponent();
        TitleBar.ExtendsContentIntoTitleBar = true;
        AttachDropBehavior();

        if (_accountService is { })
        {
            // Keeps the latest login value, which OnClosing reads to choose how account data is
            // saved.
            _accountService.IsLoggedIn.Subscribe(x => {
                this.Log().Info("IsLoggedIn: {0}", x);
                _isLoggedIn = x;
            });
        }
    }
    
    protected override void OnClosing(WindowClosingEventArgs e)
    {
        if (_accountService != null && !_isAccountCloseHandled)
        {
            // Set before the scheduled Close so the re-entered OnClosing falls through to driver
            // termination instead of cancelling again.
            _isAccountCloseHandled = true;

            e.Cancel = true;
            Hide();
            Scheduler.ScheduleAsync(
                RxApp.MainThreadScheduler,
                async (s, ct) =>
                {
                    this.Log().Info("Saving account data...");
                    // Logged in: data is saved with false; otherwise the cache is cleared, data
                    // saved with true and the current user forgotten.
                    if (_isLoggedIn)
                    {
                        await Licensing.Helpers.SaveData(false);
                    }
                    else
                    {
                        this.Log().Info("Clearing account cache...");
                        Licensing.Helpers.CleanCache();
                        await Licensing.Helpers.SaveData(true);
                        Licensing.Helpers.ForgetCurrentUser();
                    }
                    Licensing.Helpers.Dispose();

                    this.Log().Info("Account data saved, closing application...");
                    Close();
                });
            base.OnClosing(e);
            return;
        }

        // Reached on the second close, or on the first when no account service was resolved.
        var driverService = Locator.Current.GetService<IUsbDriverService>();
        if (driverService is { })
        {
            this.Log().Info("Terminating all device connections...");
            driverService.Driver.Terminate();
        }

        base.OnClosing(e);
    }

    private void AttachDropBehavior()
    {
        DragDrop.SetAllowDrop(this, true);
        AddHandler(DragDrop.DropEvent, OnDrop);        
    }
    
    private void OnDrop(object? sender, DragEventArgs e)
    {
        // The drop is marked handled only when it carries files; each file with a local path opens
        // a tab, others are skipped.
        if (e.DataTransfer.Contains(DataFormat.File))
        {
            e.Handled = true;
            var files = e.DataTransfer.TryGetFiles();
            if (files != null)
            {
                foreach (var file in files)
                {
                    var localPath = file.TryGetLocalPath();
                    if (localPath != null)
                    {
                        App.OpenTabWithFile(localPath);
                    }
                }
            }
        }
    }

    protected override void OnOpened(EventArgs e)
    {
        base.OnOpened(e);
    }

    private void OnActualThemeVariantChanged(object sender, EventArgs e)
    {
    }

    private void TryEnableMicaEffect()
    {
    }
}
