using System.IO.Pipes;
using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Input.Raw;
using Avalonia.Threading;
using Avalonia.VisualTree;
using BeldaVan;
using Customizer.Interfaces;
using Customizer.Models;
using Customizer.Services;
using Customizer.Tests.Devices;
using Customizer.ViewModels;
using Customizer.ViewModels.Home;
using Customizer.Views;
using Customizer.Views.Home;
using FluentAvalonia.UI.Controls;
using ReactiveUI;
using Splat;
using Xunit;

namespace Customizer.Tests.App.Tabs;

/// <summary>
/// Home tabs in the main window: adding and closing them (closing an edited one asks to save), and a
/// configuration opened from outside (command line, a second instance over the pipe, a drop) in a new tab.
/// </summary>
[Collection(DeviceEnvironment.Collection)]
public class TabsTests(DeviceEnvironment devices) : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory("tabs").FullName;

    public void Dispose() => Directory.Delete(_folder, true);

    private string WriteConfiguration(string name)
    {
        var path = Path.Combine(_folder, name + ".ccf");
        File.WriteAllText(path, "format,1\nversion,1.3\nplatform,TgMini\nproduct,Cp500\n1,12,1000\n3,20,text,Pump house\n");
        return path;
    }

    private static void WaitFor(Func<bool> condition)
    {
        for (var i = 0; i < 400 && !condition(); i++)
        {
            Dispatcher.UIThread.RunJobs();
            Thread.Sleep(25);
        }

        Assert.True(condition());
    }

    private (MainWindow, HomeViewModel) ShowMainWindow()
    {
        // The services the main view needs, as App registers them (one driver: the device tests' own), where
        // no test before registered them; no update service, so no update check
        if (Locator.Current.GetService<AccountService>() is null)
            Locator.CurrentMutable.RegisterConstant(new AccountService());
        if (Locator.Current.GetService<IUsbDriverService>() is null)
            Locator.CurrentMutable.RegisterConstant<IUsbDriverService>(new UsbDriverService(devices.Driver));
        if (Locator.Current.GetService<ISimulatorService>() is null)
            Locator.CurrentMutable.RegisterConstant<ISimulatorService>(new SimulatorService());

        var window = new MainWindow();
        if (Application.Current!.ApplicationLifetime is ClassicDesktopStyleApplicationLifetime desktop)
            desktop.MainWindow = window;
        window.Show();
        HomeView? home = null;
        WaitFor(() => (home = window.GetVisualDescendants().OfType<HomeView>().FirstOrDefault()) is { ViewModel: not null });
        return (window, home!.ViewModel!);
    }

    // Not Close: MainWindow's closing ends the driver (the device tests' own) and clears the account cache
    private static void Dismiss(Window window)
    {
        window.Content = null;
        window.Hide();
    }

    private static object? Page(TabItemModel tab) => tab.ViewLocator.Router.GetCurrentViewModel();

    private static bool ShowsFile(TabItemModel tab, string name) => Page(tab) is EditConfigViewModel && tab.Title == name;

    [AvaloniaFact]
    public void TabsAddAndCloseAndAnEditedTabAsksToSave()
    {
        var (window, home) = ShowMainWindow();
        Assert.False(home.CanCloseTabs);

        for (var i = 0; i < 3; i++)
            home.AddTabCommand.Execute().Subscribe();
        WaitFor(() => home.TabItems.Count == 4 && home.TabItems.All(t => Page(t) is StartViewModel));
        WaitFor(() => window.GetVisualDescendants().OfType<StartView>().Any(v => v.ViewModel == Page(home.TabItems[3])));
        Assert.Same(home.TabItems[3], home.SelectedItem);
        Assert.True(home.CanCloseTabs);

        // A new configuration (not saved yet) in the second tab: closing it asks to save
        var edited = home.TabItems[1];
        home.SelectedItem = edited;
        var product = global::Generated.Platform.TgMini.CreateProductInstance(global::Generated.ProductId.Cp500);
        product.TrySetCurrentVersion(global::Generated.FirmwareVersion.Parse("1.3"));
        product.LoadDefaults();
        edited.ViewLocator.Router.Navigate.Execute(new EditConfigViewModel(product, edited.Id.ToString())).Subscribe();
        WaitFor(() => ShowsFile(edited, "Untitled"));

        // The question, answered as the user would in its dialog: Cancel keeps the tab, Don't Save closes it
        var edit = (EditConfigViewModel)Page(edited)!;
        var questions = new List<string>();
        var answer = FAContentDialogResult.None;
        using var answering = edit.ShowAlert.RegisterHandler(x =>
        {
            questions.Add(x.Input.Title);
            x.SetOutput(answer);
        });

        home.RemoveTab(edited);
        WaitFor(() => questions.Count == 1);
        Assert.Equal("Unsaved Changes", questions[0]);
        Assert.Contains(edited, home.TabItems);

        answer = FAContentDialogResult.Secondary;
        home.RemoveTab(edited);
        WaitFor(() => !home.TabItems.Contains(edited));
        Assert.Equal(2, questions.Count);
        Assert.Equal(3, home.TabItems.Count);

        // The last tab, selected: the one before it is selected
        var last = home.TabItems[2];
        home.SelectedItem = last;
        home.RemoveTab(last);
        WaitFor(() => home.TabItems.Count == 2);
        Assert.Same(home.TabItems[1], home.SelectedItem);
        Assert.Null(last.ViewLocator);

        home.RemoveTab(home.TabItems[0]);
        WaitFor(() => home.TabItems.Count == 1);
        Assert.False(home.CanCloseTabs);

        // A tab added after a close (its container comes from a closed tab) shows its Start page too
        home.AddTabCommand.Execute().Subscribe();
        WaitFor(() => home.TabItems.Count == 2 && Page(home.TabItems[1]) is StartViewModel);
        WaitFor(() => window.GetVisualDescendants().OfType<StartView>().Any(v => v.ViewModel == Page(home.TabItems[1])));
        Dismiss(window);
    }

    [AvaloniaFact]
    public void CommandLineFileOpensInTheFirstTab()
    {
        // App.OnFrameworkInitializationCompleted keeps the first argument here
        global::Customizer.App.OpenWithFile = WriteConfiguration("pump");

        var (window, home) = ShowMainWindow();

        WaitFor(() => ShowsFile(home.TabItems.Single(), "pump"));
        Assert.Equal(string.Empty, global::Customizer.App.OpenWithFile);
        Dismiss(window);
    }

    [AvaloniaFact]
    public void CommandLineFileThatIsMissingShowsTheAlert()
    {
        global::Customizer.App.OpenWithFile = Path.Combine(_folder, "missing.ccf");
        // The alert dialog shows over the main window of a desktop lifetime, as App runs in one (the headless test
        // app has none, and takes none after its start but this way)
        var lifetime = typeof(Application).GetField("_applicationLifetime", BindingFlags.NonPublic | BindingFlags.Instance)!;
        lifetime.SetValue(Application.Current, new ClassicDesktopStyleApplicationLifetime { ShutdownMode = ShutdownMode.OnExplicitShutdown });
        var (window, home) = ShowMainWindow();
        try
        {
            FAContentDialog? alert = null;
            WaitFor(() => (alert = window.GetVisualDescendants().OfType<FAContentDialog>().FirstOrDefault()) != null);
            Assert.Equal(("Failed to Open Configuration", "Could not find the file to open."), (alert!.Title, alert.Content));
            alert.Hide();
            Assert.IsType<StartViewModel>(Page(home.TabItems.Single()));
        }
        finally
        {
            lifetime.SetValue(Application.Current, null);
            Dismiss(window);
        }
    }

    [AvaloniaFact]
    public async Task DroppedFileOpensInANewTab()
    {
        var (window, home) = ShowMainWindow();
        var data = new DataTransfer();
        data.Add(DataTransferItem.CreateFile((await window.StorageProvider.TryGetFileFromPathAsync(new Uri(WriteConfiguration("dropped"))))!));

        window.DragDrop(new Point(500, 400), RawDragEventType.DragEnter, data, DragDropEffects.Copy);
        window.DragDrop(new Point(500, 400), RawDragEventType.Drop, data, DragDropEffects.Copy);

        WaitFor(() => home.TabItems.Count == 2 && ShowsFile(home.TabItems[1], "dropped"));
        Assert.Same(home.TabItems[1], home.SelectedItem);
        var nav = window.GetVisualDescendants().OfType<FANavigationView>().First();
        Assert.Equal("home", (nav.SelectedItem as FANavigationViewItem)?.Tag);
        Dismiss(window);
    }

    [AvaloniaFact]
    public void SecondInstanceHandsItsFileOverThePipeAndActivatesTheWindow()
    {
        // .NET keeps named pipes in the temp folder on Unix: a folder of this test's own, so that a Customizer
        // running on this machine keeps its pipe (left in place, as tests beside this one may write there meanwhile)
        var temp = Environment.GetEnvironmentVariable("TMPDIR");
        Environment.SetEnvironmentVariable("TMPDIR", Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "customizer-tabs-pipe")).FullName);
        try
        {
            var (window, home) = ShowMainWindow();
            var activated = 0;
            window.Activated += (_, _) => activated++;

            // The first instance's server, as App starts it; the second instance's two calls, as App makes them
            var app = typeof(global::Customizer.App);
            var pipeName = (string)app.GetField("_pipeName", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!;
            var server = new AppPipeServer(pipeName, window);
            server.Start();

            var path = WriteConfiguration("handed");
            var secondInstance = Task.Run(() =>
            {
                app.GetMethod("FocusActiveWindow", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, null);
                app.GetMethod("SendOpenFileToActiveWindow", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, [path]);
            });

            WaitFor(() => secondInstance.IsCompleted && home.TabItems.Count == 2 && ShowsFile(home.TabItems[1], "handed"));
            Assert.Equal(1, activated);

            // Let the server's loop end
            server.Stop();
            using (var client = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
                client.Connect(1000);
            Dismiss(window);
        }
        finally
        {
            Environment.SetEnvironmentVariable("TMPDIR", temp);
        }
    }
}
