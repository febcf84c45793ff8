using Avalonia.Interactivity;
using Customizer.ViewModels.Control;

namespace Customizer.Views.Control;

/// <summary>
/// One OR block of an event condition: its AND statements.
/// </summary>
public partial class JsonEditOrBlockView : ViewBase<JsonEditOrBlockViewModel>
{
    public JsonEditOrBlockView()
    {
        InitializeComponent();
    }

    // The command is created when the view model activates, so the click takes the current one.
    private void AddAndButton_OnClick(object? sender, RoutedEventArgs e)
    {
        if (ViewModel?.AddAndCommand is { } command && command.CanExecute(null))
            command.Execute(null);
    }
}
