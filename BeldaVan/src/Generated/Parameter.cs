/*
 * Holds one value with its metadata and converts between raw values and scaled ones as raw × Scale
 * + Offset. The ValueRaw setter keeps the replaced value, and MarkOriginal records the loaded one,
 * so TryGetLastValue and TryGetOriginalValue can return them scaled. The validation methods turn
 * their input into a raw uint, double or string and pass it to DisplayType.Validate, or to a plain
 * Entry view when DisplayType is null. The view's result comes back through the out parameter.
 */
using System.Globalization;

namespace Generated;

public class Parameter
{
    /// <summary>
    /// Fallback view with range type None, used by Validate when DisplayType is null.
    /// </summary>
    private static readonly ViewBase PlainView = new(ViewType.Entry, ValueRangeType.None);

    private object? _valueRaw;
    private object? _lastValueRaw;
    private object? _originalValueRaw;
    private bool _hasLast, _hasOriginal;

    public int Id { get; set; }
    public string Key { get; set; } = string.Empty;
    public string NameKey { get; set; } = string.Empty;
    public string? CommentKey { get; set; }
    public string? UnitKey { get; set; }
    public string? DisplayUnitKey { get; set; }
    public ParameterType? Type { get; set; }
    public ViewBase? DisplayType { get; set; }

    /// <summary>Raw limits and default.</summary>
    public double Min { get; set; }
    public double Max { get; set; } = double.MaxValue;
    public object? Default { get; set; }

    /// <summary>Scaled step.</summary>
    public double Increment { get; set; } = 1;
    public double Scale { get; set; } = 1;
    public double Offset { get; set; }
    public int Resolution { get; set; }
    public bool IsCbor { get; set; }
    public bool IsRuntime { get; set; }
    public bool IsReadOnly { get; set; }
    public int MaxSize { get; set; }
    public bool IsEnabled { get; set; } = true;
    public IValidator[]? Validators { get; set; }

    /// <summary>The version data this parameter belongs to.</summary>
    public VersionData? Owner { get; internal set; }

    public dynamic ValueRaw
    {
        // An unset value reads as Default; without a Default, numeric kinds read 0u and other
        // kinds an empty string.
        get => _valueRaw ?? Default ?? (IsNumeric ? 0u : string.Empty);
        set
        {
            // The first assignment records no last value because _valueRaw is still null; later
            // ones keep the replaced value for TryGetLastValue.
            if (_valueRaw != null) { _lastValueRaw = _valueRaw; _hasLast = true; }
            _valueRaw = value;
        }
    }

    public dynamic ValueScaled
    {
        get => ToScaled(ValueRaw);
        set => ValueRaw = ToRaw(value);
    }

    /// <summary>
    /// Bool counts as numeric, so it is scaled and converted to uint like Int.
    /// </summary>
    private bool IsNumeric => Type is ParameterType.Int or ParameterType.Float or ParameterType.Bool;

    public dynamic ToScaled(object? raw)
    {
        // String, event and other kinds pass through as invariant text, without scaling.
        if (!IsNumeric) return Convert.ToString(raw, CultureInfo.InvariantCulture) ?? string.Empty;
        var scaled = Convert.ToDouble(raw, CultureInfo.InvariantCulture) * Scale + Offset;
        // Example: raw 10000 with Scale 0.01 gives 100. PrecisionRounder is skipped when Increment
        // is not positive or the magnitude reaches decimal.MaxValue.
        return Increment > 0 && Math.Abs(scaled) < (double)decimal.MaxValue ? PrecisionRounder.Round(scaled, Resolution, Increment) : scaled;
    }

    public dynamic ToRaw(object? scaled)
    {
        if (!IsNumeric) return Convert.ToString(scaled, CultureInfo.InvariantCulture) ?? string.Empty;
        // Inverse of ToScaled: with Offset -40, scaled 25 gives raw 65.
        var raw = (Convert.ToDouble(scaled, CultureInfo.InvariantCulture) - Offset) / Scale;
        if (Type is ParameterType.Float) return raw;
        // Non-Float results round half away from zero and are clamped at 0 before the cast, so a
        // negative scaled input becomes raw 0.
        return (uint)Math.Max(0, Math.Round(raw, MidpointRounding.AwayFromZero));
    }

    public string GetRawAsString() => Convert.ToString(ValueRaw, CultureInfo.InvariantCulture) ?? string.Empty;

    public string GetScaledAsString() => Convert.ToString((object)ValueScaled, CultureInfo.InvariantCulture) ?? string.Empty;

    public void SetDefault()
    {
        // Unlike the ValueRaw getter, a Float parameter without Default gets 0d here. The
        // assignment goes through the setter, so the previous value becomes the last value.
        ValueRaw = Default ?? (IsNumeric ? (Type is ParameterType.Float ? 0d : 0u) : string.Empty);
    }

    /// <summary>Marks the present value as the one loaded (see TryGetOriginalValue).</summary>
    internal void MarkOriginal()
    {
        _originalValueRaw = ValueRaw;
        _hasOriginal = true;
    }

    /// <summary>The scaled value the configuration was loaded with.</summary>
    public bool TryGetOriginalValue(out object? value)
    {
        // The stored raw value is converted with the present Scale and Offset when it is read, so
        // a later patch of these changes the result.
        value = _hasOriginal ? ToScaled(_originalValueRaw) : null;
        return _hasOriginal;
    }

    /// <summary>The scaled value before the last change.</summary>
    public bool TryGetLastValue(out object? value)
    {
        value = _hasLast ? ToScaled(_lastValueRaw) : null;
        return _hasLast;
    }

    private bool Validate<TRaw, TScaled>(VersionData data, TRaw value, out TScaled? result)
        => (DisplayType ?? PlainView).Validate(data, this, value, out result);

    public bool ValidateRaw(VersionData data, uint value, out double result) => Validate(data, value, out result);

    /// <summary>
    /// Non-Float parameters round the double with Math.Round's default to-even mode and clamp it at
    /// 0, so it reaches the view as a uint.
    /// </summary>
    public bool ValidateRaw(VersionData data, double value, out double result) =>
        Type is ParameterType.Float ? Validate(data, value, out result) : Validate(data, (uint)Math.Max(0, Math.Round(value)), out result);

    public bool ValidateRaw(VersionData data, string value, out string result) => Validate(data, value, out result!);

    public bool ValidateRawDynamic(VersionData data, object? value, out object? result)
    {
        result = null;
        switch (value)
        {
            case string s when ValidateRaw(data, s, out var rs): result = rs; return true;
            case uint u when ValidateRaw(data, u, out var ru): result = ru; return true;
            // Other numeric types are widened to double and take the Float or rounding path above;
            // null and any other type fail.
            case double or float or int or long or ulong when ValidateRaw(data, Convert.ToDouble(value), out var rd): result = rd; return true;
            default: return false;
        }
    }

    public bool ValidateScaled(VersionData data, double value, out double result)
    {
        // For numeric kinds ToRaw yields a uint for Int and Bool and a double for Float, so the
        // scaled input reaches the matching raw overload.
        object raw = ToRaw(value);
        if (raw is uint u) return ValidateRaw(data, u, out result);
        return ValidateRaw(data, (double)raw, out result);
    }

    /// <summary>
    /// Strings are not scaled, so scaled and raw text are the same.
    /// </summary>
    public bool ValidateScaled(VersionData data, string value, out string result) => ValidateRaw(data, value, out result);

    public bool ValidateScaledDynamic(VersionData data, object? value, out object? result)
    {
        result = null;
        if (value is string s)
        {
            if (!ValidateScaled(data, s, out var rs)) return false;
            result = rs;
            return true;
        }

        // Non-string input is converted to double with invariant culture; null fails.
        if (value == null || !ValidateScaled(data, Convert.ToDouble(value, CultureInfo.InvariantCulture), out var rd)) return false;
        result = rd;
        return true;
    }
}
