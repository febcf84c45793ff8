using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Customizer.Views;
using Customizer.Views.Home;
using FluentAvalonia.UI.Controls;
using Xunit;

namespace Customizer.Tests;

public class ShellTests
{
    private static T? Find<T>(Control root) where T : Control =>
        root.GetVisualDescendants().OfType<T>().FirstOrDefault(c => c.IsEffectivelyVisible);

    private static void Settle()
    {
        for (var i = 0; i < 20; i++)
        {
            Dispatcher.UIThread.RunJobs();
            Thread.Sleep(25);
        }
    }

    [AvaloniaFact]
    public void MainWindowShowsHomeWithStartPageThenSimulatorAndSettings()
    {
        var window = new MainWindow();
        window.Show();
        Settle();

        Assert.NotNull(Find<MainView>(window));
        Assert.NotNull(Find<StartView>(window));

        var nav = Find<FANavigationView>(window)!;
        nav.SelectedItem = nav.MenuItems.Cast<FANavigationViewItem>().First(i => (string?)i.Tag == "simulator");
        Settle();
        Assert.NotNull(Find<SimulatorView>(window));

        nav.SelectedItem = nav.FooterMenuItems.Cast<FANavigationViewItem>().First(i => (string?)i.Tag == "settings");
        Settle();
        Assert.NotNull(Find<SettingsView>(window));
        window.Close();
    }
}
