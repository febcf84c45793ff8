using Avalonia;
using Avalonia.Input;
using Avalonia.Interactivity;
using FluentAvalonia.UI.Controls;

namespace Customizer.Extensions;

/// <summary>
/// Attached behaviour of settings expander items: AllowKeyDownTrigger="True" lets Enter or Space
/// click a focused item whose IsClickEnabled is set, as a pointer click does.
/// </summary>
public static class SettingsExpanderItemExtensions
{
    public static readonly AttachedProperty<bool> AllowKeyDownTriggerProperty =
        AvaloniaProperty.RegisterAttached<FASettingsExpanderItem, bool>("AllowKeyDownTrigger", typeof(SettingsExpanderItemExtensions));

    static SettingsExpanderItemExtensions()
    {
        AllowKeyDownTriggerProperty.Changed.AddClassHandler<FASettingsExpanderItem>((item, e) =>
        {
            item.RemoveHandler(InputElement.KeyDownEvent, OnKeyDown);
            if (e.GetNewValue<bool>())
                item.AddHandler(InputElement.KeyDownEvent, OnKeyDown);
        });
    }

    public static bool GetAllowKeyDownTrigger(FASettingsExpanderItem item) => item.GetValue(AllowKeyDownTriggerProperty);

    public static void SetAllowKeyDownTrigger(FASettingsExpanderItem item, bool value) => item.SetValue(AllowKeyDownTriggerProperty, value);

    private static void OnKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Handled || e.Key is not (Key.Enter or Key.Space) || e.Source != sender ||
            sender is not FASettingsExpanderItem { IsClickEnabled: true, IsEffectivelyEnabled: true } item)
            return;

        e.Handled = true;
        item.RaiseEvent(new RoutedEventArgs(FASettingsExpanderItem.ClickEvent, item));
        if (item.Command?.CanExecute(item.CommandParameter) == true)
            item.Command.Execute(item.CommandParameter);
    }
}
