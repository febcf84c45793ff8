namespace Customizer.Models;

/// <summary>
/// State of the user's licence for a licensed feature (the simulator)
/// </summary>
public enum LicenseState
{
    Valid,
    Expiring,
    NotFound,
    Inactive,
    Failed
}
