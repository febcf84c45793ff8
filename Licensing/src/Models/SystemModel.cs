using System.Text.Json.Serialization;

namespace Licensing.Models;

/// <summary>
/// The licence read from the server in this run, and what this machine keeps between runs: the times (UTC epoch
/// seconds) that tell whether the clock was turned back or the server not asked for too long.
/// </summary>
public class SystemModel
{
    /// <summary>
    /// Gets or sets the licence last read from the REST API in this run; never saved or loaded with the cache
    /// </summary>
    [JsonIgnore]
    public ApiDataModel License { get; set; }

    /// <summary>
    /// Gets or sets the latest network time seen
    /// </summary>
    public long TimeTrackingEpoch { get; set; }

    /// <summary>
    /// Gets or sets the time the licence was last read from the REST API
    /// </summary>
    public long LastOnlineEpoch { get; set; }

    /// <summary>
    /// Gets or sets the time the user last logged in
    /// </summary>
    public long LastLoginEpoch { get; set; }

    /// <summary>
    /// Moves the time tracking on to the given network time
    /// </summary>
    public void UpdateTracking(long epoch) => TimeTrackingEpoch = epoch;
}
