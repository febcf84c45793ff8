using Amazon.CognitoIdentityProvider.Model;
using System.Text.Json.Serialization;

namespace Licensing.Models;

/// <summary>
/// A signed in user: the tokens of its session and who it is.
/// </summary>
public class UserModel
{
    [JsonConstructor]
    internal UserModel()
    {
    }

    public UserModel(AuthenticationResultType authResult, string userId, string name, string email)
    {
        IdToken = authResult.IdToken;
        RefreshToken = authResult.RefreshToken;
        UserId = userId;
        Name = name;
        Email = email;
    }

    /// <summary>
    /// Gets the Id token, sent to the REST API as the bearer token
    /// </summary>
    [JsonInclude]
    public string IdToken { get; private set; }

    /// <summary>
    /// Gets the refresh token that signs the user in again without a password
    /// </summary>
    [JsonInclude]
    public string RefreshToken { get; private set; }

    /// <summary>
    /// Gets the user pool's user name
    /// </summary>
    [JsonInclude]
    public string UserId { get; private set; }

    [JsonInclude]
    public string Name { get; private set; }

    [JsonInclude]
    public string Email { get; private set; }
}
