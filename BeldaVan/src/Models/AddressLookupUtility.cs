/*
 * Lists the parameters and event properties of one product version that a caller may pick as
 * addresses. Each is titled in the given language, and each parameter is tagged with the menu it
 * sits in.
 */
using Generated;

namespace BeldaVan.Models;

public static class AddressLookupUtility
{
    /// <summary>
    /// Parameters and event properties of the version whose type is one of <paramref name="allowedTypes"/>.
    /// </summary>
    public static AddressData[] GetAllowedData(Product product, FirmwareVersion version, Language language, ParameterType[]? allowedTypes)
    {
        var data = product.Versions[version];
        var groups = new Dictionary<string, string>();
        // Maps each parameter key to the translated name of its nearest named menu. Top-level
        // parameters get an empty group, and TryAdd keeps the first menu if a key appears twice.
        void Walk(IEnumerable<MenuParameter>? menus, string group)
        {
            foreach (var m in menus ?? Array.Empty<MenuParameter>())
            {
                if (m.Type == "parameter" && m.Name != null) groups.TryAdd(m.Name, group);
                else Walk(m.Menu, m.Name == null ? group : product.GetResource(language, m.Name));
            }
        }
        Walk(data.Menus(), string.Empty);

        // A null list allows every type, but when a list is given, a parameter or property with a
        // null Type is excluded.
        bool Allowed(Parameter p) => allowedTypes == null || (p.Type != null && allowedTypes.Contains(p.Type.Value));
        string? Text(string? key) => string.IsNullOrEmpty(key) ? null : product.GetResource(language, key);

        var result = new List<AddressData>();
        foreach (var p in data.Parameters)
        {
            // Event parameters are never listed themselves; only their allowed properties are. An
            // event parameter with no event of the same key adds nothing.
            if (p.Type == ParameterType.Event)
            {
                var e = data.Events.FirstOrDefault(x => x.Key == p.Key);
                foreach (var prop in e?.Properties?.Where(Allowed) ?? Enumerable.Empty<EventProperty>())
                    result.Add(new EventAddressData(p.Id, prop.Id, Text(prop.NameKey) ?? prop.Key, Text(prop.CommentKey), Text(p.NameKey) ?? p.Key));
            }
            else if (Allowed(p))
            {
                result.Add(new ParameterAddressData(p.Id, Text(p.NameKey) ?? p.Key, Text(p.CommentKey), groups.GetValueOrDefault(p.Key, string.Empty)));
            }
        }

        return result.ToArray();
    }
}
