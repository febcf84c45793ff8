/*
 * Models a condition or action target, which is either a parameter or an event property, and
 * converts it to and from the text forms db(id) and ev(eventId,propertyId). Each subclass writes
 * its own form, and ParseJsonValue reads both forms back into raw ids.
 */
using System.Text.RegularExpressions;

namespace BeldaVan.Models;

public enum AddressDataType { Parameter, Event }

/// <summary>
/// A database address usable in a condition or action: "db(id)" for a parameter,
/// "ev(eventId,propertyId)" for an event property.
/// </summary>
public abstract class AddressData
{
    public AddressDataType Type { get; }

    /// <summary>Parameter id, or the property id of an event property.</summary>
    public int Address { get; }

    /// <summary>Resource text of the parameter (property).</summary>
    public string Title { get; }

    public string Name => Title;

    public string? Description { get; }

    /// <summary>
    /// Only the number, with no db or ev prefix, so a parameter and an event property with the same
    /// id give the same string.
    /// </summary>
    public string AddressString => Address.ToString();

    protected AddressData(AddressDataType type, int address, string title, string? description)
    {
        Type = type;
        Address = address;
        Title = title;
        Description = description;
    }

    public abstract string GetJsonValue();

    public static object[] ParseJsonValue(string value, out AddressDataType type)
    {
        // Whitespace is trimmed only around the whole string. "db(12)" yields [12] and "ev(3,7)"
        // yields [3, 7], while "db (12)" and "ev(3, 7)" fail.
        var m = Regex.Match(value.Trim(), @"^(db|ev)\((\d+)(?:,(\d+))?\)$");
        // The second number must appear exactly when the prefix is ev, so "db(1,2)" and "ev(3)"
        // are both rejected.
        if (!m.Success || (m.Groups[1].Value == "ev") != m.Groups[3].Success)
            throw new FormatException($"Not an address: {value}");

        if (m.Groups[1].Value == "db")
        {
            type = AddressDataType.Parameter;
            // int.Parse throws OverflowException for digit runs beyond int range, since the
            // pattern does not bound their length.
            return new object[] { int.Parse(m.Groups[2].Value) };
        }

        type = AddressDataType.Event;
        return new object[] { int.Parse(m.Groups[2].Value), int.Parse(m.Groups[3].Value) };
    }

    public override string ToString() => Title;
}

public class ParameterAddressData : AddressData
{
    /// <summary>The menu the parameter stands in.</summary>
    public string Group { get; }

    public ParameterAddressData(int address, string title, string? description, string group)
        : base(AddressDataType.Parameter, address, title, description)
    {
        Group = group;
    }

    public override string GetJsonValue() => $"db({Address})";
}

public class EventAddressData : AddressData
{
    /// <summary>Id of the event's parameter.</summary>
    public int EventAddress { get; }

    public string EventTitle { get; }

    public string Details => EventTitle;

    public string TypeString => "Event";

    public EventAddressData(int eventAddress, int address, string title, string? description, string eventTitle)
        : base(AddressDataType.Event, address, title, description)
    {
        EventAddress = eventAddress;
        EventTitle = eventTitle;
    }

    public override string GetJsonValue() => $"ev({EventAddress},{Address})";
}
