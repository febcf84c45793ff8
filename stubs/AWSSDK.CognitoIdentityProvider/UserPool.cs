// Stand-in for the Amazon Cognito user pool service (the server behind the AWS SDK): users, codes and
// tokens kept in a JSON file on this machine. Folder: $COGNITO_USER_POOL_DIR, else
// <application data>/CognitoUserPool. Confirmation codes are appended to codes.txt there and printed.
using System.Security.Cryptography;
using System.Text.Json;
using Amazon.CognitoIdentityProvider.Model;

namespace Amazon.CognitoIdentityProvider;

internal static class UserPool
{
    private static readonly object Gate = new();

    internal sealed class User
    {
        public string Salt { get; set; }
        public string PasswordHash { get; set; }
        public bool Confirmed { get; set; }
        public Dictionary<string, string> Attributes { get; set; } = new();
        public Dictionary<string, string> Codes { get; set; } = new();
        public List<string> RefreshTokens { get; set; } = new();
        public List<string> AccessTokens { get; set; } = new();
    }

    internal static string Folder => Environment.GetEnvironmentVariable("COGNITO_USER_POOL_DIR")
        ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CognitoUserPool");

    /// <summary>Runs one call against the stored users; the store is written back only when the call succeeds.</summary>
    internal static T Run<T>(Func<Dictionary<string, User>, T> call)
    {
        lock (Gate)
        {
            var file = Path.Combine(Folder, "users.json");
            var users = File.Exists(file)
                ? JsonSerializer.Deserialize<Dictionary<string, User>>(File.ReadAllText(file))
                : new Dictionary<string, User>();
            var result = call(users);
            Directory.CreateDirectory(Folder);
            File.WriteAllText(file, JsonSerializer.Serialize(users, new JsonSerializerOptions { WriteIndented = true }));
            return result;
        }
    }

    internal static void Run(Action<Dictionary<string, User>> call) => Run(users => { call(users); return true; });

    internal static User Find(Dictionary<string, User> users, string username) =>
        username != null && users.TryGetValue(username, out var user)
            ? user
            : throw new UserNotFoundException("Username/client id combination not found.");

    /// <summary>
    /// Tokens are matched with no expiry check, so an access token works until GlobalSignOutAsync
    /// clears it, whereas the service rejects one once its ExpiresIn lifetime has passed.
    /// </summary>
    internal static (string Name, User User) FindByAccessToken(Dictionary<string, User> users, string accessToken)
    {
        foreach (var (name, user) in users)
        {
            if (accessToken != null && user.AccessTokens.Contains(accessToken))
            {
                return (name, user);
            }
        }

        throw new NotAuthorizedException("Invalid Access Token");
    }

    internal static string Hash(string password, string salt) =>
        Convert.ToHexString(Rfc2898DeriveBytes.Pbkdf2(password ?? string.Empty, Convert.FromHexString(salt), 10000, HashAlgorithmName.SHA256, 32));

    internal static void SetPassword(User user, string password)
    {
        user.Salt = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
        user.PasswordHash = Hash(password, user.Salt);
    }

    internal static string NewToken() => Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));

    /// <summary>Issues a code for one purpose (sign-up, password, attribute) and hands it to the person: codes.txt and the console.</summary>
    internal static void IssueCode(string username, User user, string purpose)
    {
        var code = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
        user.Codes[purpose] = code;
        var line = $"{DateTime.UtcNow:u} {username} {purpose} code: {code}";
        Directory.CreateDirectory(Folder);
        File.AppendAllText(Path.Combine(Folder, "codes.txt"), line + Environment.NewLine);
        Console.WriteLine($"[Cognito stand-in] {line}");
    }

    internal static void CheckCode(User user, string purpose, string code)
    {
        if (!user.Codes.TryGetValue(purpose, out var expected) || expected != code)
        {
            throw new CodeMismatchException("Invalid verification code provided, please try again.");
        }

        user.Codes.Remove(purpose);
    }

    internal static AuthenticationResultType IssueTokens(User user, string refreshToken)
    {
        var accessToken = NewToken();
        user.AccessTokens.Add(accessToken);
        return new AuthenticationResultType
        {
            IdToken = NewToken(),
            AccessToken = accessToken,
            RefreshToken = refreshToken,
            ExpiresIn = 3600,
            TokenType = "Bearer"
        };
    }
}
