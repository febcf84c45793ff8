/*
 * Edits one event property whose stored value is JSON text that maps section keys to arrays of
 * values. OnRefresh parses that text and rebuilds one ActionEditSectionViewModel per section of
 * the display type, giving each its stored values. GenerateResult joins the text each section
 * produces into one braced object. When InternalValue changes after activation, the text is
 * validated against the product and its current version, written as the scaled value, and a host
 * refresh is requested. The isRefreshing and valueUpdating flags keep these two directions from
 * re-entering each other.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Text.Json;
using BeldaVan;
using Customizer.Interfaces;
using Customizer.ViewModels.Control;
using Generated;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Customizer.ViewModels.Parameter;

public sealed class ActionEditViewModel : ParameterViewModelBase
{
    [Reactive] public string InternalValue { get; set; } = null!;

    [Reactive] public bool IsEnabled { get; private set; }

    [Reactive] public string Header { get; private set; } = null!;
    [Reactive] public string? Comment { get; private set; } = null!;

    [Reactive] public string SaveButtonText { get; private set; } = null!;

    [Reactive] public string CancelButtonText { get; private set; } = null!;

    [Reactive] public EventType EventType { get; private set; }

    [Reactive] public ObservableCollection<ActionEditSectionViewModel> Sections { get; private set; }

    private bool isRefreshing;
    private bool valueUpdating;
    private bool initialized;

    public ActionEditViewModel(
        IProductHost host,
        string eventKey,
        string propertyKey,
        IScheduler? mainThreadScheduler = null,
        IScheduler? taskPoolScheduler = null)
        : base(host, eventKey, propertyKey, mainThreadScheduler, taskPoolScheduler)
    {
        Sections = new();
        CtorInit();
    }

    private void CtorInit() =>
        this.WhenActivated
        (d =>
         {
             // WhenAnyValue emits the current value as soon as it is subscribed, so initialized
             // stays false until after Subscribe to ignore that first emission.
             initialized = false;

             this.WhenAnyValue(x => x.InternalValue)
                 .Subscribe(
                     x =>
                     {
                         // Skips changes that come from OnRefresh or from this handler's own
                         // write.
                         if (isRefreshing || valueUpdating || !initialized)
                             return;

                         valueUpdating = true;

                         // Null or whitespace text is treated as an empty string.
                         var value = string.Empty;
                         if (!string.IsNullOrWhiteSpace(x))
                             value = x;

                         var param = (EventProperty)Host.GetEventProperty(Key, PropertyKey);
                         // What goes on to ValidateScaled is the text ValidateActionEdit returns,
                         // not the raw input.
                         value = param.ValidateActionEdit(Host.Product, Host.Product.CurrentVersion, value);
                         // The property is written only when ValidateScaled accepts the value, but
                         // a refresh is requested either way.
                         if (param.ValidateScaled(Host.CurrentData, value, out var result))
                             param.ValueScaled = result;

                         valueUpdating = false;
                         // This runs after valueUpdating is cleared so that OnRefresh is not
                         // skipped.
                         Host.RequestRefresh();
                     })
                 .DisposeWith(d);

             initialized = true;
         });

    public override void OnRefresh()
    {
        if (isRefreshing || valueUpdating)
            return;
        isRefreshing = true;

        var param = (EventProperty)Host.GetEventProperty(Key, PropertyKey);

        EventType = Host.GetEvent(Key).EventType;
        Header = Host.GetResource(param.NameKey);
        var comment = Host.GetResource(param.CommentKey ?? string.Empty);
        Comment = string.IsNullOrWhiteSpace(comment) ? null : comment;
        IsEnabled = param is { IsReadOnly: false, IsEnabled: true };
        SaveButtonText = "Save";
        CancelButtonText = "Cancel";

        // ValueRaw is read as dynamic so it can be tested and assigned as a string. A null or
        // whitespace value leaves storedValue empty.
        dynamic obj = param.ValueRaw;
        var storedValue = string.Empty;
        if (!string.IsNullOrWhiteSpace(obj))
            storedValue = obj;
        Dictionary<string, object[]>? currentValues = null;
        // With no stored text, currentValues stays null and every section gets null values.
        if (!string.IsNullOrWhiteSpace(storedValue))
            currentValues = JsonSerializer.Deserialize<Dictionary<string, object[]>>(storedValue);

        var displayType = (DisplayTypeActionEdit)param.DisplayType;
        var sections = displayType.Sections;

        Sections.Clear();
        // Assigning a new collection raises a change on the reactive Sections property.
        Sections = new();
        for (var i = 0; i < sections.Length; i++)
        {
            var section = sections[i];
            object[]? values = null;
            // A section whose key is missing from the stored JSON gets null values.
            if (currentValues?.ContainsKey(section.Key) == true)
                values = currentValues[section.Key];
            Sections.Add(new ActionEditSectionViewModel(Host, this, i, values, displayType));
        }

        isRefreshing = false;
    }

    public string GenerateResult()
    {
        // Despite its name, first becomes true once a section has been written, so a comma goes
        // before every section but the first. For sections A, B and C the result is "{A,B,C}".
        var first = false;
        var result = "{";
        foreach (var section in Sections)
        {
            if (first)
                result += ",";
            result += section.GenerateResult();
            first = true;
        }

        result += "}";
        return result;
    }
}
