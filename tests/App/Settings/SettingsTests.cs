/*
 * Shows the settings view in a headless window to check the theme box, the log view and the update
 * check. Theme and log tests build the view through ShowSettings and pump the UI dispatcher until
 * changes land. The update tests write a temporary appcast feed, point the update service at it
 * through an environment variable, register that service in the locator and then run the settings
 * view model's update command. UpdateCheck records every window opened while it lives, so a test
 * can see which dialog the check produced, and its disposal undoes the registration and closes
 * those windows.
 */
using System.Net;
using System.Net.Sockets;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Avalonia.Styling;
using Avalonia.Threading;
using Customizer.Interfaces;
using Customizer.Services;
using Customizer.ViewModels;
using Customizer.ViewModels.Update;
using Customizer.Views;
using Customizer.Views.Update;
using Serilog;
using Splat;
using System.Reactive.Linq;
using Xunit;

namespace Customizer.Tests.Settings;

/// <summary>
/// The settings page: theme, log view, and the update check against a local appcast
/// (CUSTOMIZER_APPCAST_URL points the update service at it).
/// </summary>
public class SettingsTests
{
    [AvaloniaFact]
    public void ThemeBoxSwitchesTheAppThemeAndFollowsIt()
    {
        // The application theme is global, so the requested variant is saved here and put back in
        // the finally block for the other tests.
        var before = Application.Current!.RequestedThemeVariant;
        var (window, view) = ShowSettings();
        var themeBox = view.FindControl<ComboBox>("ThemeInput")!;
        try
        {
            themeBox.SelectedItem = ThemeVariant.Dark;
            // Runs the queued UI work so the selection has reached the application before the
            // actual variant is checked.
            Dispatcher.UIThread.RunJobs();
            Assert.Equal(ThemeVariant.Dark, Application.Current.ActualThemeVariant);

            // a theme set elsewhere shows in the box
            Application.Current.RequestedThemeVariant = ThemeVariant.Light;
            Dispatcher.UIThread.RunJobs();
            // The reverse direction: a theme set on the application must update the combo box
            // selection.
            Assert.Equal(ThemeVariant.Light, themeBox.SelectedItem);
        }
        finally
        {
            window.Close();
            Application.Current.RequestedThemeVariant = before;
        }
    }

    [AvaloniaFact]
    public void LogViewShowsRecentLogLines()
    {
        var (window, view) = ShowSettings();
        // A GUID makes the line unique, so an older entry in the shared buffer cannot satisfy the
        // check.
        var line = "settings log view " + Guid.NewGuid();
        // not disposed: that would dispose the app's sink
        new LoggerConfiguration().WriteTo.Sink(Customizer.App.BufferedLogSink).CreateLogger().Information(line);

        var logsBox = view.FindControl<TextBox>("LastLogsTextBox")!;
        Assert.True(WaitFor(() => logsBox.Text?.Contains(line) == true), "the log line did not reach the log view");
        // The new line must be the last one shown, not merely somewhere in the text.
        Assert.EndsWith(line, logsBox.Text!.TrimEnd());
        window.Close();
    }

    [AvaloniaFact]
    public async Task NewerVersionOffersTheUpdateWindowAndTheBanner()
    {
        // Of the three versions, 9.0.0 and 2.5.0 are expected in the offer and 0.1.0 is not, so
        // only versions above the running one are listed.
        using var check = await CheckForUpdates(Appcast("9.0.0", "2.5.0", "0.1.0"));

        var offer = Assert.Single(check.Opened.OfType<UpdateAvailableView>());
        var model = Assert.IsType<UpdateAvailableViewModel>(offer.DataContext);
        Assert.Equal(new[] { "9.0.0", "2.5.0" }, model.Updates.Select(u => u.Version));
        Assert.True(check.UpdateAvailable);
        // A check that finds updates opens the offer window only, with no message box.
        Assert.Empty(check.Opened.OfType<MessageNotificationView>());

        // "Remind me later" closes the window and keeps the Start page banner on
        var remind = offer.GetLogicalDescendants().OfType<Button>().Single(b => (string?)b.Content == "Remind Me Later");
        remind.Command!.Execute(remind.CommandParameter);
        Dispatcher.UIThread.RunJobs();
        Assert.False(offer.IsVisible);
        Assert.True(check.UpdateAvailable);

        // the banner's action (StartViewModel.UpdateCommand) opens the window again
        check.Service.ShowUpdate();
        Dispatcher.UIThread.RunJobs();
        Assert.Equal(2, check.Opened.OfType<UpdateAvailableView>().Count());
    }

    [AvaloniaFact]
    public async Task SameVersionSaysUpToDate()
    {
        // The feed holds the running version plus an older one, so nothing is newer and only the
        // up-to-date message may appear.
        using var check = await CheckForUpdates(Appcast(Customizer.App.CurrentVersion, "0.1.0"));

        Assert.Empty(check.Opened.OfType<UpdateAvailableView>());
        var message = Assert.Single(check.Opened.OfType<MessageNotificationView>());
        Assert.Equal("You have the latest version of Customizer.", ((MessageNotificationViewModel)message.DataContext!).Message);
        Assert.False(check.UpdateAvailable);
    }

    [AvaloniaFact]
    public async Task UnreachableAppcastSaysItCannotCheck()
    {
        // a port on this machine that nothing listens on
        var listener = new TcpListener(IPAddress.Loopback, 0);
        // Port 0 lets the system pick a free port; stopping the listener at once leaves that port
        // closed, so the request is refused.
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        using var check = await CheckForUpdates($"http://127.0.0.1:{port}/appcast.xml");

        Assert.Empty(check.Opened.OfType<UpdateAvailableView>());
        var message = Assert.Single(check.Opened.OfType<MessageNotificationView>());
        Assert.Equal("Could not check for updates. Please try again later.", ((MessageNotificationViewModel)message.DataContext!).Message);
        Assert.False(check.UpdateAvailable);
        // After a failed check the command must still be usable, so the user can try again.
        Assert.True(check.Settings.CanCheckForUpdates);
    }

    private static (Window, SettingsView) ShowSettings()
    {
        var view = new SettingsView { ViewModel = new SettingsViewModel() };
        var window = new Window { Content = view, Width = 900, Height = 700 };
        window.Show();
        Dispatcher.UIThread.RunJobs();
        return (window, view);
    }

    private static bool WaitFor(Func<bool> condition)
    {
        // Up to 100 tries 50 ms apart, about five seconds, pumping the UI queue between them; the
        // condition is tested once more at the end so a late success still counts.
        for (var i = 0; i < 100 && !condition(); i++)
        {
            Thread.Sleep(50);
            Dispatcher.UIThread.RunJobs();
        }
        return condition();
    }

    private static string Appcast(params string[] versions)
    {
        // A GUID file name keeps the feeds of concurrent or repeated tests apart.
        var path = Path.Combine(Path.GetTempPath(), $"appcast-{Guid.NewGuid()}.xml");
        File.WriteAllText(path,
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
            "<rss version=\"2.0\" xmlns:sparkle=\"http://www.andymatuschak.org/xml-namespaces/sparkle\"><channel><title>Customizer</title>" +
            string.Concat(versions.Select(v =>
                $"<item><title>Customizer {v}</title><enclosure url=\"file:///tmp/Customizer-{v}.bin\" sparkle:version=\"{v}\" length=\"4\" type=\"application/octet-stream\" /></item>")) +
            "</channel></rss>");
        // Returns a file URI, so the update service reads the feed from disk and no network is
        // used.
        return new Uri(path).AbsoluteUri;
    }

    /// <summary>The settings page's "Check for Updates" against <paramref name="appcastUrl"/>.</summary>
    private static async Task<UpdateCheck> CheckForUpdates(string appcastUrl)
    {
        // Set before the UpdateService is built, so the feed address is in place whenever the
        // service reads it.
        Environment.SetEnvironmentVariable("CUSTOMIZER_APPCAST_URL", appcastUrl);
        var check = new UpdateCheck();
        check.Service = new UpdateService();
        // Records the latest banner flag the service publishes, so tests can assert whether the
        // Start page banner would show.
        check.Service.ShowUpdateAvailable.Subscribe(x => check.UpdateAvailable = x);
        // Registered before the SettingsViewModel is created, and unregistered again in
        // UpdateCheck.Dispose.
        Locator.CurrentMutable.RegisterConstant<IUpdateService>(check.Service);
        check.Settings = new SettingsViewModel();

        await check.Settings.UpdateCommand.Execute();
        // The command's completion can leave work queued on the UI thread, such as opening the
        // result window; this runs it before the test inspects Opened.
        Dispatcher.UIThread.RunJobs();
        return check;
    }

    /// <summary>
    /// Created before the check runs so the class handler sees every window the check opens.
    /// </summary>
    private sealed class UpdateCheck : IDisposable
    {
        private readonly IDisposable _openedHandler;

        public UpdateCheck()
        {
            // A class handler fires for every Window opened anywhere in the app, not for one
            // instance; disposing the returned token removes it.
            _openedHandler = Window.WindowOpenedEvent.AddClassHandler<Window>((window, _) => Opened.Add(window));
        }

        public List<Window> Opened { get; } = new();

        public UpdateService Service { get; set; } = null!;

        public SettingsViewModel Settings { get; set; } = null!;

        public bool UpdateAvailable { get; set; }

        public void Dispose()
        {
            _openedHandler.Dispose();
            // Undoes the registration from CheckForUpdates so later tests do not resolve this
            // service instance.
            Locator.CurrentMutable.UnregisterCurrent(typeof(IUpdateService));
            foreach (var window in Opened)
                window.Close();
        }
    }
}
