/*
 * Checks and converts a value for a parameter's view: text is clipped and passed through, while
 * numbers are range-checked, scaled and rounded.
 */
namespace Generated;

public class ViewBase
{
    public ViewType Type { get; }

    public ValueRangeType RangeType { get; }

    /// <summary>Strings longer than the parameter's MaxSize (in UTF-8 bytes) are cut.</summary>
    public bool ClipToMaxLength { get; set; } = true;

    public ViewBase(ViewType type, ValueRangeType rangeType)
    {
        Type = type;
        RangeType = rangeType;
    }

    /// <summary>
    /// Formula: value * scale + offset.
    /// </summary>
    internal virtual bool Validate<TRaw, TScaled>(VersionData? data, Parameter? param, TRaw value, out TScaled? result)
    {
        if (value is string str)
        {
            // A MaxSize of zero or less turns clipping off; param is only dereferenced here when
            // clipping is on.
            if (ClipToMaxLength && param!.MaxSize > 0)
                str = Utf8Trimmer.Trim(str, param.MaxSize);
            result = (TScaled?)(object)str;
            return true;
        }

        var rawVal = Convert.ToDouble(value);

        // Min and Max apply to the raw value before scaling; for example, with scale 0.1 and
        // offset 0, a raw 250 passes a 0–300 range and gives 25 before rounding.
        if (RangeType == ValueRangeType.MinMax &&
            (rawVal < param!.Min || rawVal > param.Max))
        {
            DataLogger.Log(param, DataLogType.Message, $"[{Type}] Value {rawVal} is out of range for parameter {param.Key}.");
            result = default;
            return false;
        }

        var res = PrecisionRounder.Round((rawVal * param!.Scale) + param.Offset, param.Resolution, param.Increment);

        result = (TScaled?)Convert.ChangeType(res, typeof(TScaled));

        return true;
    }
}
