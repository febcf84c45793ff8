using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Generated;

public partial class EventProperty
{
    /// <summary>
    /// Cleans an ActionEdit value ({"section": [{action}, ...]}) against a version: drops the actions
    /// of an address-carrying type (one with AllowedAddressTypes) whose "id" names a parameter the version
    /// does not hold. Other values are returned unchanged.
    /// </summary>
    public string ValidateActionEdit(Product product, FirmwareVersion version, string value)
    {
        if (DisplayType?.Type != ViewType.ActionEdit || string.IsNullOrWhiteSpace(value)) return value;

        var data = product.Versions[version];
        var view = (DisplayTypeActionEdit)DisplayType;
        var root = JsonNode.Parse(value)!.AsObject();
        foreach (var (_, node) in root)
        {
            if (node is not JsonArray actions) continue;
            foreach (var action in actions.ToArray())
            {
                if (action is JsonObject obj && obj.TryGetPropertyValue(view.ActionTypeKey, out var type) && type is JsonValue t &&
                    t.TryGetValue<int>(out var typeId) && view.ActionTypes.TryGetValue(typeId, out var actionType) &&
                    actionType.Args?.AllowedAddressTypes != null &&
                    obj.TryGetPropertyValue("id", out var id) && id is JsonValue v &&
                    v.TryGetValue<int>(out var address) && data.Parameters.All(x => x.Id != address))
                    actions.Remove(action);
            }
        }

        return root.ToJsonString(new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, WriteIndented = false });
    }
}
