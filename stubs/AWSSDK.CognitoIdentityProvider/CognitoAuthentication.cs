// Stand-in for Amazon.Extensions.CognitoAuthentication: a pool user that signs in (password or refresh
// token) and then reads, changes and verifies its attributes or signs out everywhere, against the user
// pool kept on this machine (UserPool.cs).
using Amazon.CognitoIdentityProvider;
using Amazon.CognitoIdentityProvider.Model;

namespace Amazon.Extensions.CognitoAuthentication;

public class CognitoUserPool
{
    /// <summary>
    /// The provider is ignored in this stub, whereas the library's pool keeps it to call the
    /// service.
    /// </summary>
    public CognitoUserPool(string poolID, string clientID, AmazonCognitoIdentityProviderClient provider)
    {
        PoolID = poolID;
        ClientID = clientID;
    }

    public string PoolID { get; }
    public string ClientID { get; }
}

public class CognitoUserSession
{
    public CognitoUserSession(string idToken, string accessToken, string refreshToken, DateTime issuedTime, DateTime expirationTime)
    {
        IdToken = idToken;
        AccessToken = accessToken;
        RefreshToken = refreshToken;
        IssuedTime = issuedTime;
        ExpirationTime = expirationTime;
    }

    public string IdToken { get; }
    public string AccessToken { get; }
    public string RefreshToken { get; }
    public DateTime IssuedTime { get; }
    public DateTime ExpirationTime { get; }
}

public class InitiateSrpAuthRequest
{
    public string Password { get; set; }
}

public class InitiateRefreshTokenAuthRequest
{
    public AuthFlowType AuthFlowType { get; set; }
}

public class AuthFlowResponse
{
    public AuthenticationResultType AuthenticationResult { get; set; }
}

public class CognitoUser
{
    /// <summary>
    /// The pool and provider are ignored here, so calls go to the local store instead of through
    /// the provider as in the library.
    /// </summary>
    public CognitoUser(string userID, string clientID, CognitoUserPool pool, AmazonCognitoIdentityProviderClient provider)
    {
        UserID = userID;
        ClientID = clientID;
    }

    public string UserID { get; }
    public string ClientID { get; }
    public CognitoUserSession SessionTokens { get; set; }

    /// <summary>
    /// Checks the password against a locally stored hash, without the SRP challenge exchange the
    /// library runs with the service.
    /// </summary>
    public Task<AuthFlowResponse> StartWithSrpAuthAsync(InitiateSrpAuthRequest srpRequest) => Task.Run(() => Start(UserPool.Run(users =>
    {
        if (!users.TryGetValue(UserID, out var user) || user.PasswordHash != UserPool.Hash(srpRequest.Password, user.Salt))
        {
            throw new NotAuthorizedException("Incorrect username or password.");
        }

        if (!user.Confirmed)
        {
            throw new UserNotConfirmedException("User is not confirmed.");
        }

        var refreshToken = UserPool.NewToken();
        user.RefreshTokens.Add(refreshToken);
        return UserPool.IssueTokens(user, refreshToken);
    })));

    /// <summary>
    /// The request's AuthFlowType is ignored in this stub.
    /// </summary>
    public Task<AuthFlowResponse> StartWithRefreshTokenAuthAsync(InitiateRefreshTokenAuthRequest refreshTokenRequest) => Task.Run(() => Start(UserPool.Run(users =>
    {
        var refreshToken = SessionTokens?.RefreshToken;
        if (!users.TryGetValue(UserID, out var user) || refreshToken is null || !user.RefreshTokens.Contains(refreshToken))
        {
            throw new NotAuthorizedException("Invalid Refresh Token");
        }

        return UserPool.IssueTokens(user, refreshToken);
    })));

    public Task<GetUserResponse> GetUserDetailsAsync() => Task.Run(() => UserPool.Run(users =>
    {
        var (name, user) = UserPool.FindByAccessToken(users, SessionTokens?.AccessToken);
        return new GetUserResponse
        {
            Username = name,
            UserAttributes = user.Attributes.Select(a => new AttributeType { Name = a.Key, Value = a.Value }).ToList()
        };
    }));

    public Task UpdateAttributesAsync(IDictionary<string, string> attributes) => Task.Run(() => UserPool.Run(users =>
    {
        var (name, user) = UserPool.FindByAccessToken(users, SessionTokens?.AccessToken);
        foreach (var attribute in attributes)
        {
            user.Attributes[attribute.Key] = attribute.Value;
            if (attribute.Key == "email")
            {
                user.Attributes["email_verified"] = "false";
                UserPool.IssueCode(name, user, "attribute email");
            }
        }
    }));

    public Task GetAttributeVerificationCodeAsync(string attributeName) => Task.Run(() => UserPool.Run(users =>
    {
        var (name, user) = UserPool.FindByAccessToken(users, SessionTokens?.AccessToken);
        UserPool.IssueCode(name, user, $"attribute {attributeName}");
    }));

    public Task VerifyAttributeAsync(string attributeName, string verificationCode) => Task.Run(() => UserPool.Run(users =>
    {
        var (_, user) = UserPool.FindByAccessToken(users, SessionTokens?.AccessToken);
        UserPool.CheckCode(user, $"attribute {attributeName}", verificationCode);
        user.Attributes[$"{attributeName}_verified"] = "true";
    }));

    public Task GlobalSignOutAsync() => Task.Run(() => UserPool.Run(users =>
    {
        var (_, user) = UserPool.FindByAccessToken(users, SessionTokens?.AccessToken);
        user.RefreshTokens.Clear();
        user.AccessTokens.Clear();
    }));

    private AuthFlowResponse Start(AuthenticationResultType result)
    {
        SessionTokens = new CognitoUserSession(result.IdToken, result.AccessToken, result.RefreshToken, DateTime.UtcNow, DateTime.UtcNow.AddSeconds(result.ExpiresIn));
        return new AuthFlowResponse { AuthenticationResult = result };
    }
}
