/*
 * Wraps the Amazon Cognito user pool API for sign-up, confirmation, login, attribute changes,
 * password reset and sign-out. The constructor fixes one client config and the pool and client
 * ids, and every method then builds its own AmazonCognitoIdentityProviderClient from that config
 * with anonymous credentials, so no client is held between calls. Methods that act on the
 * signed-in user read Helpers.ActiveUserModel, exchange its stored refresh token for a new session
 * through REFRESH_TOKEN_AUTH, and only then make the real call, throwing NotAuthorizedException
 * when no authentication result comes back. The two login methods return a new UserModel built
 * from the auth result plus the name and email attributes, or null when authentication gives no
 * result.
 */
using Amazon;
using Amazon.CognitoIdentityProvider;
using Amazon.CognitoIdentityProvider.Model;
using Amazon.Extensions.CognitoAuthentication;
using Amazon.Runtime;
using Licensing.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Licensing;

/// <summary>
/// Class for handling all aspects of user authentication for the software.
/// </summary>
public class Cognito
{
    /// <summary>
    /// Gets the Cognito config
    /// </summary>
    public AmazonCognitoIdentityProviderConfig Config { get; private set; }
    
    /// <summary>
    /// Gets the Pool Id for the user pool
    /// </summary>
    public string PoolId { get; private set; }
    
    /// <summary>
    /// Gets the Client Id for the user pool client
    /// </summary>
    public string ClientId { get; private set; }
    
    /// <summary>
    /// Gets the App License Id - AWS Marketplace license
    /// </summary>
    public string AppLicenseId { get; private set; }

    internal Cognito(string region, string poolId, string clientId, string appLicenseId)
    {
        // The SDK's standard retry mode with ThrottleRetries set lets throttled requests be
        // retried by the SDK itself, and every provider client built later inherits this config.
        Config = new AmazonCognitoIdentityProviderConfig
        {
            RegionEndpoint = RegionEndpoint.GetBySystemName(region),
            RetryMode = RequestRetryMode.Standard,
            ThrottleRetries = true
        };
        PoolId = poolId;
        ClientId = clientId;
        AppLicenseId = appLicenseId;
    }

    /// <summary>
    /// Sign up a new user
    /// </summary>
    /// <param name="username">Username</param>
    /// <param name="password">Password</param>
    /// <param name="userAttributes">Optional user attributes</param>
    public async Task SignUpAsync(string username, string password, Dictionary<string, string> userAttributes = null)
    {
        // Anonymous credentials suffice because sign-up is called before the user has any tokens;
        // only the app client id identifies the caller.
        var provider = new AmazonCognitoIdentityProviderClient(credentials: new AnonymousAWSCredentials(), Config);

        var signUpRequest = new SignUpRequest
        {
            ClientId = ClientId,
            Username = username,
            Password = password
        };

        if (userAttributes != null)
        {
            foreach (var attribute in userAttributes.Select(pair => new AttributeType
            {
                Name = pair.Key,
                Value = pair.Value
            }))
            {
                signUpRequest.UserAttributes.Add(attribute);
            }
        }

        await provider.SignUpAsync(signUpRequest);
    }

    /// <summary>
    /// Confirm the user
    /// </summary>
    /// <param name="username">Username</param>
    /// <param name="code">Code from email verification</param>
    public async Task VerifySignUpAsync(string username, string code)
    {
        // Confirmation needs the same client id that was used for sign-up, which is why ClientId
        // comes from the shared instance state.
        var provider = new AmazonCognitoIdentityProviderClient(credentials: new AnonymousAWSCredentials(), Config);

        var confirmSignUpRequest = new ConfirmSignUpRequest
        {
            Username = username,
            ConfirmationCode = code,
            ClientId = ClientId
        };

        await provider.ConfirmSignUpAsync(confirmSignUpRequest);
    }

    /// <summary>
    /// Update a user's attribute
    /// </summary>
    /// <param name="attributeName">Attribute to update</param>
    /// <param name="newValue">New attribute value</param>
    public async Task UpdateUserAttribute(string attributeName, string newValue)
    {
        // A missing active user stops the call with InvalidOperationException before any network
        // request is made.
        var user = Helpers.ActiveUserModel;
        if (user is null)
        {
            throw new InvalidOperationException("Not authorized.");
        }

        var provider = new AmazonCognitoIdentityProviderClient(credentials: new AnonymousAWSCredentials(), Config);

        // The user pool and CognitoUser wrappers tie the refresh token to this pool and client so
        // the extension library can run its auth flows.
        var userPool = new CognitoUserPool(PoolId, ClientId, provider);

        var cognitoUser = new CognitoUser(user.UserId, ClientId, userPool, provider);
        // Only the refresh token is filled in; the id and access tokens are null and issue and
        // expiry times are both now, so the session is not valid until the refresh below replaces
        // it.
        cognitoUser.SessionTokens = new CognitoUserSession(null, null, user.RefreshToken, DateTime.UtcNow, DateTime.UtcNow);
        
        var request = new InitiateRefreshTokenAuthRequest
        {
            AuthFlowType = AuthFlowType.REFRESH_TOKEN_AUTH
        };

        // This refresh must come first: on success the library stores fresh tokens in
        // cognitoUser.SessionTokens, and UpdateAttributesAsync relies on that valid session.
        var authResponse = await cognitoUser.StartWithRefreshTokenAuthAsync(request);
        
        // A null result means Cognito answered with a challenge or gave no tokens, so the update
        // is refused.
        if (authResponse.AuthenticationResult is null)
        {
            throw new NotAuthorizedException("User is not authorized.");
        }

        // A single-entry dictionary, so only the named attribute changes and every other attribute
        // stays as it was.
        var attributes = new Dictionary<string, string>
        {
            { attributeName, newValue }
        };

        await cognitoUser.UpdateAttributesAsync(attributes);
    }

    /// <summary>
    /// Resend the confirmation code (e.g. when expired)
    /// </summary>
    /// <param name="username">Username</param>
    public async Task ResendConfirmationCode(string username)
    {
        // Uses the username and client id only, so this works for an unconfirmed user who cannot
        // log in yet.
        var provider = new AmazonCognitoIdentityProviderClient(credentials: new AnonymousAWSCredentials(), Config);

        var resendRequest = new ResendConfirmationCodeRequest
        {
            Username = username,
            ClientId = ClientId
        };

        await provider.ResendConfirmationCodeAsync(resendRequest);
    }

    /// <summary>
    /// Resend an attribute verification code.
    /// </summary>
    /// <param name="attributeName">Attribute to verify (e.g. email)</param>
    public async Task ResendAttributeVerificationCodeAsync(string attributeName)
    {
        // Same guard as the other signed-in operations: no active user means
        // InvalidOperationException without a network call.
        var user = Helpers.ActiveUserModel;
        if (user is null)
        {
            throw new InvalidOperationException("Not authorized.");
        }

        var provider = new AmazonCognitoIdentityProviderClient(credentials: new AnonymousAWSCredentials(), Config);

        var userPool = new CognitoUserPool(PoolId, ClientId, provider);

        var cognitoUser = new CognitoUser(user.UserId, ClientId, userPool, provider);
        // The refresh-token-only session built here is filled in by the refresh call below, which
        // the verification code request needs.
        cognitoUser.SessionTokens = new CognitoUserSession(null, null, user.RefreshToken, DateTime.UtcNow, DateTime.UtcNow);
        
        var request = new InitiateRefreshTokenAuthRequest
        {
            AuthFlowType = AuthFlowType.REFRESH_TOKEN_AUTH
        };

        var authResponse = await cognitoUser.StartWithRefreshTokenAuthAsync(request);
        
        if (authResponse.AuthenticationResult is null)
        {
            throw new NotAuthorizedException("User is not authorized.");
        }

        // Asks Cognito to send a new verification code for the named attribute, for example
        // "email", to that attribute's destination.
        await cognitoUser.GetAttributeVerificationCodeAsync(attributeName);
    }

    /// <summary>
    /// Verify an updated user attribute
    /// </summary>
    /// <param name="attributeName">Attribute to update (e.g. email)</param>
    /// <param name="verificationCode">Code</param>
    public async Task VerifyUserAttribute(string attributeName, string verificationCode)
    {
        // Pairs with ResendAttributeVerificationCodeAsync and UpdateUserAttribute: the code sent
        // by those calls is checked here.
        var user = Helpers.ActiveUserModel;
        if (user is null)
        {
            throw new InvalidOperationException("Not authorized.");
        }

        var provider = new AmazonCognitoIdentityProviderClient(credentials: new AnonymousAWSCredentials(), Config);

        var userPool = new CognitoUserPool(PoolId, ClientId, provider);

        var cognitoUser = new CognitoUser(user.UserId, ClientId, userPool, provider);
        cognitoUser.SessionTokens = new CognitoUserSession(null, null, user.RefreshToken, DateTime.UtcNow, DateTime.UtcNow);
        
        var request = new InitiateRefreshTokenAuthRequest
        {
            AuthFlowType = AuthFlowType.REFRESH_TOKEN_AUTH
        };

        // The refresh has to succeed before VerifyAttributeAsync, because that call needs the
        // session tokens the refresh stores.
        var authResponse = await cognitoUser.StartWithRefreshTokenAuthAsync(request);
        
        if (authResponse.AuthenticationResult is null)
        {
            throw new NotAuthorizedException("User is not authorized.");
        }

        // Sends the code the user received; a wrong or expired code surfaces as an exception from
        // the SDK call.
        await cognitoUser.VerifyAttributeAsync(attributeName, verificationCode);
    }

    /// <summary>
    /// Initiates the forgot password process and sends verification e-mail.
    /// </summary>
    /// <param name="userId">Username (e-mail)</param>
    public async Task ForgotPasswordAsync(string userId)
    {
        // Works without a session, since a user who forgot the password cannot sign in; the user
        // is identified by username and client id alone.
        var provider = new AmazonCognitoIdentityProviderClient(credentials: new AnonymousAWSCredentials(), Config);

        var request = new ForgotPasswordRequest
        {
            Username = userId,
            ClientId = ClientId
        };

        await provider.ForgotPasswordAsync(request);
    }

    /// <summary>
    /// Completes the forgot password process and sets a new password
    /// </summary>
    /// <param name="userId">Username (e-mail)</param>
    /// <param name="code">Code from email</param>
    /// <param name="newPassword">New password</param>
    public async Task UpdatePasswordAsync(string userId, string code, string newPassword)
    {
        // Completes the flow that ForgotPasswordAsync started, so the code must be the one that
        // call caused to be sent.
        var provider = new AmazonCognitoIdentityProviderClient(credentials: new AnonymousAWSCredentials(), Config);

        var request = new ConfirmForgotPasswordRequest
        {
            ClientId = ClientId,
            Username = userId,
            ConfirmationCode = code,
            Password = newPassword
        };

        await provider.ConfirmForgotPasswordAsync(request);
    }

    /// <summary>
    /// Signs the user out everywhere
    /// </summary>
    public async Task GlobalSignOutAsync()
    {
        // Unlike the other signed-in operations this returns quietly when no user is active, so
        // signing out with no user is not an error.
        var user = Helpers.ActiveUserModel;
        if (user is null)
        {
            // don't make network call if there is no user signed in
            return;
        }
        
        var provider = new AmazonCognitoIdentityProviderClient(credentials: new AnonymousAWSCredentials(), Config);

        var userPool = new CognitoUserPool(PoolId, ClientId, provider);

        var cognitoUser = new CognitoUser(user.UserId, ClientId, userPool, provider);
        cognitoUser.SessionTokens = new CognitoUserSession(null, null, user.RefreshToken, DateTime.UtcNow, DateTime.UtcNow);
        
        var request = new InitiateRefreshTokenAuthRequest
        {
            AuthFlowType = AuthFlowType.REFRESH_TOKEN_AUTH
        };

        // A fresh session is needed first because global sign-out is called with the user's own
        // tokens.
        var authResponse = await cognitoUser.StartWithRefreshTokenAuthAsync(request);
        
        if (authResponse.AuthenticationResult is null)
        {
            throw new NotAuthorizedException("User is not authorized.");
        }

        // Signs the user out of every device, so the stored refresh token cannot be used to start
        // new sessions afterwards.
        await cognitoUser.GlobalSignOutAsync();
    }

    /// <summary>
    /// Get the user's attibutes
    /// </summary>
    /// <returns>Dictionary of attribute key values or null when the user is not available</returns>
    public async Task<Dictionary<string, string>> GetUserAttributes()
    {
        // Returns null instead of throwing when no user is active, as the documented return value
        // promises.
        var user = Helpers.ActiveUserModel;
        if (user is null)
        {
            return null;
        }
        
        var provider = new AmazonCognitoIdentityProviderClient(credentials: new AnonymousAWSCredentials(), Config);

        var userPool = new CognitoUserPool(PoolId, ClientId, provider);
        var cognitoUser = new CognitoUser(user.UserId, ClientId, userPool, provider);
        cognitoUser.SessionTokens = new CognitoUserSession(null, null, user.RefreshToken, DateTime.UtcNow, DateTime.UtcNow);
        
        var request = new InitiateRefreshTokenAuthRequest
        {
            AuthFlowType = AuthFlowType.REFRESH_TOKEN_AUTH
        };

        var authResponse = await cognitoUser.StartWithRefreshTokenAuthAsync(request);
        
        if (authResponse.AuthenticationResult is null)
        {
            throw new NotAuthorizedException("User is not authorized.");
        }
        
        // The response's attribute list is turned into a name-to-value map; a null response or
        // list gives null through the null-conditional chain.
        var getUserResponse = await cognitoUser.GetUserDetailsAsync();
        
        // Access attributes directly from the GetUserResponse
        return getUserResponse?.UserAttributes?.ToDictionary(attribute => attribute.Name, attribute => attribute.Value);
    }

    /// <summary>
    /// Attempt to log in to Cognito user pool with given refresh token
    /// </summary>
    /// <param name="userModel">Logged in user from previous session</param>
    /// <returns>Fresh logged in user model or null</returns>
    internal async Task<UserModel> LoginWithTokensAsync(UserModel userModel)
    {
        // Restores a previous session: userModel must not be null, since its UserId and
        // RefreshToken are read straight away.
        var provider = new AmazonCognitoIdentityProviderClient(credentials: new AnonymousAWSCredentials(), Config);

        var userPool = new CognitoUserPool(PoolId, ClientId, provider);
        
        var cognitoUser = new CognitoUser(userModel.UserId, ClientId, userPool, provider);
        // Empty id and access tokens with immediate expiry leave the stored refresh token as the
        // only input to the refresh flow.
        cognitoUser.SessionTokens = new CognitoUserSession(null, null, userModel.RefreshToken, DateTime.UtcNow, DateTime.UtcNow);
        
        var request = new InitiateRefreshTokenAuthRequest
        {
            AuthFlowType = AuthFlowType.REFRESH_TOKEN_AUTH
        };

        var authResponse = await cognitoUser.StartWithRefreshTokenAuthAsync(request);
        // A null result means no tokens were issued, for instance when Cognito returns a
        // challenge, and the method ends with null.
        var authResult = authResponse.AuthenticationResult;
        
        if (authResult is not null)
        {
            var userDetailsResponse = await cognitoUser.GetUserDetailsAsync();
            // Missing attributes fall back to empty strings; for example, a user with only an
            // email attribute gets name "" and that email.
            var name = userDetailsResponse.UserAttributes.FirstOrDefault(x => x.Name == "name")?.Value ?? string.Empty;
            var email = userDetailsResponse.UserAttributes.FirstOrDefault(x => x.Name == "email")?.Value ?? string.Empty;
            // The username comes from the details response, not from the saved model, so the new
            // model holds the name Cognito reports.
            return new UserModel(authResult, userDetailsResponse.Username, name, email);
        }

        return null;
    }
    
    /// <summary>
    /// Login to Cognito user pool with given username and password
    /// </summary>
    /// <param name="username">Username</param>
    /// <param name="password">Password</param>
    /// <returns>Logged in user model or null</returns>
    internal async Task<UserModel> LoginAsync(string username, string password)
    {
        // Password login uses the SRP flow, in which the password proves the user to Cognito
        // without being sent as plain text.
        var provider = new AmazonCognitoIdentityProviderClient(credentials: new AnonymousAWSCredentials(), Config);

        var userPool = new CognitoUserPool(PoolId, ClientId, provider);
        
        // No session tokens are set here, because SRP authentication creates the session from
        // username and password.
        var cognitoUser = new CognitoUser(username, ClientId, userPool, provider);
        var authRequest = new InitiateSrpAuthRequest
        {
            Password = password
        };
        
        var authResponse = await cognitoUser.StartWithSrpAuthAsync(authRequest);
        var authResult = authResponse.AuthenticationResult;

        // A challenge answer, such as a required new password, leaves AuthenticationResult null,
        // and the caller gets null rather than a user.
        if (authResult is null)
            return null;
        
        var userDetailsResponse = await cognitoUser.GetUserDetailsAsync();
        var name = userDetailsResponse.UserAttributes.FirstOrDefault(x => x.Name == "name")?.Value ?? string.Empty;
        var email = userDetailsResponse.UserAttributes.FirstOrDefault(x => x.Name == "email")?.Value ?? string.Empty;
        // Builds the same UserModel shape as LoginWithTokensAsync, so callers treat both login
        // paths alike.
        return new UserModel(authResult, userDetailsResponse.Username, name, email);
    }
}
