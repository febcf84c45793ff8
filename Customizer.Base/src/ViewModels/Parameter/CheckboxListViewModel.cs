/*
 * Shows a parameter as a set of checkboxes, each tied to one bit of the parameter's raw unsigned
 * value. OnRefresh builds the boxes from the value map the display type names, checks each box
 * whose bit is set, and subscribes every box's IsChecked to UpdateValue. UpdateValue ORs the bits
 * of the checked boxes back into one value, validates it, writes it and asks the host to verify
 * and refresh. Only the parameter-key constructor is usable, because the event-property
 * constructor throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Customizer.Interfaces;
using Generated;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Customizer.ViewModels.Parameter;

public class CheckboxListItemModel : ReactiveObject
{
    public CheckboxListItemModel(string title, int bitIndex)
    {
        Title = title;
        BitIndex = bitIndex;
    }

    public string Title { get; }

    public int BitIndex { get; }

    [Reactive] public bool IsChecked { get; set; }
}

public sealed class CheckboxListViewModel : ParameterViewModelBase
{
    private bool isRefreshing;
    private bool valueUpdating;

    [Reactive] public string Header { get; private set; } = null!;
    [Reactive] public string? Comment { get; private set; } = null!;

    [Reactive] public bool IsEnabled { get; private set; }

    [Reactive] public ObservableCollection<CheckboxListItemModel> Items { get; private set; }

    public CheckboxListViewModel(
        IProductHost host,
        string parameterKey)
        : base(host, parameterKey)
    {
        Items = new();
        CtorInit();
    }

    public CheckboxListViewModel(
        IProductHost host,
        string eventKey,
        string propertyKey)
        : base(host, eventKey, propertyKey)
    {
        Items = new();
        throw new NotSupportedException();
    }

    private void CtorInit() { }

    private void UpdateValue()
    {
        if (isRefreshing || valueUpdating)
            return;
        valueUpdating = true;

        // Each checked box sets its bit. For example, boxes with BitIndex 0 and 3 checked give 1 |
        // 8 = 9, and no checked boxes give 0.
        var value = Items.Where(item => item.IsChecked)
            .Aggregate(0u, (current, item) => current | (1u << item.BitIndex));

        var param = Host.GetParameter(Key);
        // The parameter is written only when ValidateRaw accepts the combined value.
        if (param.ValidateRaw(Host.CurrentData, value, out var result))
            param.ValueScaled = result;

        valueUpdating = false;
        // This runs after valueUpdating is cleared so the refresh it triggers is not skipped.
        Host.VerifyAndRefresh(param);
    }

    public override void OnRefresh()
    {
        if (isRefreshing || valueUpdating)
            return;
        isRefreshing = true;

        var param = Host.GetParameter(Key);
        var displayType = (DisplayTypeCheckboxList)param.DisplayType;

        Header = Host.GetResource(param.NameKey);
        var comment = Host.GetResource(param.CommentKey ?? string.Empty);
        Comment = string.IsNullOrWhiteSpace(comment) ? null : comment;
        IsEnabled = param is { IsReadOnly: false, IsEnabled: true };

        var intValue = (uint)param.ValueRaw;

        var boxes = new List<CheckboxListItemModel>();
        foreach (var item in Host.CurrentData.ValueMap()[displayType.ValueMap])
        {
            var box = new CheckboxListItemModel(Host.GetResource(item.Key), Convert.ToInt32(item.Value));
            // For a raw value of 9, BitIndex 3 gives 9 & 8 = 8, so the box is checked, while
            // BitIndex 1 gives 9 & 2 = 0, so it is left clear.
            box.IsChecked = (intValue & (1 << box.BitIndex)) != 0;

            // WhenAnyValue fires immediately on subscribe. That call reaches UpdateValue while
            // isRefreshing is still true, so it returns without writing.
            box.WhenAnyValue(x => x.IsChecked).Subscribe(_ => { UpdateValue(); });
            boxes.Add(box);
        }

        // The boxes are built in a list first and then published as a new collection in one
        // assignment.
        Items = new(boxes);

        isRefreshing = false;
    }
}
