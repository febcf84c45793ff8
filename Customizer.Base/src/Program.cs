/*
 * Starts the Avalonia desktop application built from App, with platform detection, ReactiveUI
 * integration and trace logging.
 */
using Avalonia;
using Avalonia.ReactiveUI;
using System;

namespace Customizer;

internal sealed class Program
{
    [STAThread]
    public static void Main(string[] args) => BuildAvaloniaApp()
        .StartWithClassicDesktopLifetime(args);

    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .UseReactiveUI()
            .LogToTrace();
}
