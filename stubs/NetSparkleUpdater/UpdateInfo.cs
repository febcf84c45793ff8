// Stand-in for NetSparkleUpdater.UpdateInfo (package NetSparkleUpdater, not served).

using System.Collections.Generic;
using NetSparkleUpdater.Enums;

namespace NetSparkleUpdater;

/// <summary>Result of an update check: its status and the newer items, newest first.</summary>
public class UpdateInfo
{
    public UpdateInfo(UpdateStatus status, List<AppCastItem>? updates = null)
    {
        Status = status;
        Updates = updates ?? new List<AppCastItem>();
    }

    public UpdateStatus Status { get; set; }

    public List<AppCastItem> Updates { get; set; }
}
