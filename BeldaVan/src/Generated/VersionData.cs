/*
 * Holds one firmware version's platform, product id, version, parameters and events, and on
 * construction sets Owner on each parameter and event property to this object.
 */
namespace Generated;

public class VersionData
{
    public Platform Platform { get; }
    public ProductId ProductId { get; }
    public FirmwareVersion Version { get; }
    public List<Parameter> Parameters { get; }
    public List<Event> Events { get; }

    public VersionData(Platform platform, ProductId productId, FirmwareVersion version, IEnumerable<Parameter> parameters, IEnumerable<Event>? events = null)
    {
        Platform = platform;
        ProductId = productId;
        Version = version;
        Parameters = parameters.ToList();
        Events = events?.ToList() ?? new List<Event>();
        // An event with null Properties adds nothing to this loop.
        foreach (var p in Parameters.Concat(Events.SelectMany(e => e.Properties ?? Array.Empty<EventProperty>())))
            p.Owner = this;
    }
}
