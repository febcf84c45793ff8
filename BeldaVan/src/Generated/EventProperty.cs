/*
 * Extends Parameter with conversion of one raw value to and from a JSON "key":value fragment, used
 * when building or reading an event's flat object. The parameter type and display type pick the
 * encoding: bare numbers, embedded JSON, or quoted text.
 */
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace Generated;

public partial class EventProperty : Parameter
{
    [JsonConstructor]
    public EventProperty()
    {
    }

    public string GetJsonValue()
    {
        var key = Key;
        var rawStr = GetRawAsString();
        switch (Type)
        {
            case ParameterType.Int:
            case ParameterType.Float:
                // Int and Float text goes out unquoted, so the raw string must already be a valid
                // JSON number.
                return "\"" + key + "\":" + rawStr;
            default:
            {
                if (DisplayType?.Type is ViewType.ActionEdit)
                {
                    // The raw string is parsed as JSON and written back compactly and unquoted;
                    // text that is not JSON throws here.
                    var rawNode = JsonNode.Parse(rawStr)!.Root;
                    var json = rawNode.ToJsonString(new JsonSerializerOptions
                    {
                        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
                        WriteIndented = false
                    });

                    return "\u0022" + key + "\u0022:" + json;
                }

                // Backslashes are doubled first, so the backslash added before each quote is not
                // doubled again; other characters are left as they are.
                var strvalue = rawStr.Replace(@"\", @"\\", StringComparison.InvariantCulture)
                    .Replace("\"", "\\\"", StringComparison.InvariantCulture);
                return $"\"{key}\":\"{strvalue}\"";
            }
        }
    }

    public void SetJsonValue(JsonNode node)
    {
        switch (node)
        {
            // Arrays and objects are accepted only for String parameters, and they are kept as
            // compact JSON text.
            case JsonArray array when Type is ParameterType.String:
            {
                var value = array.ToJsonString(new JsonSerializerOptions
                {
                    Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
                    WriteIndented = false
                });
                ValueRaw = value!;
                return;
            }
            case JsonObject obj when Type is ParameterType.String:
            {
                var value = obj.ToJsonString(new JsonSerializerOptions
                {
                    Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
                    WriteIndented = false
                });
                ValueRaw = value!;
                return;
            }
            case JsonValue value:
            {
                // A node produced by parsing wraps a JsonElement; any other wrapped value, and any
                // array or object for a non-String parameter, ends at the final throw.
                var valueAs = value.GetValue<dynamic>();

                if (valueAs is JsonElement jsonElement)
                {
                    switch (jsonElement.ValueKind)
                    {
                        case JsonValueKind.String when Type is ParameterType.String:
                            ValueRaw = jsonElement.GetString()!;
                            return;
                        case JsonValueKind.Number when Type is ParameterType.Int:
                            // GetUInt32 throws for negative or fractional numbers, so Int
                            // properties take only whole values from 0 to 4294967295.
                            ValueRaw = jsonElement.GetUInt32()!;
                            return;
                        case JsonValueKind.Number when Type is ParameterType.Float:
                            ValueRaw = jsonElement.GetDouble()!;
                            return;
                    }

                    // Reached for booleans and for any kind that does not match the parameter
                    // type, such as a string for an Int property.
                    throw new InvalidDataException("Unknown JSON value type for event property " + Key + ".");
                }

                break;
            }
        }

        throw new InvalidDataException("Failed to interpret json data for event property " + Key);
    }
}
