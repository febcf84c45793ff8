// Stand-in for the AWS SDK (AWSSDK.CognitoIdentityProvider): the client's config and the unauthenticated
// user pool calls, answered by the user pool kept on this machine (UserPool.cs).
using Amazon.CognitoIdentityProvider.Model;
using Amazon.Runtime;

namespace Amazon.CognitoIdentityProvider;

public class AmazonCognitoIdentityProviderConfig
{
    public RegionEndpoint RegionEndpoint { get; set; }
    public RequestRetryMode RetryMode { get; set; }
    public bool ThrottleRetries { get; set; }
}

public class AmazonCognitoIdentityProviderClient
{
    /// <summary>
    /// The credentials are ignored in this stub, whereas the SDK client uses them for its requests.
    /// </summary>
    public AmazonCognitoIdentityProviderClient(AWSCredentials credentials, AmazonCognitoIdentityProviderConfig clientConfig)
    {
        Config = clientConfig;
    }

    public AmazonCognitoIdentityProviderConfig Config { get; }

    /// <summary>
    /// Returns a plain Task, where the SDK's SignUpAsync gives a Task&lt;SignUpResponse&gt;, and
    /// the request's ClientId is not checked.
    /// </summary>
    public Task SignUpAsync(SignUpRequest request) => Task.Run(() => UserPool.Run(users =>
    {
        if (users.ContainsKey(request.Username))
        {
            throw new UsernameExistsException("User already exists");
        }

        var user = new UserPool.User();
        UserPool.SetPassword(user, request.Password);
        foreach (var attribute in request.UserAttributes)
        {
            user.Attributes[attribute.Name] = attribute.Value;
        }

        user.Attributes["sub"] = Guid.NewGuid().ToString();
        users[request.Username] = user;
        UserPool.IssueCode(request.Username, user, "sign-up");
    }));

    public Task ConfirmSignUpAsync(ConfirmSignUpRequest request) => Task.Run(() => UserPool.Run(users =>
    {
        var user = UserPool.Find(users, request.Username);
        UserPool.CheckCode(user, "sign-up", request.ConfirmationCode);
        user.Confirmed = true;
        if (user.Attributes.ContainsKey("email"))
        {
            user.Attributes["email_verified"] = "true";
        }
    }));

    public Task ResendConfirmationCodeAsync(ResendConfirmationCodeRequest request) => Task.Run(() => UserPool.Run(users =>
        UserPool.IssueCode(request.Username, UserPool.Find(users, request.Username), "sign-up")));

    public Task ForgotPasswordAsync(ForgotPasswordRequest request) => Task.Run(() => UserPool.Run(users =>
        UserPool.IssueCode(request.Username, UserPool.Find(users, request.Username), "password")));

    public Task ConfirmForgotPasswordAsync(ConfirmForgotPasswordRequest request) => Task.Run(() => UserPool.Run(users =>
    {
        var user = UserPool.Find(users, request.Username);
        UserPool.CheckCode(user, "password", request.ConfirmationCode);
        UserPool.SetPassword(user, request.Password);
    }));
}
