using Avalonia;
using Avalonia.Headless;
using Avalonia.ReactiveUI;

[assembly: AvaloniaTestApplication(typeof(Customizer.Tests.TestAppBuilder))]

namespace Customizer.Tests;

/// <summary>
/// The app (its styles and resources) on Avalonia's headless platform, for the view tests.
/// </summary>
public class TestAppBuilder
{
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<Customizer.App>()
        .UseHeadless(new AvaloniaHeadlessPlatformOptions())
        .UseReactiveUI();
}
