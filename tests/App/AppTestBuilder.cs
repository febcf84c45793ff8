using Avalonia;
using Avalonia.Headless;
using Avalonia.ReactiveUI;

[assembly: AvaloniaTestApplication(typeof(Customizer.Tests.AppTestBuilder))]
// The app's services, the sign-in cache and the device stand-ins are one per process: collections run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Customizer.Tests;

/// <summary>
/// The app (its App.axaml resources and themes) on Avalonia's headless platform, with ReactiveUI's schedulers;
/// Skia draws, so frames can be captured.
/// </summary>
public class AppTestBuilder
{
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<global::Customizer.App>()
        .UseSkia()
        .UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false })
        .UseReactiveUI();
}

/// <summary>
/// The app keeps its recent files, logs and caches under the user's home folder: the tests get a home of their own.
/// </summary>
internal static class TestHome
{
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Init()
    {
        var home = Directory.CreateTempSubdirectory("customizer-tests-home").FullName;
        Environment.SetEnvironmentVariable("HOME", home);
        AppDomain.CurrentDomain.ProcessExit += (_, _) => Directory.Delete(home, true);
    }
}
