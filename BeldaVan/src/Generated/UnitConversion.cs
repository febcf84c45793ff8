/*
 * Linear conversion between two unit keys that can be used in both directions.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace Generated;

public class UnitConversion
{
    [JsonRequired]
    public string From { get; set; }

    [JsonRequired]
    public string To { get; set; }

    [DefaultValue(1d)]
    public double Scale { get; set; }

    [DefaultValue(0d)]
    public double Offset { get; set; }

    [JsonConstructor]
    public UnitConversion()
    {
        From = string.Empty;
        To = string.Empty;
        Scale = 1;
        Offset = 0;
    }

    public UnitConversion(string from, string to, double scale, double offset)
    {
        From = from;
        To = to;
        Scale = scale;
        Offset = offset;
    }

    public double Convert(string from, double value)
    {
        // Forward: value*Scale+Offset. For example, Scale 1.8 and Offset 32 turn 100 into 212, and
        // the reverse branch turns 212 back into 100.
        if (from.Equals(From, StringComparison.InvariantCulture)) return value * Scale + Offset;
        // If From equals To, the forward branch always wins; a Scale of 0 gives infinity or NaN
        // here instead of an exception.
        if (from.Equals(To, StringComparison.InvariantCulture)) return value * (1 / Scale) - (Offset / Scale);
        throw new NotSupportedException();
    }
}
