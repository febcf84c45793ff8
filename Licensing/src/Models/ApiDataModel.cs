namespace Licensing.Models;

/// <summary>
/// Response body of the REST API's GET method: the user's licence as the server holds it.
/// </summary>
public class ApiDataModel
{
    public string LicenseId { get; set; }

    public bool IsActive { get; set; }

    /// <summary>
    /// Gets or sets the end of the licence (UTC epoch seconds)
    /// </summary>
    public long ExpirationEpoch { get; set; }
}
