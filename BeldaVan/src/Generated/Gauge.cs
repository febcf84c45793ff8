/*
 * JSON model of a gauge: a required type string and an optional icon key.
 */
using System.Text.Json.Serialization;

namespace Generated;

public class Gauge
{
    [JsonRequired]
    public string Type { get; set; }
    public string? IconKey { get; set; }

    [JsonConstructor]
    public Gauge()
    {
        Type = null!;
        IconKey = null;
    }
}
