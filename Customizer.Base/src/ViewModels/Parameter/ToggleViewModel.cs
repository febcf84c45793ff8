/*
 * Binds a two-state switch to a host parameter or event property by mapping true and false to two
 * numbers taken from a value map. OnRefresh reads the parameter, takes labels and on/off values
 * from the first two value-map entries, and pushes the current state out through SetViewValue.
 * Changes to ViewInputValue go the other way: they write the validated scaled value and ask the
 * host to refresh. The isRefreshing and valueUpdating flags keep the two directions from feeding
 * each other. The initialized flag drops the value WhenAnyValue emits as soon as it is subscribed
 * during activation.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;
using static Generated.VersionDataExtensions;
using ReactiveUI.Fody.Helpers;
using System.Reactive.Subjects;

namespace Customizer.ViewModels.Parameter;

public sealed class ToggleViewModel : ParameterViewModelBase
{
    /// <summary>
    /// OnRefresh publishes the state it reads from the parameter here, instead of writing it into
    /// ViewInputValue.
    /// </summary>
    private readonly Subject<bool?> _setViewValueSubject = new();
    public IObservable<bool?> SetViewValue => _setViewValueSubject;
    
    private bool isRefreshing = false;
    private bool valueUpdating = false;
    private bool initialized = false;
    
    [Reactive]
    public bool ViewInputValue { get; set; }
    [Reactive]
    public string? Header { get; private set; }
    [Reactive]
    public string? Comment { get; private set; }
    [Reactive]
    public string? PositiveLabel { get; private set; }
    [Reactive]
    public string? NegativeLabel { get; private set; }
    [Reactive]
    public bool IsEnabled { get; private set; }
    [Reactive]
    public double OnValue { get; private set; }
    [Reactive]
    public double OffValue { get; private set; }

    public ToggleViewModel(Interfaces.IProductHost host, string eventKey, string eventPropertyKey)
        : base(host, eventKey, eventPropertyKey)
    {
        CtorInit();
    }

    public ToggleViewModel(Interfaces.IProductHost host, string key) : base(host, key)
    {
        CtorInit();
    }

    private void CtorInit()
    {
        this.WhenActivated((d) =>
        {
            initialized = false;

            this.WhenAnyValue(x => x.ViewInputValue)
                .Subscribe(x =>
                {
                    // Ignores changes made while OnRefresh runs, changes made while a write is in
                    // progress, and the initial emission on subscribe.
                    if (isRefreshing || valueUpdating || !initialized) { return; }

                    valueUpdating = true;

                    Generated.Parameter p = IsEvent ? Host.GetEventProperty(Key, PropertyKey!) : Host.GetParameter(Key);

                    // True selects OnValue and false selects OffValue; the chosen number is
                    // converted to the parameter's scaled form before validation.
                    dynamic origScaledValue = x ? p.ToScaled(OnValue) : p.ToScaled(OffValue);

                    // If validation fails, the parameter keeps its old value, but the refresh
                    // below still runs.
                    if (p.ValidateScaledDynamic(Host.CurrentData, origScaledValue, out object newScaledValue))
                    {
                        p.ValueScaled = newScaledValue;
                    }

                    // Cleared before the refresh request because OnRefresh returns early while
                    // this flag is set.
                    valueUpdating = false;

                    if (IsEvent)
                    {
                        Host.RequestRefresh();
                    }
                    else
                    {
                        Host.VerifyAndRefresh(p);
                    }

                }).DisposeWith(d);
            
            initialized = true;
        });
    }

    public override void OnRefresh()
    {
        if (isRefreshing || valueUpdating) { return; }

        isRefreshing = true;

        var p = IsEvent ? Host.GetEventProperty(Key, PropertyKey!) : Host.GetParameter(Key);

        var displayType = (Generated.DisplayTypeToggle)p.DisplayType;

        Header = Host.GetResource(p.NameKey);

        var comment = Host.GetResource(p.CommentKey ?? string.Empty);
        Comment = !string.IsNullOrWhiteSpace(comment) ? comment : null;

        IsEnabled = p is not null && !p.IsReadOnly && p.IsEnabled;

        var data = Host.CurrentData.ValueMap()[displayType.ValueMap];

        if (data.Count < 2) { throw new InvalidOperationException("Toggle display type requires at least two values in the value map."); }

        // Only the first two entries are used: entry 0 gives the off label and value, entry 1
        // gives the on label and value, then the loop stops. For example, the map {a:0, b:1, c:2}
        // yields Off 0 and On 1, and c is ignored.
        for (int i = 0; i < data.Count; i++)
        {
            var item = data.ElementAt(i);

            if (i == 0)
            {
                NegativeLabel = Host.GetResource(item.Key);
                OffValue = Convert.ToInt32(item.Value);
            }
            else
            {
                PositiveLabel = Host.GetResource(item.Key);
                OnValue = Convert.ToInt32(item.Value);
                break;
            }
        }

        var scaledValueAsDouble = (double)p.ValueScaled;
        // The toggle reads as on when the scaled value is at or above the scaled on value; with
        // off 0 and on 1, a value of 0 gives false and 1 gives true.
        var scaledValueAsBool = (bool)(scaledValueAsDouble >= p.ToScaled(OnValue));

        _setViewValueSubject.OnNext(scaledValueAsBool);

        isRefreshing = false;
    }
}
