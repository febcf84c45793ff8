/*
 * Connects a numeric input to either a host parameter or an event property, chosen by IsEvent.
 * Edits to InternalValue are converted to the default unit, validated and written back. OnRefresh
 * reads labels, range, step and the current value in display units and publishes that value on
 * SetViewValue. The isRefreshing, valueUpdating and initialized flags stop the refresh path and
 * the edit path from re-entering each other, and they cause the subscription's first emission on
 * activation to be ignored.
 */
using Customizer.Interfaces;
using ReactiveUI.Fody.Helpers;
using System;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Generated;
using ReactiveUI;

namespace Customizer.ViewModels.Parameter;

public sealed class NumericUpDownViewModel : ParameterViewModelBase, IActivatableViewModel
{
    /// <summary>
    /// OnRefresh publishes here instead of assigning InternalValue, so refreshed values never run
    /// the edit handler.
    /// </summary>
    private readonly Subject<decimal?> SetViewValueSubject = new();
    private bool isRefreshing = false;
    private bool valueUpdating = false;
    private bool initialized = false;

    public IObservable<decimal?> SetViewValue => SetViewValueSubject;

    [Reactive]
    public decimal? InternalValue { get; set; }

    [Reactive]
    public decimal Minimum { get; set; }

    [Reactive]
    public decimal Maximum { get; set; }

    [Reactive]
    public decimal Increment { get; set; }

    [Reactive]
    public int DecimalPlaces { get; set; }

    [Reactive]
    public bool IsEnabled { get; set; }

    [Reactive]
    public string UnitString { get; set; }

    [Reactive]
    public string Header { get; set; }

    [Reactive]
    public string? Comment { get; set; }

    public NumericUpDownViewModel(IProductHost host, string key) : base(host, key)
    {
        CtorInit();
    }

    public NumericUpDownViewModel(IProductHost host, string eventKey, string eventPropKey) : base(host, eventKey, eventPropKey)
    {
        CtorInit();
    }

    private void CtorInit()
    {
        this.WhenActivated(d =>
        {
            // Reset so that the value WhenAnyValue emits on subscription is not treated as a user
            // edit.
            initialized = false;

            this.WhenAnyValue(x => x.InternalValue)
                .Subscribe(x =>
                {
                    if (isRefreshing || valueUpdating || !initialized) return;

                    // Blocks OnRefresh while the parameter is written; it is cleared before the
                    // refresh request below so that request can run.
                    valueUpdating = true;

                    var actualValue = double.NaN;
                    if (x.HasValue)
                        actualValue = decimal.ToDouble(x.Value);

                    // The same lookup as in OnRefresh, so edits and refreshes always address the
                    // same target.
                    var parameter = IsEvent ? Host.GetEventProperty(Key, PropertyKey!) : Host.GetParameter(Key);
                    if (!double.IsNaN(actualValue))
                    {
                        actualValue = Host.ConvertToDefaultUnit(parameter, actualValue)!.Value;

                        // An OverflowException from validation is swallowed, which leaves the
                        // value unchanged while the refresh request below still runs.
                        try
                        {
                            if (parameter.ValidateScaled(Host.CurrentData, actualValue, out var scaled))
                                parameter.ValueScaled = scaled;
                        }
                        catch (OverflowException) { }
                    }

                    valueUpdating = false;

                    // Event properties only request a refresh, while ordinary parameters go
                    // through VerifyAndRefresh with the edited parameter.
                    if (IsEvent)
                        Host.RequestRefresh();
                    else
                        Host.VerifyAndRefresh(parameter);
                })
                .DisposeWith(d);

            initialized = true;
        });
    }

    public override void OnRefresh()
    {
        // Skipped while already refreshing or while an edit is being written, so a refresh
        // triggered by the write does not run again.
        if (isRefreshing || valueUpdating) return;
        else isRefreshing = true;

        var parameter = IsEvent ? Host.GetEventProperty(Key, PropertyKey!) : Host.GetParameter(Key);
        Header = Host.GetResource(parameter.NameKey!);
        var commentTemp = Host.GetResource(parameter.CommentKey ?? string.Empty);
        Comment = (!string.IsNullOrWhiteSpace(commentTemp)) ? commentTemp : null;

        UnitString = Host.TryGetDisplayUnitString(parameter);

        IsEnabled = parameter != null && !parameter.IsReadOnly && parameter.IsEnabled;

        var minValue = (double)parameter.ToScaled(parameter.Min)!;
        var maxValue = (double)parameter.ToScaled(parameter.Max)!;

        Host.CalcDisplayIncrementAndPrecision(parameter, out var increment, out var precision);
        Increment = Convert.ToDecimal(increment);
        DecimalPlaces = precision;

        var minDisplayValue = (double)Host.ConvertForDisplay(parameter, minValue)!.Value;
        Minimum = Convert.ToDecimal(minDisplayValue);

        var maxDisplayValue = (double)Host.ConvertForDisplay(parameter, maxValue)!.Value;
        Maximum = Convert.ToDecimal(maxDisplayValue);

        // The current scaled value is converted to display units, the same way as Min and Max
        // above, so it matches Minimum and Maximum.
        var value = (double)parameter.ValueScaled!;
        var decimalValue = Convert.ToDecimal((double)Host.ConvertForDisplay(parameter, value).Value!);
        SetViewValueSubject.OnNext(decimalValue);

        isRefreshing = false;
    }
}
