/*
 * JSON model of one action on a named target parameter: a value tagged raw or scaled, and an
 * optional dictionary of property patches for that parameter.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace Generated;

public class EngineParameterAction
{
    [JsonRequired]
    public string Target { get; set; }

    [DefaultValue("raw")]
    public string Type { get; set; }

    public object? Value { get; set; }

    public Dictionary<string, object>? Patch { get; set; }

    [JsonConstructor]
    public EngineParameterAction()
    {
        Target = null!;
        Type = "raw";
        Value = null;
        Patch = null;
    }

    public EngineParameterAction(string targetParameter, bool isValueScaled, object? value,
        Dictionary<string, object>? patchTargetParamProps = null)
    {
        Target = targetParameter;
        // The flag only picks the tag; Value is stored unchanged either way.
        Type = isValueScaled ? "scaled" : "raw";
        Value = value;
        Patch = patchTargetParamProps;
    }
}
