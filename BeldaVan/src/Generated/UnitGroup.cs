/*
 * JSON model of a unit group: a required numeric id and key, with a parameterless constructor for
 * deserialization.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace Generated;

public class UnitGroup
{
    [JsonRequired]
    [DefaultValue(0)]
    public int Id { get; set; }
    [JsonRequired]
    public string Key { get; set; }

    [JsonConstructor]
    public UnitGroup()
    {
        Id = 0;
        Key = string.Empty;
    }

    public UnitGroup(int id, string key)
    {
        Id = id;
        Key = key;
    }
}
