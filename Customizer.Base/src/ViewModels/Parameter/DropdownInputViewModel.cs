/*
 * Edits a parameter or an event property through a dropdown of named unsigned values. OnRefresh
 * loads the header, comment, enabled state, Min/Max and the items from the value map the display
 * type names. It then pushes the current raw value through SetViewValue for the view to select,
 * rather than assigning ViewInputValue itself. When the view sets ViewInputValue after activation,
 * the value is validated as raw and written. A parameter is then verified and refreshed through
 * the host, while an event property only requests a refresh.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Customizer.Interfaces;
using Generated;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ReactiveUI.Validation.Abstractions;
using ReactiveUI.Validation.Contexts;
using ReactiveUI.Validation.Extensions;

namespace Customizer.ViewModels.Parameter;

public class DropdownInputItemModel : ReactiveObject
{
    public DropdownInputItemModel(string name, uint value)
    {
        Name = name;
        Value = value;
    }

    [Reactive] public string Name { get; private set; }

    [Reactive] public uint Value { get; private set; }

    /// <summary>
    /// "F0" formats with no decimal places, so a value of 5 gives "5".
    /// </summary>
    public override string ToString() => Value.ToString("F0");
}

public sealed class DropdownInputViewModel : ParameterViewModelBase
{
    /// <summary>
    /// A Subject passes values only to subscribers present at the moment, so a value pushed before
    /// the view subscribes is not replayed.
    /// </summary>
    private readonly Subject<uint> _setViewValueSubject = new();

    public IObservable<uint> SetViewValue => _setViewValueSubject;

    private bool isRefreshing;
    private bool valueUpdating;
    private bool initialized;

    [Reactive] public uint ViewInputValue { get; set; }

    [Reactive] public string Header { get; private set; } = null!;
    [Reactive] public string? Comment { get; private set; } = null!;

    [Reactive] public decimal Minimum { get; private set; }
    [Reactive] public decimal Maximum { get; private set; }

    [Reactive] public ObservableCollection<DropdownInputItemModel> Items { get; private set; }

    [Reactive] public bool IsEnabled { get; private set; }

    public DropdownInputViewModel(
        IProductHost host,
        string key)
        : base(host, key)
    {
        Items = new();
        CtorInit();
    }

    public DropdownInputViewModel(
        IProductHost host,
        string eventKey,
        string propertyKey)
        : base(host, eventKey, propertyKey)
    {
        Items = new();
        CtorInit();
    }

    private void CtorInit() =>
        this.WhenActivated
        (d =>
         {
             // Held false while subscribing so that the value WhenAnyValue emits immediately is
             // ignored, then set true at the end of activation.
             initialized = false;

             this.WhenAnyValue(x => x.ViewInputValue)
                 .Subscribe(x =>
                            {
                                if (isRefreshing || valueUpdating || !initialized)
                                    return;
                                valueUpdating = true;

                                // IsEvent picks between the event property and the plain parameter
                                // named by the constructor keys.
                                var param = IsEvent ? Host.GetEventProperty(Key, PropertyKey) : Host.GetParameter(Key);
                                // The parameter is written only when ValidateRaw accepts the
                                // selected value.
                                if (param.ValidateRaw(Host.CurrentData, x, out var result))
                                    param.ValueScaled = result;
                                valueUpdating = false;

                                // The refresh call comes after valueUpdating is cleared, so
                                // OnRefresh can run.
                                if (IsEvent)
                                    Host.RequestRefresh();
                                else
                                    Host.VerifyAndRefresh(param);
                            })
                 .DisposeWith(d);

             initialized = true;
         });

    public override void OnRefresh()
    {
        if (isRefreshing || valueUpdating)
            return;
        isRefreshing = true;

        var param = IsEvent ? Host.GetEventProperty(Key, PropertyKey) : Host.GetParameter(Key);
        var displayType = (DisplayTypeDropdownInput)param.DisplayType;

        Header = Host.GetResource(param.NameKey);
        var comment = Host.GetResource(param.CommentKey ?? string.Empty);
        Comment = string.IsNullOrWhiteSpace(comment) ? null : comment;
        IsEnabled = param is { IsReadOnly: false, IsEnabled: true };

        var valueMap = Host.CurrentData.ValueMap()[displayType.ValueMap];

        // Min and Max are converted to decimal for the view's bounds.
        Minimum = Convert.ToDecimal(param.Min);
        Maximum = Convert.ToDecimal(param.Max);

        var items = valueMap.Select(item => new DropdownInputItemModel(Host.GetResource(item.Key),
                                         Convert.ToUInt32(item.Value)))
            .ToList();
        Items = new(items);

        var value = (uint)param.ValueRaw;
        // OnNext runs while isRefreshing is still true, so any ViewInputValue change the view
        // makes synchronously in response is ignored by the subscription.
        _setViewValueSubject.OnNext(value);

        isRefreshing = false;
    }
}
