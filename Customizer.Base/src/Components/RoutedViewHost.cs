namespace Customizer.Components;

/// <summary>
/// Shows the view of the current view model of <see cref="Avalonia.ReactiveUI.RoutedViewHost.Router"/>,
/// resolved through ReactiveUI's view locator (ViewLocator.Current) with ViewContract.
/// </summary>
public class RoutedViewHost : Avalonia.ReactiveUI.RoutedViewHost
{
}
