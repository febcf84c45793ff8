using System;
using Avalonia.Interactivity;
using Customizer.ViewModels.Control;

namespace Customizer.Views.Control;

/// <summary>
/// One section of an event's actions: its action items and the action types that can be added.
/// </summary>
public partial class ActionEditSectionView : ViewBase<ActionEditSectionViewModel>
{
    public ActionEditSectionView()
    {
        InitializeComponent();
    }

    // The command is created when the view model activates, so the click takes the current one.
    private void AddItemButton_OnClick(object? sender, RoutedEventArgs e) =>
        ViewModel?.AddItemCommand?.Execute(ActionTypeBox.SelectedIndex).Subscribe();
}
