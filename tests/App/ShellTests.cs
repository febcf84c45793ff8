/*
 * Builds the main window with the services the app registers for its desktop lifetime, then uses
 * the navigation view to switch from the Start page to the simulator and the settings. Settle
 * gives the view models time to load after each change, and Find confirms each expected page is
 * effectively visible. The window is hidden, not closed, at the end.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Customizer.Interfaces;
using Customizer.Services;
using Customizer.Tests.Devices;
using Customizer.Views;
using Splat;
using Customizer.Views.Home;
using FluentAvalonia.UI.Controls;
using Xunit;

namespace Customizer.Tests;

[Collection(DeviceEnvironment.Collection)]
public class ShellTests(DeviceEnvironment devices)
{
    /// <summary>
    /// Only effectively visible controls count, so a page left in the tree but hidden after
    /// navigation does not match.
    /// </summary>
    private static T? Find<T>(Control root) where T : Control =>
        root.GetVisualDescendants().OfType<T>().FirstOrDefault(c => c.IsEffectivelyVisible);

    private static void Settle()
    {
        // Twenty rounds 25 ms apart, about half a second, pumping the UI queue so asynchronous
        // page loading can finish.
        for (var i = 0; i < 20; i++)
        {
            Dispatcher.UIThread.RunJobs();
            Thread.Sleep(25);
        }
    }

    [AvaloniaFact]
    public void MainWindowShowsHomeWithStartPageThenSimulatorAndSettings()
    {
        // The services App registers for its desktop lifetime (one driver: the device tests' own).
        Environment.SetEnvironmentVariable("CUSTOMIZER_APPCAST_URL", new Uri(Path.Combine(Path.GetTempPath(), "customizer-tests-appcast.xml")).AbsoluteUri); // a file here, never the real address
        Locator.CurrentMutable.RegisterConstant<IUpdateService>(new UpdateService());
        Locator.CurrentMutable.RegisterConstant(new AccountService());
        Locator.CurrentMutable.RegisterConstant<IUsbDriverService>(new UsbDriverService(devices.Driver));
        Locator.CurrentMutable.RegisterConstant<ISimulatorService>(new SimulatorService());

        var window = new MainWindow();
        window.Show();
        Settle();

        Assert.NotNull(Find<MainView>(window));
        Assert.NotNull(Find<StartView>(window));

        var nav = Find<FANavigationView>(window)!;
        // Menu items are picked by Tag, not by position, so reordering the menu does not break the
        // test.
        nav.SelectedItem = nav.MenuItems.Cast<FANavigationViewItem>().First(i => (string?)i.Tag == "simulator");
        Settle();
        Assert.NotNull(Find<SimulatorView>(window));

        // Settings sits in the footer items, not in the main menu items.
        nav.SelectedItem = nav.FooterMenuItems.Cast<FANavigationViewItem>().First(i => (string?)i.Tag == "settings");
        Settle();
        Assert.NotNull(Find<SettingsView>(window));
        window.Hide(); // closing the main window ends the driver the device tests share
    }
}
