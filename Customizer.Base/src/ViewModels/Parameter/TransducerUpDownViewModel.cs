/*
 * Shows a parameter, stored as a value within its Min–Max range, as a transducer reading in a
 * display unit. OnRefresh selects a transducer group from a value map, reads the 4 mA and 20 mA
 * endpoint values and the setup and display units, and derives Minimum, Maximum, Increment,
 * DecimalPlaces and the shown value. Edits to InternalValue go back through ScaledUnitToPercent,
 * are validated and are written to the parameter. Both conversions use fields set by the latest
 * OnRefresh, so an edit made before any refresh uses the defaults. The isRefreshing, valueUpdating
 * and initialized flags stop changes from echoing between the two directions and skip the initial
 * subscription value.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Generated;

namespace Customizer.ViewModels.Parameter;

public sealed class TransducerUpDownViewModel : ParameterViewModelBase
{
    private readonly Subject<decimal?> SetViewValueSubject = new();
    public IObservable<decimal?> SetViewValue => SetViewValueSubject;
    
    private bool isRefreshing = false;
    private bool valueUpdating = false;
    private bool initialized = false;
    
    /// <summary>
    /// Defaults that hold until OnRefresh sets them from the parameter's scaled Min and Max.
    /// </summary>
    private double _scaledMin = 0;
    private double _scaledMax = 1000;
    private double _percentageRange = 1000;
    /// <summary>
    /// Endpoint values read from the group's first two parameters; if the first key is blank, the 4
    /// mA value stays 0.
    /// </summary>
    private double _param4MaScaledValue = 0;
    private double _param20MaScaledValue = 0;
    private string? _setupParamKey;
    private string? _displayParamKey;
    /// <summary>
    /// The unit the endpoint values are stored in (setup) and the unit the value is shown in
    /// (display); ConvertCustom converts between them.
    /// </summary>
    private Unit _setupUnit;
    private Unit _displayUnit;
    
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
    public string? UnitString { get; set; }
    [Reactive]
    public string? Header { get; set; }
    [Reactive]
    public string? Comment { get; set; }
    
    public TransducerUpDownViewModel(Interfaces.IProductHost host, string key) : base(host, key)
    {
        CtorInit();
    }
    
    public TransducerUpDownViewModel(Interfaces.IProductHost host, string eventKey, string eventPropKey)
        : base(host, eventKey, eventPropKey)
    {
        CtorInit();
    }
    
    private void CtorInit()
    {
        this.WhenActivated((d) =>
        {
            initialized = false;

            this.WhenAnyValue(x => x.InternalValue).Subscribe(x =>
            {
                if (isRefreshing || valueUpdating || !initialized) { return; }

                valueUpdating = true;

                // NaN marks a cleared input: nothing is written to the parameter, but the refresh
                // below still runs.
                double scaledValue = double.NaN;

                if (x.HasValue)
                {
                    scaledValue = decimal.ToDouble(x.Value);
                }

                Generated.Parameter p = IsEvent ? Host.GetEventProperty(Key, PropertyKey!) : Host.GetParameter(Key);

                if (!double.IsNaN(scaledValue))
                {
                    // Convert associated parameter's value to transducer's value
                    scaledValue = ScaledUnitToPercent(scaledValue);

                    // The validated value may differ from the converted one; if validation fails,
                    // the parameter is left unchanged.
                    if (p.ValidateScaled(Host.CurrentData, scaledValue, out double newScaledValue))
                    {
                        p.ValueScaled = newScaledValue;
                    }
                }

                // Cleared before the refresh request because OnRefresh returns early while this
                // flag is set.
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
        var displayType = (DisplayTypeTransducerUpDown)p.DisplayType;

        Header = Host.GetResource(p.NameKey);
        var comment = Host.GetResource(p.CommentKey ?? string.Empty);
        Comment = !string.IsNullOrWhiteSpace(comment) ? comment : null;
        
        // Read from the product's current version rather than from Host.CurrentData.
        var transducerMap = Host.Product.Versions[Host.Product.CurrentVersion].ValueMap()[displayType.TransducerMap];
        
        string transducerKey = string.Empty;
        
        // A missing or failing AdjustWith parameter is swallowed here and handled by the fallback
        // below.
        try
        {
            transducerKey = Host.GetParameter(displayType.AdjustWith).GetScaledAsString();
        }
        catch
        {
            // ignored
        }
        
        // Fallback order: use AdjustWith itself if it is a key in the map, otherwise use the map's
        // first key.
        if (string.IsNullOrWhiteSpace(transducerKey))
        {
            if (transducerMap.ContainsKey(displayType.AdjustWith))
            {
                transducerKey = displayType.AdjustWith;
            }
            else
            {
                transducerKey = transducerMap.Keys.First();
            }
        }
        
        // Group layout by index: 0 is the 4 mA endpoint parameter (may be blank), 1 is the 20 mA
        // endpoint, 2 is the setup unit parameter and 3 is the display unit parameter. The scaled
        // values of the unit parameters are indices passed to GetUnit.
        var transducerGroup = (string[])transducerMap[transducerKey];

        if (!string.IsNullOrWhiteSpace(transducerGroup[0]))
        {
            _param4MaScaledValue = (double)Host.GetParameter(transducerGroup[0]).ValueScaled;
        }
        else
        {
            _param4MaScaledValue = 0;
        }

        _param20MaScaledValue = (double)Host.GetParameter(transducerGroup[1]).ValueScaled;
        _setupParamKey = transducerGroup[2];

        var setupUnitIndex = (double)Host.GetParameter(transducerGroup[2]).ValueScaled;
        _setupUnit = Host.GetUnit((int)setupUnitIndex);

        _displayParamKey = transducerGroup[3];

        var displayUnitIndex = (double)Host.GetParameter(transducerGroup[3]).ValueScaled;
        _displayUnit = Host.GetUnit((int)displayUnitIndex);
        
        _scaledMin = p.ToScaled(p.Min);
        _scaledMax = p.ToScaled(p.Max);
        _percentageRange = _scaledMax - _scaledMin;
        
        // Must come after the range and endpoints are set, because it calls PercentToScaledUnit.
        UpdateIncrementAndDecimalPlaces(p.Increment);
        
        decimal scaledMax = Convert.ToDecimal(PercentToScaledUnit(_scaledMax));
        decimal scaledMin = Convert.ToDecimal(PercentToScaledUnit(_scaledMin));
        
        // The bounds are swapped when the mapping is inverted. For example, with 4 mA = 10 and 20
        // mA = 0, the parameter maximum maps to 0 and the minimum maps to 10.
        if (scaledMax < scaledMin)
        {
            Minimum = scaledMax;
            Maximum = scaledMin;
        }
        else
        {
            Minimum = scaledMin;
            Maximum = scaledMax;
        }

        UnitString = Host.GetResource(_displayUnit.AbbreviationKey);
        
        IsEnabled = p is not null && !p.IsReadOnly && p.IsEnabled;

        double scaledValue = (double)p.ValueScaled;
        decimal scaledValue2 = Convert.ToDecimal(PercentToScaledUnit(scaledValue));
        
        SetViewValueSubject.OnNext(scaledValue2);
        
        isRefreshing = false;
    }

    /// <summary>
    /// Maps linearly from the parameter range onto the endpoint range, then converts from the setup
    /// unit to the display unit. With _scaledMin 0, range 1000, 4 mA 0 and 20 mA 10, an input of
    /// 500 gives 0 + 500/1000 × 10 = 5. It expects _percentageRange to be nonzero.
    /// </summary>
    private double PercentToScaledUnit(double inValue)
    {
        double scaledValue = _param4MaScaledValue + (inValue - _scaledMin) / _percentageRange * (_param20MaScaledValue - _param4MaScaledValue);
        Host.ConvertCustom(_setupUnit, _displayUnit, scaledValue, out double outValue);
        return outValue;
    }

    /// <summary>
    /// Inverse of PercentToScaledUnit: it converts back to the setup unit first. With the same
    /// numbers, 5 gives 1000 × (5 − 0) / (10 − 0) + 0 = 500. It expects the two endpoints to
    /// differ.
    /// </summary>
    private double ScaledUnitToPercent(double inValue)
    {
        Host.ConvertCustom(_displayUnit, _setupUnit, inValue, out double outValue);
        return (_percentageRange * (outValue - _param4MaScaledValue)) / (_param20MaScaledValue - _param4MaScaledValue) + _scaledMin;
    }

    /// <summary>
    /// Increment is the displayed distance between one and two parameter steps, taken as a positive
    /// value; in the example above, a step of 1 gives 0.01. Decimal places come from the ratio of
    /// the endpoint span to the parameter range: a span of 10 over a range of 1000 gives
    /// ceil(|log10 0.01|) = 2. A span larger than the range, or a span of zero, gives 0.
    /// </summary>
    private void UpdateIncrementAndDecimalPlaces(double paramIncrement)
    {
        decimal x = Convert.ToDecimal(PercentToScaledUnit(_scaledMin + paramIncrement));
        decimal y = Convert.ToDecimal(PercentToScaledUnit(_scaledMin + paramIncrement * 2.0));

        if (x < y)
        {
            Increment = y - x;
        }
        else
        {
            Increment = x - y;
        }

        int decimalPlaces = 0;
        
        Host.ConvertCustom(_setupUnit, _displayUnit, _param4MaScaledValue, out double unit1_param4MaScaledValue);
        Host.ConvertCustom(_setupUnit, _displayUnit, _param20MaScaledValue, out double unit1_param20MaScaledValue);

        double unit1Range = Math.Abs(unit1_param20MaScaledValue - unit1_param4MaScaledValue);
        
        if (unit1Range <= _percentageRange && unit1Range > 0)
        {
            decimalPlaces = (int)Math.Ceiling(Math.Abs(Math.Log10(unit1Range / _percentageRange)));
        }

        DecimalPlaces = decimalPlaces;
    }
}
