using Avalonia;
using Avalonia.Headless;
using Avalonia.ReactiveUI;

[assembly: AvaloniaTestApplication(typeof(Customizer.Tests.App.TestAppBuilder))]

namespace Customizer.Tests.App;

/// <summary>The app (its styles and resources) on Avalonia's headless platform; Skia draws, so frames can be captured.</summary>
public class TestAppBuilder
{
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<global::Customizer.App>()
        .UseSkia()
        .UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false })
        .UseReactiveUI();
}
