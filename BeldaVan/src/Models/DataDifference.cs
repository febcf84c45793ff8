/*
 * Describes what a firmware version change does to each parameter, with one subclass per
 * TransformState. Each subclass passes its own state to the base, so State always matches the
 * subclass. Each subclass holds only the values that state needs, as nullable strings.
 */
namespace BeldaVan.Models;

public enum TransformState { Unchanged, Added, Removed, Reset }

/// <summary>What a change of firmware version does to one parameter.</summary>
public abstract class DataDifference
{
    public TransformState State { get; }
    public string Key { get; }
    public string Name { get; }

    protected DataDifference(TransformState state, string key, string name)
    {
        State = state;
        Key = key;
        Name = name;
    }
}

/// <summary>
/// Unchanged, Added and Removed each hold one value; Reset below holds two.
/// </summary>
public class UnchangedDataDifference : DataDifference
{
    public string? Value { get; }

    public UnchangedDataDifference(string key, string name, string? value) : base(TransformState.Unchanged, key, name) => Value = value;
}

public class AddedDataDifference : DataDifference
{
    public string? NewValue { get; }

    public AddedDataDifference(string key, string name, string? newValue) : base(TransformState.Added, key, name) => NewValue = newValue;
}

public class RemovedDataDifference : DataDifference
{
    public string? OldValue { get; }

    public RemovedDataDifference(string key, string name, string? oldValue) : base(TransformState.Removed, key, name) => OldValue = oldValue;
}

/// <summary>
/// Reset is the only state carrying both a current and a new value.
/// </summary>
public class ResetDataDifference : DataDifference
{
    /// <summary>The value in the current version (the version change dialog's "Current Value").</summary>
    public string? CurrentValue { get; }
    public string? NewValue { get; }

    public ResetDataDifference(string key, string name, string? currentValue, string? newValue) : base(TransformState.Reset, key, name)
    {
        CurrentValue = currentValue;
        NewValue = newValue;
    }
}
