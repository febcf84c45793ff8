using Avalonia.Interactivity;
using Customizer.ViewModels.Control;

namespace Customizer.Views.Control;

/// <summary>
/// One action of an event: its header, remove button and the editor of its type.
/// </summary>
public partial class ActionEditItemView : ViewBase<ActionEditItemViewModel>
{
    public ActionEditItemView()
    {
        InitializeComponent();
    }

    // The command is created when the view model activates, so the click takes the current one.
    private void RemoveButton_OnClick(object? sender, RoutedEventArgs e)
    {
        if (ViewModel?.RemoveCommand is { } command && command.CanExecute(null))
            command.Execute(null);
    }
}
