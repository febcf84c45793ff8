/*
 * JSON model of a unit with a numeric id, a key, optional group keys, a name key and an
 * abbreviation key.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace Generated;

public class Unit
{
    [JsonRequired]
    [DefaultValue(0)]
    public int Id { get; set; }
    [JsonRequired]
    public string Key { get; set; }

    public string[]? Groups { get; set; }

    /// <summary>
    /// JsonRequired only demands that the property be present, so an explicit null still
    /// deserializes.
    /// </summary>
    [JsonRequired]
    public string? NameKey { get; set; }

    public string? AbbreviationKey { get; set; }

    [JsonConstructor]
    public Unit()
    {
        Id = 0;
        Key = string.Empty;
        Groups = null;
        NameKey = null;
        AbbreviationKey = null;
    }

    public Unit(int id, string key, string[]? groups, string nameKey, string abbreviationKey)
    {
        Id = id;
        Key = key;
        Groups = groups;
        NameKey = nameKey;
        AbbreviationKey = abbreviationKey;
    }
}
