using System.IO.Pipes;
using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Input.Raw;
using Avalonia.Threading;
using Avalonia.VisualTree;
using BeldaVan;
using Customizer.Models;
using Customizer.ViewModels;
using Customizer.ViewModels.Home;
using Customizer.Views;
using FluentAvalonia.UI.Controls;
using ReactiveUI;
using Xunit;

namespace Customizer.Tests.App.Tabs;

/// <summary>
/// The pipe test points the temp folder (where .NET keeps its named pipes on Unix) at a folder of its own,
/// so no test runs beside it.
/// </summary>
[CollectionDefinition(nameof(TabsCollection), DisableParallelization = true)]
public class TabsCollection;

/// <summary>
/// Home tabs in the main window: adding and closing them (closing an edited one asks to save), and a
/// configuration opened from outside (command line, a second instance over the pipe, a drop) in a new tab.
/// </summary>
[Collection(nameof(TabsCollection))]
public class TabsTests : IDisposable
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

    private static (MainWindow, HomeViewModel) ShowMainWindow()
    {
        var window = new MainWindow();
        window.Show();
        HomeView? home = null;
        WaitFor(() => (home = window.GetVisualDescendants().OfType<HomeView>().FirstOrDefault()) is { ViewModel: not null });
        return (window, home!.ViewModel!);
    }

    private static object? Page(TabItemModel tab) => tab.ViewLocator.Router.GetCurrentViewModel();

    private static bool ShowsFile(TabItemModel tab, string name) => Page(tab) is EditConfigViewModel && tab.Title == name;

    private static FAContentDialog? Dialog(Window window) =>
        window.GetVisualDescendants().OfType<FAContentDialog>().FirstOrDefault();

    [AvaloniaFact]
    public void TabsAddAndCloseAndAnEditedTabAsksToSave()
    {
        var (window, home) = ShowMainWindow();
        Assert.False(home.CanCloseTabs);

        for (var i = 0; i < 3; i++)
            home.AddTabCommand.Execute().Subscribe();
        WaitFor(() => home.TabItems.Count == 4 && home.TabItems.All(t => Page(t) is StartViewModel));
        Assert.Same(home.TabItems[3], home.SelectedItem);
        Assert.True(home.CanCloseTabs);

        // A new configuration (not saved yet) in the second tab: closing it asks to save
        var edited = home.TabItems[1];
        home.SelectedItem = edited;
        var product = global::Generated.Platform.TgMini.CreateProductInstance(global::Generated.ProductId.Cp500);
        product.TrySetCurrentVersion(global::Generated.FirmwareVersion.Parse("1.3"));
        product.LoadDefaults();
        edited.ViewLocator.Router.Navigate.Execute(new EditConfigViewModel(product, edited.Id.ToString())).Subscribe();
        WaitFor(() => Page(edited) is EditConfigViewModel);

        home.RemoveTab(edited);
        WaitFor(() => Dialog(window) is { IsVisible: true });
        Assert.Equal("Unsaved Changes", Dialog(window)!.Title);
        Dialog(window)!.Hide(FAContentDialogResult.None);
        WaitFor(() => Dialog(window) is not { IsVisible: true });
        Assert.Contains(edited, home.TabItems);

        home.RemoveTab(edited);
        WaitFor(() => Dialog(window) is { IsVisible: true });
        Dialog(window)!.Hide(FAContentDialogResult.Secondary);
        WaitFor(() => !home.TabItems.Contains(edited));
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
        window.Close();
    }

    [AvaloniaFact]
    public void CommandLineFileOpensInTheFirstTab()
    {
        // App.OnFrameworkInitializationCompleted keeps the first argument here
        global::Customizer.App.OpenWithFile = WriteConfiguration("pump");

        var (window, home) = ShowMainWindow();

        WaitFor(() => ShowsFile(home.TabItems.Single(), "pump"));
        Assert.Equal(string.Empty, global::Customizer.App.OpenWithFile);
        window.Close();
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
        window.Close();
    }

    [AvaloniaFact]
    public void SecondInstanceHandsItsFileOverThePipeAndActivatesTheWindow()
    {
        var temp = Environment.GetEnvironmentVariable("TMPDIR");
        Environment.SetEnvironmentVariable("TMPDIR", _folder);
        try
        {
            var (window, home) = ShowMainWindow();
            var other = new Window();
            other.Show();
            WaitFor(() => !window.IsActive);

            // The first instance's server, as App starts it; the second instance's two calls, as App makes them
            var app = typeof(global::Customizer.App);
            var pipeName = (string)app.GetField("_pipeName", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!;
            var serverType = app.Assembly.GetType("Customizer.AppPipeServer")!;
            var server = Activator.CreateInstance(serverType, pipeName, window)!;
            serverType.GetMethod("Start")!.Invoke(server, null);

            var path = WriteConfiguration("handed");
            var secondInstance = Task.Run(() =>
            {
                app.GetMethod("FocusActiveWindow", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, null);
                app.GetMethod("SendOpenFileToActiveWindow", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, [path]);
            });

            WaitFor(() => secondInstance.IsCompleted && home.TabItems.Count == 2 && ShowsFile(home.TabItems[1], "handed"));
            Assert.True(window.IsActive);

            // Let the server's loop end
            serverType.GetMethod("Stop")!.Invoke(server, null);
            using (var client = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
                client.Connect(1000);
            other.Close();
            window.Close();
        }
        finally
        {
            Environment.SetEnvironmentVariable("TMPDIR", temp);
        }
    }
}
