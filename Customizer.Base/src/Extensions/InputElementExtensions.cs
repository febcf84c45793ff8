using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;

namespace Customizer.Extensions;

/// <summary>
/// Attached behaviour of input elements: FocusOnCommit="Lose" takes the focus away from the
/// element when Enter commits its value.
/// </summary>
public static class InputElementExtensions
{
    public static readonly AttachedProperty<CommitFocus> FocusOnCommitProperty =
        AvaloniaProperty.RegisterAttached<InputElement, CommitFocus>("FocusOnCommit", typeof(InputElementExtensions));

    static InputElementExtensions()
    {
        FocusOnCommitProperty.Changed.AddClassHandler<InputElement>((element, e) =>
        {
            element.RemoveHandler(InputElement.KeyDownEvent, OnKeyDown);
            if (e.GetNewValue<CommitFocus>() != CommitFocus.None)
                element.AddHandler(InputElement.KeyDownEvent, OnKeyDown, RoutingStrategies.Bubble, handledEventsToo: true);
        });
    }

    public static CommitFocus GetFocusOnCommit(InputElement element) => element.GetValue(FocusOnCommitProperty);

    public static void SetFocusOnCommit(InputElement element, CommitFocus value) => element.SetValue(FocusOnCommitProperty, value);

    private static void OnKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key != Key.Enter || sender is not InputElement element)
            return;

        if (GetFocusOnCommit(element) == CommitFocus.Lose)
            TopLevel.GetTopLevel(element)?.FocusManager?.Focus(null);
    }
}
