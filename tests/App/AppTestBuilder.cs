using Avalonia;
using Avalonia.Headless;
using Avalonia.ReactiveUI;
using Customizer.Interfaces;
using Customizer.Services;
using Splat;

[assembly: AvaloniaTestApplication(typeof(Customizer.Tests.AppTestBuilder))]

namespace Customizer.Tests;

/// <summary>
/// The app under Avalonia.Headless, with the services App registers for its desktop lifetime.
/// </summary>
public class AppTestBuilder
{
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<Customizer.App>()
        .UseReactiveUI()
        .UseHeadless(new AvaloniaHeadlessPlatformOptions())
        .AfterSetup(_ =>
        {
            // the update service checks its appcast at once: a file on this machine, never the real address
            Environment.SetEnvironmentVariable("CUSTOMIZER_APPCAST_URL", new Uri(Path.Combine(Path.GetTempPath(), "customizer-tests-appcast.xml")).AbsoluteUri);
            Locator.CurrentMutable.RegisterConstant<IUpdateService>(new UpdateService());
            Locator.CurrentMutable.RegisterConstant(new AccountService());
            Locator.CurrentMutable.RegisterConstant<IUsbDriverService>(new UsbDriverService());
            Locator.CurrentMutable.RegisterConstant<ISimulatorService>(new SimulatorService());
        });
}
