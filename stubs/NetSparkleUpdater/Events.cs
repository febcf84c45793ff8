// Stand-in for NetSparkleUpdater.Events (package NetSparkleUpdater, not served).

using System;
using System.Collections.Generic;
using NetSparkleUpdater.Enums;

namespace NetSparkleUpdater.Events;

public delegate void UpdateDetected(object sender, UpdateDetectedEventArgs e);

public delegate void UpdateCheckStarted(object sender);

public delegate void UpdateCheckFinished(object sender, UpdateStatus status);

public delegate void UserRespondedToUpdate(object sender, UpdateResponseEventArgs e);

public delegate void LoopFinishedOperation(object sender, bool updateRequired);

/// <summary>An update was found; a handler may set <see cref="NextAction"/>.</summary>
public class UpdateDetectedEventArgs : EventArgs
{
    public UpdateDetectedEventArgs(NextUpdateAction nextAction, AppCastItem latestVersion, List<AppCastItem> appCastItems)
    {
        NextAction = nextAction;
        LatestVersion = latestVersion;
        AppCastItems = appCastItems;
    }

    public NextUpdateAction NextAction { get; set; }

    public AppCastItem LatestVersion { get; }

    public List<AppCastItem> AppCastItems { get; }
}

/// <summary>The user's answer to the update-available window.</summary>
public class UpdateResponseEventArgs : EventArgs
{
    public UpdateResponseEventArgs(UpdateAvailableResult result, AppCastItem? updateItem)
    {
        Result = result;
        UpdateItem = updateItem;
    }

    public UpdateAvailableResult Result { get; }

    public AppCastItem? UpdateItem { get; }
}
