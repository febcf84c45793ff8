using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using FluentAvalonia.UI.Controls;

namespace Customizer.Extensions;

/// <summary>
/// This class extends the FluentAvalonia TaskDialog class.
/// Including adding in custom min/max size control.
/// </summary>
public static class TaskDialogExtensions
{
    public static readonly StyledProperty<double> DialogMinWidthProperty =
       AvaloniaProperty.Register<FATaskDialog, double>(
           nameof(DialogMinWidthProperty),
           defaultValue: 585);

    public static readonly StyledProperty<double> DialogMaxWidthProperty =
        AvaloniaProperty.Register<FATaskDialog, double>(
            nameof(DialogMaxWidthProperty),
            defaultValue: 1024);
}
