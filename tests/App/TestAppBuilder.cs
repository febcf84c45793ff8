using Avalonia;
using Avalonia.Headless;
using Avalonia.ReactiveUI;

[assembly: AvaloniaTestApplication(typeof(Customizer.Tests.App.TestAppBuilder))]

namespace Customizer.Tests.App;

/// <summary>
/// The app (its App.axaml resources and themes) on Avalonia's headless platform, with ReactiveUI's schedulers.
/// </summary>
public class TestAppBuilder
{
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<global::Customizer.App>()
        .UseHeadless(new AvaloniaHeadlessPlatformOptions())
        .UseReactiveUI();
}
