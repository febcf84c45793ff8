/*
 * Holds an event's properties and moves their values to and from one flat JSON object, with each
 * property writing or reading its own key.
 */
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json.Nodes;

namespace Generated;

public class Event
{
    public string Key { get; set; }
    public string[]? HiddenViews { get; set; }
    public EventProperty[]? Properties { get; set; }
    public EventType EventType { get; set; }

    public Event()
    {
        Key = string.Empty;
        HiddenViews = null;
        Properties = null;
        EventType = EventType.Complex;
    }

    public void SetJsonValue(string value)
    {
        // The root must be a JSON object; keys with no matching property or with a null value are
        // skipped, and the first property with that key receives the value.
        foreach (var (key, node) in JsonNode.Parse(value)!.AsObject())
            if (!Properties!.All(p => p.Key != key) && node != null)
                Properties!.First(p => p.Key == key).SetJsonValue(node);
    }

    public string GetJsonValue()
    {
        var sb = new StringBuilder("{");
        var hasWrittenProp = false;
        foreach (var p in Properties!)
        {
            if (hasWrittenProp) sb.Append(',');
            sb.Append(p.GetJsonValue());
            hasWrittenProp = true;
        }

        sb.Append('}');

        return sb.ToString();
    }
}
