/*
 * Keeps a numeric input and a checkbox in sync with one host parameter, where checking the box
 * means "use a fixed check value" and unchecking restores another value. User edits to
 * ViewInputValue are converted to the default unit, validated and written to the parameter;
 * checkbox changes only set ViewInputValue, so they reach the parameter through that same handler.
 * OnRefresh reads the parameter's labels, range, step and current value in display units and
 * publishes (value, isChecked) on SetViewValue instead of assigning the bound properties. The
 * isRefreshing, valueUpdating and initialized flags keep these two paths from triggering each
 * other.
 */
using Customizer.Interfaces;
using ReactiveUI.Fody.Helpers;
using System;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Generated;
using ReactiveUI;

namespace Customizer.ViewModels.Parameter;

public sealed class NumericUpDownCheckboxViewModel : ParameterViewModelBase, IActivatableViewModel
{
    /// <summary>
    /// Display-unit value that checking the box writes into the input. It is recomputed from the
    /// display type's Value on each OnRefresh, so it stays 0 until the first refresh.
    /// </summary>
    private decimal _checkValue;
    private decimal? _backupValue;
    /// <summary>
    /// OnRefresh publishes here rather than assigning ViewInputValue or ViewCheckBoxValue, so
    /// refreshed values never run the edit handlers.
    /// </summary>
    private readonly Subject<(decimal? value, bool isChecked)> _setViewValueSubject = new();
    /// <summary>
    /// Reentry guards: isRefreshing and valueUpdating are set while one path runs, and initialized
    /// stays false while the activation block subscribes.
    /// </summary>
    private bool isRefreshing = false;
    private bool valueUpdating = false;
    private bool initialized = false;
    private bool _isCheckEnabled = true;
    private bool _isInputEnabled = true;
    private bool _isEnabled = true;

    public IObservable<(decimal? value, bool isChecked)> SetViewValue => _setViewValueSubject;

    public bool IsCheckEnabled
    {
        // The parameter-level enabled state overrides the local flag, so either one being false
        // disables the checkbox.
        get => _isEnabled && _isCheckEnabled;
        private set => this.RaiseAndSetIfChanged(ref _isCheckEnabled, value);
    }

    public bool IsInputEnabled
    {
        get => _isEnabled && _isInputEnabled;
        set => this.RaiseAndSetIfChanged(ref _isInputEnabled, value);
    }

    private bool IsEnabled
    {
        get => _isEnabled;
        // Both change notifications are raised on every set, even when the value is unchanged,
        // because both combined getters read _isEnabled.
        set
        {
            _isEnabled = value;
            this.RaisePropertyChanged(nameof(IsCheckEnabled));
            this.RaisePropertyChanged(nameof(IsInputEnabled));
        }
    }

    [Reactive]
    public decimal? ViewInputValue { get; set; }

    [Reactive]
    public bool ViewCheckBoxValue { get; set; }

    [Reactive]
    public string? CheckboxHeader { get; private set; }

    [Reactive]
    public decimal Minimum { get; private set; }

    [Reactive]
    public decimal Maximum { get; private set; }

    [Reactive]
    public decimal Increment { get; private set; }

    [Reactive]
    public int DecimalPlaces { get; private set; }

    [Reactive]
    public string UnitString { get; private set; }

    [Reactive]
    public string Header { get; private set; }

    [Reactive]
    public string? Comment { get; private set; }

    [Reactive]
    public bool DisableInputWhenChecked { get; private set; }

    public NumericUpDownCheckboxViewModel(IProductHost host, string key) : base(host, key)
    {
        this.WhenActivated(d =>
        {
            // WhenAnyValue emits the current value as soon as it is subscribed; with initialized
            // false, both handlers ignore that first emission.
            initialized = false;

            this.WhenAnyValue(x => x.ViewInputValue)
                .Subscribe(x =>
                {
                    if (isRefreshing || valueUpdating || !initialized) return;

                    // While this is set, OnRefresh and the checkbox handler return early, so the
                    // parameter write cannot re-enter them.
                    valueUpdating = true;

                    var actualValue = double.NaN;
                    // A cleared input leaves NaN, so nothing is written, but VerifyAndRefresh
                    // still runs below.
                    if (x.HasValue)
                        actualValue = decimal.ToDouble(x.Value);

                    var parameter = Host.GetParameter(Key);
                    if (!double.IsNaN(actualValue))
                    {
                        actualValue = Host.ConvertToDefaultUnit(parameter, actualValue)!.Value;

                        // Only a value accepted by ValidateScaled is stored; a rejected one leaves
                        // the parameter unchanged.
                        if (parameter.ValidateScaled(Host.CurrentData, actualValue, out var scaled))
                            parameter.ValueScaled = scaled;
                    }

                    // The flag is cleared before VerifyAndRefresh so that the refresh it triggers
                    // is not blocked by the guard in OnRefresh.
                    valueUpdating = false;

                    Host.VerifyAndRefresh(parameter);
                })
                .DisposeWith(d);

            this.WhenAnyValue(x => x.ViewCheckBoxValue)
                .Subscribe(x =>
                {
                    if (isRefreshing || valueUpdating || !initialized) return;

                    if (x == true) // Checked
                    {
                        // This assignment runs the ViewInputValue handler, which writes the check
                        // value to the parameter.
                        ViewInputValue = _checkValue;
                    }
                    else // Unchecked
                    {
                        var parameter = Host.GetParameter(Key);
                        if (parameter.TryGetLastValue(out var lastValue))
                        {
                            var v = (double)Host.ConvertForDisplay(parameter, (double)lastValue!)!.Value;
                            var checkedAsNumeric = decimal.ToDouble(_checkValue);
                            // One display step, for example 0.01 for 2 decimal places; with 0
                            // places the result is 10^0 = 1.
                            var incrementAsDouble = Math.Pow(10, DecimalPlaces == 0 ? 0 : -DecimalPlaces);
                            // If the last value is itself the check value, restoring it would
                            // leave the parameter looking checked, so a different value is chosen
                            // instead.
                            if (Math.Abs(v - checkedAsNumeric) < incrementAsDouble)
                            {
                                // Example: Minimum 0, check value 0, Increment 0.5 gives 0.5. With
                                // Minimum 0 and check value 5 it gives 0.
                                if (Math.Abs(Minimum - _checkValue) < Convert.ToDecimal(incrementAsDouble))
                                    ViewInputValue = Minimum + Increment;
                                else
                                    ViewInputValue = Minimum;
                            }
                            else
                                ViewInputValue = Convert.ToDecimal(v);
                        }
                        else
                        {
                            // With no last value, the same rule applies: use Minimum unless it
                            // equals the check value.
                            var value = Minimum != _checkValue ? Minimum : Minimum + Increment;
                            ViewInputValue = value;
                        }
                    }
                })
                .DisposeWith(d);

            initialized = true;
        });
    }

    public override void OnRefresh()
    {
        if (isRefreshing || valueUpdating) return;
        else isRefreshing = true;

        var parameter = Host.GetParameter(Key);
        var displayType = (DisplayTypeNumericUpDownCheckbox)parameter.DisplayType!;

        Header = Host.GetResource(parameter.NameKey!);
        CheckboxHeader = Host.GetResource(displayType.NameKey!);
        var commentTemp = Host.GetResource(parameter.CommentKey ?? string.Empty);
        Comment = (!string.IsNullOrWhiteSpace(commentTemp)) ? commentTemp : null;

        UnitString = Host.TryGetDisplayUnitString(parameter);

        IsEnabled = parameter != null && !parameter.IsReadOnly && parameter.IsEnabled;

        // Min and Max are scaled first and then converted to display units, the same path used for
        // the current value below.
        var minValue = (double)parameter.ToScaled(parameter.Min)!;
        var maxValue = (double)parameter.ToScaled(parameter.Max)!;

        Host.CalcDisplayIncrementAndPrecision(parameter, out var increment, out var precision);
        Increment = Convert.ToDecimal(increment);
        DecimalPlaces = precision;

        var minDisplayValue = (double)Host.ConvertForDisplay(parameter, minValue)!.Value;
        Minimum = Convert.ToDecimal(minDisplayValue);

        var maxDisplayValue = (double)Host.ConvertForDisplay(parameter, maxValue)!.Value;
        Maximum = Convert.ToDecimal(maxDisplayValue);

        // The display type's Value goes through the same scaling and display conversion, so it can
        // be compared directly with the displayed parameter value.
        var defaultDisplayValue = (double)Host.ConvertForDisplay(parameter, (double)parameter.ToScaled(displayType.Value)!)!.Value;
        _checkValue = Convert.ToDecimal(defaultDisplayValue);
        DisableInputWhenChecked = displayType.DisableInputWhenChecked;

        var value = (double)parameter.ValueScaled!;
        var decimalValue = Convert.ToDecimal((double)Host.ConvertForDisplay(parameter, value).Value!);
        var viewValue = decimal.ToDouble(decimalValue);
        var incrementValue = Math.Pow(10, DecimalPlaces == 0 ? 0 : -DecimalPlaces);
        // Checked means within one display step. Example: 2 places, check value 5, value 5.004
        // gives a difference of 0.004, which is less than 0.01, so it counts as checked.
        var isChecked = Math.Abs(viewValue - defaultDisplayValue) < incrementValue;

        // When DisableInputWhenChecked is false, IsInputEnabled is left as it was.
        if (displayType.DisableInputWhenChecked)
            IsInputEnabled = !isChecked;

        _setViewValueSubject.OnNext((decimalValue, isChecked));

        isRefreshing = false;
    }
}
