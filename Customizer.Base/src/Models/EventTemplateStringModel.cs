/*
 * Wraps one string in a reactive property so bindings see edits; ToString returns that string.
 */
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Customizer.Models;

public class EventTemplateStringModel : ReactiveObject
{
    [Reactive]
    public string Value { get; set; }

    public EventTemplateStringModel(string value) => Value = value;
    public override string ToString() => Value.ToString();
}
