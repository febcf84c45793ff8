// Stand-in for the AWS SDK (AWSSDK.CognitoIdentityProvider): request, response and error types.
using Amazon.Runtime;

namespace Amazon.CognitoIdentityProvider
{
    public enum AuthFlowType
    {
        USER_SRP_AUTH,
        REFRESH_TOKEN_AUTH
    }

    /// <summary>
    /// Takes only a message in this stub, whereas the SDK's service exceptions also carry an error
    /// code, error type, request id and HTTP status code.
    /// </summary>
    public class AmazonCognitoIdentityProviderException : AmazonServiceException
    {
        public AmazonCognitoIdentityProviderException(string message) : base(message)
        {
        }
    }
}

namespace Amazon.CognitoIdentityProvider.Model
{
    public class AttributeType
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class SignUpRequest
    {
        public string ClientId { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public List<AttributeType> UserAttributes { get; set; } = new();
    }

    public class ConfirmSignUpRequest
    {
        public string ClientId { get; set; }
        public string Username { get; set; }
        public string ConfirmationCode { get; set; }
    }

    public class ResendConfirmationCodeRequest
    {
        public string ClientId { get; set; }
        public string Username { get; set; }
    }

    public class ForgotPasswordRequest
    {
        public string ClientId { get; set; }
        public string Username { get; set; }
    }

    public class ConfirmForgotPasswordRequest
    {
        public string ClientId { get; set; }
        public string Username { get; set; }
        public string ConfirmationCode { get; set; }
        public string Password { get; set; }
    }

    public class AuthenticationResultType
    {
        public string IdToken { get; set; }
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public int ExpiresIn { get; set; }
        public string TokenType { get; set; }
    }

    public class GetUserResponse
    {
        public string Username { get; set; }
        public List<AttributeType> UserAttributes { get; set; } = new();
    }

    public class NotAuthorizedException(string message) : AmazonCognitoIdentityProviderException(message);

    public class UserNotConfirmedException(string message) : AmazonCognitoIdentityProviderException(message);

    public class UserNotFoundException(string message) : AmazonCognitoIdentityProviderException(message);

    public class UsernameExistsException(string message) : AmazonCognitoIdentityProviderException(message);

    public class CodeMismatchException(string message) : AmazonCognitoIdentityProviderException(message);
}
