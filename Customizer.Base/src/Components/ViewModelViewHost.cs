namespace Customizer.Components;

/// <summary>
/// Shows the view that ReactiveUI's view locator (ViewLocator.Current) resolves for
/// <see cref="Avalonia.ReactiveUI.ViewModelViewHost.ViewModel"/> and ViewContract.
/// </summary>
public class ViewModelViewHost : Avalonia.ReactiveUI.ViewModelViewHost
{
}
