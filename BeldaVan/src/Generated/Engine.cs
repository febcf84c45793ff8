/*
 * JSON model of an engine: a required id and name key, plus optional parameter actions that the
 * serializer fills through the parameterless constructor.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace Generated;

public class Engine
{
    [JsonRequired]
    [DefaultValue(0)]
    public int Id { get; set; }

    [JsonRequired]
    public string NameKey { get; set; }

    public EngineParameterAction[]? Parameters { get; set; }

    [JsonConstructor]
    public Engine()
    {
        Id = 0;
        NameKey = null!;
        Parameters = null;
    }

    public Engine(int id, string nameKey, IEnumerable<EngineParameterAction>? parameters = null)
    {
        Id = id;
        NameKey = nameKey;
        // Copied to an array; null stays null.
        Parameters = parameters?.ToArray();
    }
}
