/*
 * Backs a settings page with four features: a theme picker that stays in step with the
 * application's actual theme in both directions, a live view of buffered log output, a command
 * that asks an update service for updates, and a command that reveals the log folder in the
 * platform's file manager. Services are looked up through the Splat locator. The theme and log
 * subscriptions exist only while the view model is activated and are disposed on deactivation.
 * Browser links and alerts go through the OpenBrowser and ShowAlert interactions.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform.Storage;
using Avalonia.Styling;
using Customizer.Interfaces;
using Customizer.ViewModels.Control;
using FluentAvalonia.UI.Controls;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Serilog;
using Splat;

namespace Customizer.ViewModels;

public sealed class SettingsViewModel : RoutingViewModelBase
{
    private ThemeVariant _currentAppTheme;
    private readonly IUpdateService _updateService;

    public ThemeVariant[] AppThemes { get; } = { ThemeVariant.Light, ThemeVariant.Dark };
    public ThemeVariant CurrentAppTheme
    {
        get => _currentAppTheme;
        set
        {
            this.RaiseAndSetIfChanged(ref _currentAppTheme, value);
            // The theme is requested only when it differs from the actual variant. When the
            // application raises ActualThemeVariantChanged and the subscription below writes the
            // same value back, no new request is made, so the round trip stops there.
            if (Application.Current!.ActualThemeVariant != value)
            {
                Application.Current.RequestedThemeVariant = value;
            }
        }
    }

    public ReactiveCommand<string, bool> BrowserCommand { get; private set; }
    public ReactiveCommand<Unit, Unit> UpdateCommand { get; private set; }
    public ReactiveCommand<Unit, Unit> OpenLogsFolderCommand { get; private set; }

    [Reactive] public string Logs { get; private set; }
    [Reactive] public bool CanCheckForUpdates { get; private set; }

    public SettingsViewModel() : base("Settings")
    {
        // If no IUpdateService is registered, this is null and CanCheckForUpdates stays false,
        // which keeps UpdateCommand disabled.
        _updateService = Locator.Current.GetService<IUpdateService>();
        CanCheckForUpdates = _updateService != null;

        BrowserCommand = ReactiveCommand.CreateFromObservable<string, bool>(url => OpenBrowser.Handle(url));
        // Can-execute follows CanCheckForUpdates, which CheckForUpdates also clears while a check
        // runs, so the command is disabled during a check.
        UpdateCommand = ReactiveCommand.CreateFromTask(CheckForUpdates, this.WhenAnyValue(x => x.CanCheckForUpdates));
        OpenLogsFolderCommand = ReactiveCommand.CreateFromTask(OpenLogsFolder);
        
        this.WhenActivated(disposables =>
        {
            // Copies theme changes made outside this page into CurrentAppTheme.
            Observable.FromEventPattern(Application.Current!, nameof(Application.ActualThemeVariantChanged))
                .Select(_ => Application.Current!.ActualThemeVariant)
                .Subscribe(x => { CurrentAppTheme = x; }).DisposeWith(disposables);
            // Each log snapshot is moved to the UI thread before the bound Logs property is set.
            App.BufferedLogSink.Logs.ObserveOn(MainThreadScheduler).Subscribe(x =>
            {
                // Joins the buffered entries in order with no separator, then trims trailing
                // whitespace. An empty buffer gives an empty string.
                Logs = x.Aggregate("", (next, total) => next + total).TrimEnd();
            }).DisposeWith(disposables);
        });
    }

    private async Task OpenLogsFolder()
    {
        IFileService? fileService = null;
        try
        {
            fileService = Locator.Current.GetService<IFileService>();
        }
        catch
        {
            fileService = null;
        }
        if (string.IsNullOrEmpty(App.LogsPath) || fileService == null)
        {
            await ShowAlert.Handle(new AlertViewModel("Cannot Open Logs Location", "Unable to access log storage location. The operation is not currently supported on this platform."));
            return;
        }
        string path = App.LogsPath;
        var logFolder = await fileService.TryGetFolderFromPathAsync(path);
        var localPath = logFolder.TryGetLocalPath();
        // Each branch asks the platform's file manager to reveal the log location: explorer with
        // /select, on Windows, and open -R on macOS.
        if (OperatingSystem.IsWindows())
        {
            using (Process process = new())
            {
                process.StartInfo.FileName = "explorer";
                process.StartInfo.ArgumentList.Add("/select,");
                process.StartInfo.ArgumentList.Add(localPath ?? string.Empty);
                process.Start();
                await process.WaitForExitAsync();
            }
        }
        else if (OperatingSystem.IsMacOS())
        {
            using (Process process = new())
            {
                process.StartInfo.FileName = "open";
                process.StartInfo.ArgumentList.Add("-R");
                process.StartInfo.ArgumentList.Add(localPath ?? string.Empty);
                process.StartInfo.UseShellExecute = false;
                process.Start();
                await process.WaitForExitAsync();
            }
        }
        else
        {
            // On Linux, this first tries the freedesktop FileManager1 ShowItems call over D-Bus.
            // Exit code 0 means it succeeded and the method returns; any other code falls through
            // to the generic fallback.
            if (OperatingSystem.IsLinux())
            {
                using (Process process = new()
                {
                    StartInfo = new ProcessStartInfo
                    {
                        FileName = "dbus-send",
                        Arguments = "--print-reply --dest=org.freedesktop.FileManager1 /org/freedesktop/FileManager1 " +
                                    $"org.freedesktop.FileManager1.ShowItems array:string:\"file://{localPath}\" string:\"\"",
                        UseShellExecute = true
                    }
                })
                {
                    process.Start();
                    await process.WaitForExitAsync();
                    if (process.ExitCode == 0) return;
                }
            }
            using (Process process = new())
            {
                // Used on other platforms and after a failed D-Bus call. It shell-executes the
                // parent directory of the log path, so that directory's default handler opens it.
                process.StartInfo.FileName = Path.GetDirectoryName(localPath);
                process.StartInfo.UseShellExecute = true;
                process.Start();
                await process.WaitForExitAsync();
            }
        }
    }

    private async Task CheckForUpdates()
    {
        // Cleared before the await and set again afterwards, so UpdateCommand cannot start a
        // second check while one is running.
        CanCheckForUpdates = false;
        await _updateService.CheckForUpdates();
        CanCheckForUpdates = true;
    }
}
