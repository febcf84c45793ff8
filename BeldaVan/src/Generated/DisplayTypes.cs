namespace Generated;

public class DisplayTypeToggle : ViewBase
{
    /// <summary>
    /// Contains a key value to the two items (off, on) of the toggle.
    /// </summary>
    public string ValueMap { get; set; } = string.Empty;

    public DisplayTypeToggle() : base(ViewType.Toggle, ValueRangeType.ValueMap) { }

    internal override bool Validate<TRaw, TScaled>(VersionData? data, Parameter? param, TRaw value, out TScaled? result) where TScaled : default
    {
        if (value is not uint rawVal || !data!.ValueMap().TryGetValue(ValueMap, out var vm) || vm.All(x => Convert.ToUInt32(x.Value) != rawVal))
        {
            DataLogger.Log(param!, DataLogType.Message, $"[{nameof(DisplayTypeToggle)}] Value {value} is not in the value map {ValueMap} for parameter {param!.Key}.");
            result = default;
            return false;
        }

        return base.Validate<TRaw, TScaled>(data, param, value, out result);
    }
}

public class DisplayTypeUnitDropdown : ViewBase
{
    /// <summary>
    /// Key of the unit group whose units are offered.
    /// </summary>
    public string UnitGroup { get; set; } = string.Empty;

    public DisplayTypeUnitDropdown() : base(ViewType.UnitDropdown, ValueRangeType.Reference) { }

    internal override bool Validate<TRaw, TScaled>(VersionData? data, Parameter? param, TRaw value, out TScaled? result) where TScaled : default
    {
        if (value is not uint rawVal || data!.Units().All(x => x.Id != rawVal || x.Groups?.Contains(UnitGroup) != true))
        {
            DataLogger.Log(param!, DataLogType.Message, $"[{nameof(DisplayTypeUnitDropdown)}] Value {value} is not a unit of group {UnitGroup} for parameter {param!.Key}.");
            result = default;
            return false;
        }

        return base.Validate<TRaw, TScaled>(data, param, value, out result);
    }
}

public class DisplayTypeTransducerUpDown : ViewBase
{
    /// <summary>
    /// Value map of transducers: key -> [4 mA parameter, 20 mA parameter, setup unit parameter, display unit parameter].
    /// </summary>
    public string TransducerMap { get; set; } = string.Empty;

    /// <summary>
    /// Parameter whose scaled value names the transducer of the map.
    /// </summary>
    public string AdjustWith { get; set; } = string.Empty;

    public DisplayTypeTransducerUpDown() : base(ViewType.TransducerUpDown, ValueRangeType.MinMax) { }
}

public class DisplayTypeNumericUpDownCheckbox : ViewBase
{
    /// <summary>
    /// Resource key of the checkbox.
    /// </summary>
    public string NameKey { get; set; } = string.Empty;

    /// <summary>
    /// Raw value that the checked checkbox stands for.
    /// </summary>
    public double Value { get; set; }

    public bool DisableInputWhenChecked { get; set; }

    public DisplayTypeNumericUpDownCheckbox() : base(ViewType.NumericUpDownCheckbox, ValueRangeType.MinMax) { }
}
