/*
 * Declares two attached double properties on FATaskDialog that give each dialog its own minimum
 * and maximum width, with static get and set accessors. TaskDialogTemplate binds its ContentRoot
 * border's MinWidth and MaxWidth to these properties.
 */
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
    /// <summary>
    /// A default of 585 applies to any dialog where no value was set.
    /// </summary>
    public static readonly AttachedProperty<double> DialogMinWidthProperty =
       AvaloniaProperty.RegisterAttached<FATaskDialog, double>(
           nameof(DialogMinWidthProperty), typeof(TaskDialogExtensions),
           defaultValue: 585);

    /// <summary>
    /// A default of 1024 caps the dialog width wherever no value was set.
    /// </summary>
    public static readonly AttachedProperty<double> DialogMaxWidthProperty =
        AvaloniaProperty.RegisterAttached<FATaskDialog, double>(
            nameof(DialogMaxWidthProperty), typeof(TaskDialogExtensions),
            defaultValue: 1024);

    /// <summary>
    /// These static Get and Set pairs follow the accessor pattern for attached properties, so the
    /// widths can be set from XAML as well as from code.
    /// </summary>
    public static double GetDialogMinWidth(FATaskDialog dialog) => dialog.GetValue(DialogMinWidthProperty);
    public static void SetDialogMinWidth(FATaskDialog dialog, double value) => dialog.SetValue(DialogMinWidthProperty, value);
    public static double GetDialogMaxWidth(FATaskDialog dialog) => dialog.GetValue(DialogMaxWidthProperty);
    public static void SetDialogMaxWidth(FATaskDialog dialog, double value) => dialog.SetValue(DialogMaxWidthProperty, value);
}
