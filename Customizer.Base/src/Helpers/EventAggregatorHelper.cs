namespace Customizer.Helpers;

/// <summary>
/// Names of the messages sent on ReactiveUI's message bus.
/// </summary>
public static class EventAggregatorHelper
{
    /// <summary>
    /// Device connection events (customizerDriversLib.Entry.DeviceEvent) for the pages that list devices.
    /// </summary>
    public const string UiUpdatedEventName = "UiUpdated";
}
