/*
 * Sets up the application at startup: it picks the LiveCharts theme from the Avalonia theme
 * variant, and on macOS it adds text padding styles. On desktop it lets only one instance run on
 * Linux and Windows. A second launch asks the running one, over a named pipe, to take focus and
 * open its file, then exits. The first instance configures Serilog, registers services with Splat,
 * creates the main window and starts the pipe server that receives those messages. Anything that
 * wants to open a file in a new tab sends it through OpenTabWithFile, and subscribers get it from
 * OpenTabForFile.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Styling;
using Customizer.Components;
using Customizer.Interfaces;
using Customizer.Models;
using Customizer.Services;
using Customizer.ViewModels;
using LiveChartsCore;
using LiveChartsCore.SkiaSharpView;
using Serilog;
using Splat;
using Splat.Serilog;
using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reactive.Subjects;
using Avalonia.Media;

namespace Customizer;

public partial class App : Application
{
    /// <summary>
    /// A hot subject: paths pushed before a subscriber attaches are not replayed to it.
    /// </summary>
    private static readonly Subject<string> _openTabForFileSubject = new();
    public static IObservable<string> OpenTabForFile => _openTabForFileSubject;

    private static readonly ViewLocatorService ViewLocator = new(null);
    public static string OpenWithFile { get; set; } = string.Empty;
    public static string LogsPath = string.Empty;
    public static readonly BufferedLogSink BufferedLogSink = new BufferedLogSink();
    public static double InnerPaneMaxWidth = 1200;
    public static string CurrentVersion = typeof(App).Assembly.GetName().Version?.ToString(3);
    public static string AppName = "Customizer";

    private static AppPipeServer _pipeServer = null;
    private static readonly string _pipeName = "CustomizerPipe";
    /// <summary>
    /// Held in a static field and never disposed here, so the exclusive handle lasts until the
    /// process ends and keeps later launches out.
    /// </summary>
    private static FileStream _lockFile;

    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);

        // Disable LiveCharts logging in the console
        LiveChartsCore.LiveCharts.EnableLogging = false;

        // The theme is applied once now and again on every variant change below, so charts follow
        // the system light/dark switch.
        if (ActualThemeVariant == Avalonia.Styling.ThemeVariant.Dark)
        {
            LiveChartsCore.LiveCharts.Configure(config => config.AddDarkTheme());
        }
        else
        {
            LiveChartsCore.LiveCharts.Configure(config => config.AddLightTheme());
        }

        ActualThemeVariantChanged += CurrentOnActualThemeVariantChanged;
    }

    private void CurrentOnActualThemeVariantChanged(object sender, EventArgs e)
    {
        if (ActualThemeVariant == Avalonia.Styling.ThemeVariant.Dark)
        {
            LiveChartsCore.LiveCharts.Configure(config => config.AddDarkTheme());
        }
        else
        {
            LiveChartsCore.LiveCharts.Configure(config => config.AddLightTheme());
        }
    }

    public override void OnFrameworkInitializationCompleted()
    {
        Name = AppName;

        // Runs before any window is created, so the macOS styles are in place for the first
        // layout.
        SetTextAlignmentOverrides();

        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            // Parse arguments and update any necessary state
            string? parsedArgs = GetParsedArgs(desktop.Args);
            if (parsedArgs is not null)
            {
                OpenWithFile = parsedArgs;
            }

            // Setup lock file on Linux/Win
            if (OperatingSystem.IsLinux() || OperatingSystem.IsWindows())
            {
                string appSupportDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Ralsanix", AppName);
                Directory.CreateDirectory(appSupportDir);

                try
                {
                    // FileShare.None makes a second open of the same file fail while another
                    // process holds it, and that failure is what the catch treats as "already
                    // running".
                    _lockFile = File.Open(Path.Combine(appSupportDir, ".lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                    _lockFile.Lock(0, 0);
                }
                catch
                {
                    // The focus request goes first; the open-file message follows on its own pipe
                    // connection.
                    FocusActiveWindow();

                    // Send a file path to tell the other instance to open this file in a new tab before exiting this instance
                    if (!string.IsNullOrEmpty(OpenWithFile))
                    {
                        SendOpenFileToActiveWindow(Path.GetFullPath(OpenWithFile)); // the first instance runs in another folder
                    }

                    // Ends the process at once, before logging, services or any window exist for
                    // this instance.
                    Environment.Exit(0);
                    return;
                }
            }

            // CONFIGURE LOGGING
            var loggerConfig = new LoggerConfiguration().MinimumLevel.Verbose();
            // The buffered sink is added before the file sink can fail, so in-memory logging works
            // even when the disk log cannot be set up.
            loggerConfig.WriteTo.Sink(BufferedLogSink);

            // Disk (file) log sink
            {
                try
                {
                    string logsPath = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create),
                        "Customizer", "Logs");
                    Directory.CreateDirectory(logsPath);

                    // Rolls daily, caps each file at 1024*1024*1024 = 1,073,741,824 bytes (1 GiB),
                    // and keeps at most 31 files.
                    loggerConfig.WriteTo.File(Path.Combine(logsPath, "app.log"), rollingInterval: RollingInterval.Day,
                        fileSizeLimitBytes: 1024L * 1024 * 1024,
                        retainedFileCountLimit: 31); // Keep 1 month of logs

                    // Only set after the file sink is configured, so LogsPath stays empty if the
                    // log folder could not be created.
                    LogsPath = logsPath;
                }
                catch
                {
                    // File logging failed to initialize, continue without it
                }
            }

            var logger = loggerConfig.CreateLogger();

            // Register services
            Splat.Locator.CurrentMutable.UseSerilogFullLogger(logger);
            // Services are registered before MainWindow is constructed, so anything the window
            // resolves while it is being built can find them.
            Splat.Locator.CurrentMutable.RegisterConstant<IUpdateService>(new UpdateService());

            // Register desktop services
            {
                Splat.Locator.CurrentMutable.RegisterConstant<AccountService>(new AccountService());
                Splat.Locator.CurrentMutable.RegisterConstant<IUsbDriverService>(new UsbDriverService());
                // Register SimulatorService
                Splat.Locator.CurrentMutable.RegisterConstant<ISimulatorService>(new SimulatorService());
            }

            var mainWindow = new MainWindow();
            desktop.MainWindow = mainWindow;
            // The server gets the main window so that messages from later launches can act on it;
            // it is stopped when the desktop lifetime exits.
            _pipeServer = new AppPipeServer(_pipeName, mainWindow);
            _pipeServer.Start();
            desktop.Exit += (sender, e) =>
            {
                _pipeServer?.Stop();
            };
        }
        else if (ApplicationLifetime is ISingleViewApplicationLifetime singleViewPlatform)
        {
            // The single-view path sets up no lock file, logging, services or pipe server; it only
            // hosts MainViewModel.
            singleViewPlatform.MainView = new ViewModelViewHost()
            {
                ViewModel = new MainViewModel()
            };
        }

        base.OnFrameworkInitializationCompleted();
    }

    /// <summary>
    /// Pushes the path to every current subscriber of OpenTabForFile on the caller's thread.
    /// </summary>
    public static void OpenTabWithFile(string filePath)
    {
        _openTabForFileSubject.OnNext(filePath);
    }

    /// <summary>
    /// Only the first argument is used. For ["a.cust", "b"] the result is "a.cust", while [] and ["
    /// "] both give null.
    /// </summary>
    private string? GetParsedArgs(string[]? args)
    {
        string? file = null;

        if (args != null && args.Any())
        {
            file = args[0];
        }

        // Return null if the string contains only whitespace
        return string.IsNullOrWhiteSpace(file) ? null : file;
    }

    private void SetTextAlignmentOverrides()
    {
        // Workaround for an Avalonia bug on macOS Tahoe where AccessText has an intrinsic padding
        // that leaves a bottom gap when used in radio buttons, check boxes, etc. This can be removed
        // when fixed in a future version of Avalonia.
        if (!OperatingSystem.IsMacOS())
            return;

        // Thickness takes left, top, right, bottom, so text gets 4 on top and 0.6 at the bottom.
        var radioButtonStyle = new Style(x => x.OfType(typeof(RadioButton)))
        {
            Setters = { new Setter(Decorator.PaddingProperty, new Thickness(8, 6, 8, 6)) }
        };
        Styles.Add(radioButtonStyle);

        var textBlockStyle = new Style(x => x.OfType(typeof(TextBlock)))
        {
            Setters = { new Setter(TextBlock.PaddingProperty, new Thickness(0, 4, 0, 0.6)) }
        };
        Styles.Add(textBlockStyle);

        var accessTextStyle = new Style(x => x.OfType(typeof(AccessText)))
        {
            Setters = { new Setter(TextBlock.PaddingProperty, new Thickness(0, 4, 0, 0.6)) }
        };
        Styles.Add(accessTextStyle);

        // These selectors reach into the TextBox template by part name, so they stop matching if
        // the template renames PART_Watermark or PART_TextPresenter.
        var textBoxWatermarkStyle = new Style(x => x.OfType(typeof(TextBox)).Template().OfType<TextBlock>().Name("PART_Watermark"))
        {
            Setters = { new Setter(TextBlock.PaddingProperty, new Thickness(0, 4, 0, 0.6)) }
        };
        Styles.Add(textBoxWatermarkStyle);

        // TextPresenter is not a TextBlock, so its offset is applied as a margin rather than as
        // TextBlock padding.
        var textBoxTextStyle = new Style(x => x.OfType(typeof(TextBox)).Template().OfType<TextPresenter>().Name("PART_TextPresenter"))
        {
            Setters = { new Setter(Layoutable.MarginProperty, new Thickness(0, 4, 0, 0.6)) }
        };
        Styles.Add(textBoxTextStyle);

        // Added last so that, for TextBlocks inside a button's content presenter, it overrides the
        // general TextBlock padding above with zero.
        var contentPresenterStyle = new Style(x => x.OfType(typeof(Button)).Template().OfType<ContentPresenter>().Child().OfType<TextBlock>())
        {
            Setters = { new Setter(TextBlock.PaddingProperty, new Thickness(0, 0, 0, 0)) }
        };
        Styles.Add(contentPresenterStyle);
    }

    /// <summary>
    /// The message is the single line "FocusWindow". Connect waits up to 1000 ms, and no running
    /// server only means the focus request is lost.
    /// </summary>
    private static void FocusActiveWindow()
    {
        try
        {
            using var client = new NamedPipeClientStream(".", _pipeName, PipeDirection.Out);
            client.Connect(1000);
            using var writer = new StreamWriter(client);
            writer.WriteLine("FocusWindow");
        }
        catch (Exception)
        {
            // Intentionally left empty - failure is not critical
        }
    }

    /// <summary>
    /// No separator is written between the command and the path, so a path like /home/u/a.cust goes
    /// out as "OpenFile/home/u/a.cust". The receiving side has to strip that prefix.
    /// </summary>
    private static void SendOpenFileToActiveWindow(string filePath)
    {
        try
        {
            using var client = new NamedPipeClientStream(".", _pipeName, PipeDirection.Out);
            client.Connect(1000);
            using var writer = new StreamWriter(client);
            writer.WriteLine("OpenFile" + filePath);
        }
        catch (Exception)
        {
            // Intentionally left empty - failure is not critical
        }
    }
}
