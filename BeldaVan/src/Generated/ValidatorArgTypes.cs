/*
 * Defines validators that check and adjust parameters of a VersionData. Each Invoke finds the
 * invoking parameter by key in versionData.Parameters, reads or changes it and related parameters,
 * and returns true only when something changed. The base class stores typed arguments, a
 * JsonElement copy of them, and the names of parameters to notify; each validator has an argument
 * class that names the keys it reads.
 */
using System.ComponentModel;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Generated;

public abstract class Validator<T> : IValidator
{
    protected Validator(ValidatorType type, [DefaultValue(null)] T? args, params string[]? paramNames)
    {
        Type = type;
        Args = args;
        // Args are serialized once here with default options, so later changes to Args do not
        // update JsonArgs.
        JsonArgs = args == null ? null : JsonSerializer.SerializeToElement(args);
        // When no names are passed, params supplies an empty array, so Notify is empty rather than
        // null.
        Notify = paramNames;
    }

    public ValidatorType Type { get; protected set; }

    public object? JsonArgs { get; protected set; }

    [DefaultValue(null)] public T? Args { get; protected set; }

    public string[]? Notify { get; protected set; }

    /// <summary>
    /// True only for the notify-only type with at least one name; for example, new
    /// NotifyOnlyValidator() yields false.
    /// </summary>
    public bool NotifyOnly => Notify is { Length: > 0 } && Type == ValidatorType.NotifyOnlyValidator;

    public virtual bool Invoke(VersionData versionData, string invokerId)
    {
        return false;
    }
}

public class NotifyOnlyValidator : Validator<object?>
{
    /// <summary>
    /// default for object? is null, so Args and JsonArgs stay null.
    /// </summary>
    public NotifyOnlyValidator(params string[]? paramNames) : base(ValidatorType.NotifyOnlyValidator, default,
        paramNames)
    {
    }

    public override bool Invoke(VersionData versionData, string invokerId)
    {
        throw new InvalidOperationException("NotifyOnlyValidator should not be invoked, it should only be used to notify.");
    }
}

/// <summary>
/// Keys read by ThrottleRangeValidator: Greater names the parameter that supplies the upper bound,
/// Lesser the one that supplies the lower bound, and Tsc1 the parameter that drives enabling.
/// </summary>
public class ThrottleRangeValidatorArgs
{
    [DefaultValue(null)] public string? Lesser { get; set; }

    [DefaultValue(null)] public string? Greater { get; set; }

    [DefaultValue("")] public string Tsc1 { get; set; }
}

public class ThrottleRangeValidator : Validator<ThrottleRangeValidatorArgs>
{
    public ThrottleRangeValidator(ThrottleRangeValidatorArgs args, params string[]? paramNames) : base(
        ValidatorType.ThrottleRangeValidator, args, paramNames)
    {
    }

    /// <summary>
    /// Runs two steps on the invoker: it toggles IsEnabled from the Tsc1 parameter, then clamps the
    /// raw value into a range. Each lookup by key throws if no parameter has that key.
    /// </summary>
    public override bool Invoke(VersionData versionData, string invokerId)
    {
        var changed = false;
        if (Args == null)
            throw new InvalidOperationException("ThrottleRangeValidatorArgs should not be null.");

        var invokerParam = versionData.Parameters.First(x => x.Key == invokerId);
        // Unboxing cast: ValueRaw must hold exactly a uint, or this throws InvalidCastException.
        var invokerValue = (uint)invokerParam.ValueRaw;

        if (!string.IsNullOrWhiteSpace(Args.Tsc1))
        {
            var tsc1Param = versionData.Parameters.First(x => x.Key == Args.Tsc1);
            var tsc1Value = (uint)tsc1Param.ValueRaw;
            // The comparison value comes from the Tsc1 parameter's display settings, so its
            // display type must be DisplayTypeNumericUpDownCheckbox.
            var value = Convert.ToUInt32(((DisplayTypeNumericUpDownCheckbox)tsc1Param.DisplayType).Value);

            // The invoker ends up enabled when the Tsc1 value differs from that setting and
            // disabled when it matches; IsEnabled is written only when it flips, so changed
            // reflects a real change.
            if (tsc1Value != value && !invokerParam.IsEnabled)
            {
                invokerParam.IsEnabled = true;
                changed = true;
            }
            else if (tsc1Value == value && invokerParam.IsEnabled)
            {
                invokerParam.IsEnabled = false;
                changed = true;
            }
        }

        if (Args.Greater != null || Args.Lesser != null)
        {
            // The bounds default to the invoker's own Min and Max, and each is replaced by the
            // named parameter's value when that key is set.
            var max = Convert.ToUInt32(invokerParam.Max);
            var min = Convert.ToUInt32(invokerParam.Min);
            if (Args.Greater != null)
                max = (uint)versionData.Parameters.First(x => x.Key == Args.Greater).ValueRaw;
            if (Args.Lesser != null)
                min = (uint)versionData.Parameters.First(x => x.Key == Args.Lesser).ValueRaw;

            if (invokerValue > max || invokerValue < min)
            {
                // Clamps to the bound that was crossed: with min 10 and max 50, a value of 60
                // becomes 50 and a value of 5 becomes 10.
                invokerValue = invokerValue > max ? max : min;
                changed = true;
            }
        }

        if (changed)
            invokerParam.ValueRaw = invokerValue;
        return changed;
    }
}

public class WhenEqualValidatorArgs
{
    public WhenEqualValidatorArgs()
    {
    }

    /// <summary>
    ///     When the value of the parameter that compareId refer equals CompareRawValue,
    ///     change parameter's IsEnabled value to Enable's value, otherwise to the opposite of it.
    /// </summary>
    [JsonRequired]
    public bool Enable { get; set; }

    /// <summary>
    ///     Get the value of parameter refer by compareId and comapre with CompareRawValue.
    /// </summary>
    [JsonRequired]
    public string CompareId { get; set; }

    /// <summary>
    ///     Raw value of compare target. Can accept bool, uint, double and string type,
    ///     other type might cause exception.
    /// </summary>
    [JsonRequired]
    public object CompareRawValue { get; set; }
}

public class WhenEqualValidator : Validator<WhenEqualValidatorArgs>
{
    public WhenEqualValidator(WhenEqualValidatorArgs args, params string[]? paramNames) : base(
        ValidatorType.WhenEqualValidator, args, paramNames)
    {
    }

    /// <summary>
    /// Compares the CompareId parameter's raw value with CompareRawValue according to that
    /// parameter's type, then sets the invoker's IsEnabled.
    /// </summary>
    public override bool Invoke(VersionData versionData, string invokerId)
    {
        var changed = false;
        if (Args == null)
            throw new InvalidOperationException("WhenEqualValidatorArgs should not be null.");
        var invokerParam = versionData.Parameters.First(x => x.Key == invokerId);
        var compareParam = versionData.Parameters.First(x => x.Key == Args.CompareId);
        var compareParamValue = compareParam.ValueRaw;
        var compareArgsValue = Args.CompareRawValue;

        var isEqual = false;
        switch (compareParam.Type)
        {
            case ParameterType.Int:
                // ChangeType needs an IConvertible value: 3 and "3" both give 3u, while a negative
                // or too large number throws OverflowException.
                var compareArgsValueUint = (uint)Convert.ChangeType(compareArgsValue, typeof(uint))!;
                isEqual = (uint)compareParamValue == compareArgsValueUint;
                break;
            case ParameterType.Float:
                var compareArgsValueDouble = (double)Convert.ChangeType(compareArgsValue, typeof(double))!;
                var compareParamValueDouble = (double)compareParamValue;
                // Exact equality: 0.1+0.2 does not equal 0.3, while double.Equals treats NaN as
                // equal to NaN.
                isEqual = compareParamValueDouble.Equals(compareArgsValueDouble);
                break;
            default:
            {
                // Other types compare as strings, and a null CompareRawValue matches an empty raw
                // string.
                var compareArgsValueString =
                    compareArgsValue != null ? (string)Convert.ChangeType(compareArgsValue, typeof(string))! : string.Empty;
                isEqual = compareParam.GetRawAsString() == compareArgsValueString;
                break;
            }
        }

        // Net effect: IsEnabled becomes Enable when the values are equal and its opposite
        // otherwise; for example, Enable false with a match disables the invoker. changed is set
        // only on a flip.
        if (isEqual)
        {
            if (Args.Enable)
            {
                if (!invokerParam.IsEnabled)
                {
                    invokerParam.IsEnabled = true;
                    changed = true;
                }
            }
            else
            {
                if (invokerParam.IsEnabled)
                {
                    invokerParam.IsEnabled = false;
                    changed = true;
                }
            }
        }
        else
        {
            if (Args.Enable)
            {
                if (invokerParam.IsEnabled)
                {
                    invokerParam.IsEnabled = false;
                    changed = true;
                }
            }
            else
            {
                if (!invokerParam.IsEnabled)
                {
                    invokerParam.IsEnabled = true;
                    changed = true;
                }
            }
        }

        return changed;
    }
}

/// <summary>
/// Arguments for PinValidator; Invoke throws if CompareTo is null or empty.
/// </summary>
public class PinValidatorArgs
{
    /// <summary>
    ///     Specifies the parameters to pair with.
    /// </summary>
    [DefaultValue(null)]
    [JsonRequired]
    public string[] CompareTo { get; set; }
}

public class PinValidator : Validator<PinValidatorArgs>
{
    public PinValidator(PinValidatorArgs args, params string[]? paramNames) : base(ValidatorType.PinValidator, args,
        paramNames)
    {
    }

    /// <summary>
    /// On the first CompareTo parameter whose scaled value exactly equals the invoker's, moves the
    /// invoker one Increment away or falls back to its default; later entries are not checked in
    /// that call.
    /// </summary>
    public override bool Invoke(VersionData versionData, string invokerId)
    {
        var changed = false;
        if (Args == null)
            throw new InvalidOperationException("PinValidatorArgs should not be null.");
        var invokerParam = versionData.Parameters.First(x => x.Key == invokerId);
        double invokerValue = invokerParam.ValueScaled;

        if (Args.CompareTo == null || Args.CompareTo.Length == 0)
            throw new InvalidOperationException("CompareTo should not be null or empty.");

        foreach (var compareTo in Args.CompareTo)
        {
            var compareParam = versionData.Parameters.First(x => x.Key == compareTo);
            double compareValue = compareParam.ValueScaled;
            if (compareValue != invokerValue) continue;
            // The defaults, converted to uint, pick the direction. If the compared default is
            // larger, minus Increment is tried first, otherwise plus. For example, invoker default
            // 2, compared default 5, value 10 and Increment 1 try 9, then 11.
            var invokerIsGreater = Convert.ToUInt32(compareParam.Default) > Convert.ToUInt32(invokerParam.Default);
            var closest1 = invokerIsGreater 
                ? invokerValue - invokerParam.Increment
                : invokerValue + invokerParam.Increment;
            var closest2 = invokerIsGreater 
                ? invokerValue + invokerParam.Increment
                : invokerValue - invokerParam.Increment;
            // ValidateScaled judges each candidate, and the value it outputs is what gets stored;
            // if neither candidate passes, the invoker falls back to SetDefault.
            if (invokerParam.ValidateScaled(versionData, closest1, out var newValue))
            {
                invokerParam.ValueScaled = newValue;
            }
            else if (invokerParam.ValidateScaled(versionData, closest2, out var newValue2))
            {
                invokerParam.ValueScaled = newValue2;
            }
            else
            {
                invokerParam.SetDefault();
            }

            changed = true;
            break;
        }

        return changed;
    }
}

public class TransducerUnitValidatorArgs
{
    [JsonRequired]
    public string CompareKey { get; set; }
}

/// <summary>
/// Gives the compared parameter the invoker's unit id when the two units differ and no
/// UnitConversion links their keys in either direction.
/// </summary>
public class TransducerUnitValidator : Validator<TransducerUnitValidatorArgs>
{
    public TransducerUnitValidator(TransducerUnitValidatorArgs args, params string[]? paramNames) : base(
        ValidatorType.TransducerUnitValidator, args, paramNames)
    {
    }

    public override bool Invoke(VersionData versionData, string invokerId)
    {
        if (Args == null)
            throw new InvalidOperationException("TransducerUnitValidatorArgs should not be null.");

        if (string.IsNullOrWhiteSpace(Args.CompareKey))
            throw new InvalidOperationException("CompareKey should not be null or empty.");

        var invokerParam = versionData.Parameters.First(x => x.Key == invokerId);
        // Both raw values are unit ids looked up in versionData.Units(); First throws if an id has
        // no unit.
        var paramValue = (uint)invokerParam.ValueRaw;
        var compareParam = versionData.Parameters.First(x => x.Key == Args.CompareKey);
        var compareValue = (uint)compareParam.ValueRaw;

        var units = versionData.Units();
        var unitConverts = versionData.UnitConversions();

        var paramUnit = units.First(x => x.Id == paramValue);
        var compareUnit = units.First(x => x.Id == compareValue);

        if (paramUnit.Id == compareUnit.Id)
            return false;

        // Either direction counts, matching the two directions UnitConversion.Convert supports.
        if (unitConverts.Any(item =>
                (item.From == paramUnit.Key && item.To == compareUnit.Key) ||
                (item.To == paramUnit.Key && item.From == compareUnit.Key)))
            return false;

        compareParam.ValueRaw = paramValue;
        return true;
    }
}

public class TransducerMaValidatorArgs
{
    [JsonRequired]
    public bool Is20Ma { get; set; }
    [JsonRequired]
    public string SetupKey { get; set; }
}
