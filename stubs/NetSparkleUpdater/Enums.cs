// Stand-in for NetSparkleUpdater.Enums (package NetSparkleUpdater, not served).

namespace NetSparkleUpdater.Enums;

/// <summary>Which downloads must carry a valid signature.</summary>
public enum SecurityMode
{
    /// <summary>Signatures are never required; a missing one is not checked.</summary>
    Unsafe,
    /// <summary>Signatures are checked where a key and a signature are present.</summary>
    UseIfPossible,
    /// <summary>The appcast and the software downloads must be signed.</summary>
    Strict,
    /// <summary>Only the software downloads must be signed.</summary>
    OnlyVerifySoftwareDownloads,
}

/// <summary>Outcome of an update check.</summary>
public enum UpdateStatus
{
    UpdateAvailable,
    UpdateNotAvailable,
    UserSkipped,
    CouldNotDetermine,
}

/// <summary>What the user chose in the update-available window.</summary>
public enum UpdateAvailableResult
{
    None,
    InstallUpdate,
    SkipUpdate,
    RemindMeLater,
}

/// <summary>What the updater does after UpdateDetected.</summary>
public enum NextUpdateAction
{
    ShowStandardUserInterface,
    ProhibitUpdate,
}

/// <summary>Outcome of a signature check.</summary>
public enum ValidationResult
{
    Valid,
    Invalid,
    Unchecked,
}
