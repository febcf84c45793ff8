/*
 * Runs the account flows of the shared Cognito helper end to end against the user pool and licence
 * server that LicensingEnvironment points to through environment variables for the whole assembly.
 * Each test signs up a fresh address and confirms it with the code read back from the pool's
 * codes.txt. It then checks one path: login, refusals, session restore from the cache, password
 * reset, or the licence API. The tests share static state in Licensing.Helpers, so a test that
 * sets ActiveUserModel leaves it set for whatever runs next.
 */
using System.Net;
using Amazon.CognitoIdentityProvider.Model;
using Licensing;
using Licensing.Models;
using Xunit;

namespace Customizer.Tests.Licensing;

using Helpers = global::Licensing.Helpers;

/// <summary>
/// The environment arrives through the primary constructor from the assembly fixture, and only its
/// Folder is used here, to find the codes file.
/// </summary>
public class LicensingTests(LicensingEnvironment environment)
{
    private const string Password = "Secret-123";

    private static Cognito Cognito => global::Licensing.Helpers.Cognito;

    /// <summary>The code the user pool stand-in last issued to the user for the purpose, as a person reads it.</summary>
    private string ReadCode(string username, string purpose) =>
        File.ReadLines(Path.Combine(environment.Folder, "pool", "codes.txt"))
            .Last(line => line.Contains($" {username} {purpose} code: "))
            .Split(' ')
            .Last();

    /// <summary>
    /// Only signs up and returns the address; confirming is left to the caller, which lets the
    /// refusal test try a login before confirmation.
    /// </summary>
    private static async Task<string> SignUpConfirmed(string name)
    {
        // A new GUID per call keeps each test's user distinct in the pool that all tests share.
        var email = $"{Guid.NewGuid():N}@example.com";
        await Cognito.SignUpAsync(email, Password, new Dictionary<string, string> { { "name", name }, { "email", email } });
        return email;
    }

    [Fact]
    public async Task SignUpConfirmAndLogIn()
    {
        var email = await SignUpConfirmed("Ada Lovelace");
        await Cognito.VerifySignUpAsync(email, ReadCode(email, "sign-up"));

        var user = await Cognito.LoginAsync(email, Password);

        Assert.Equal(email, user.UserId);
        Assert.Equal("Ada Lovelace", user.Name);
        Assert.Equal(email, user.Email);
        Assert.False(string.IsNullOrEmpty(user.IdToken));
        Assert.False(string.IsNullOrEmpty(user.RefreshToken));
    }

    [Fact]
    public async Task SignInIsRefusedWithoutConfirmationOrRightPasswordOrCode()
    {
        var email = await SignUpConfirmed("Unconfirmed");

        await Assert.ThrowsAsync<UserNotConfirmedException>(() => Cognito.LoginAsync(email, Password));
        await Assert.ThrowsAsync<CodeMismatchException>(() => Cognito.VerifySignUpAsync(email, "not-the-code"));

        // The resent code is appended to codes.txt, and ReadCode takes the last matching line, so
        // the new code is the one used.
        await Cognito.ResendConfirmationCode(email);
        await Cognito.VerifySignUpAsync(email, ReadCode(email, "sign-up"));

        await Assert.ThrowsAsync<NotAuthorizedException>(() => Cognito.LoginAsync(email, "Wrong-456"));
        // An unknown address is refused with the same NotAuthorizedException as a wrong password.
        await Assert.ThrowsAsync<NotAuthorizedException>(() => Cognito.LoginAsync("nobody@example.com", Password));
    }

    [Fact]
    public async Task SavedSessionLogsInAgainAfterRestartUntilSignedOutEverywhere()
    {
        var email = await SignUpConfirmed("Grace Hopper");
        await Cognito.VerifySignUpAsync(email, ReadCode(email, "sign-up"));
        global::Licensing.Helpers.ActiveUserModel = await Cognito.LoginAsync(email, Password);
        // SaveData persists the active user so that LoadData below can bring it back.
        await global::Licensing.Helpers.SaveData();

        // a restart: the session comes back from the cache file only
        global::Licensing.Helpers.ForgetCurrentUser();
        global::Licensing.Helpers.LoadData();
        // Signs in from the saved tokens alone, without the password.
        var user = await Cognito.LoginWithTokensAsync(global::Licensing.Helpers.ActiveUserModel);
        // GetUserAttributes and GlobalSignOutAsync below take no user argument, so the restored
        // user is made active first.
        global::Licensing.Helpers.ActiveUserModel = user;

        Assert.Equal(email, user.UserId);
        Assert.Equal("Grace Hopper", user.Name);
        var attributes = await Cognito.GetUserAttributes();
        Assert.True(attributes.ContainsKey("sub"));
        Assert.Equal("true", attributes["email_verified"]);

        await Cognito.GlobalSignOutAsync();
        // After the global sign-out, the same tokens are refused.
        await Assert.ThrowsAsync<NotAuthorizedException>(() => Cognito.LoginWithTokensAsync(user));

        // signing out cleans the cache: the next run has no user
        global::Licensing.Helpers.CleanCache();
        global::Licensing.Helpers.ForgetCurrentUser();
        global::Licensing.Helpers.LoadData();
        Assert.Null(global::Licensing.Helpers.ActiveUserModel);
    }

    [Fact]
    public async Task ForgottenPasswordIsReplacedWithTheMailedCode()
    {
        var email = await SignUpConfirmed("Forgetful");
        await Cognito.VerifySignUpAsync(email, ReadCode(email, "sign-up"));

        await Cognito.ForgotPasswordAsync(email);
        // A made-up code is refused with CodeMismatchException; the code read from codes.txt under
        // the password purpose then sets New-789.
        await Assert.ThrowsAsync<CodeMismatchException>(() => Cognito.UpdatePasswordAsync(email, "000000x", "New-789"));
        await Cognito.UpdatePasswordAsync(email, ReadCode(email, "password"), "New-789");

        await Assert.ThrowsAsync<NotAuthorizedException>(() => Cognito.LoginAsync(email, Password));
        Assert.Equal(email, (await Cognito.LoginAsync(email, "New-789")).UserId);
        // Unlike login, a reset for an unknown address fails with UserNotFoundException.
        await Assert.ThrowsAsync<UserNotFoundException>(() => Cognito.ForgotPasswordAsync("nobody@example.com"));
    }

    [Fact]
    public async Task LicenceServerRefusesTheSignedInUser()
    {
        var email = await SignUpConfirmed("Licensee");
        await Cognito.VerifySignUpAsync(email, ReadCode(email, "sign-up"));
        var user = await Cognito.LoginAsync(email, Password);

        // The server at the configured licence API address answers with 403 Forbidden, which
        // surfaces as HttpRequestException carrying that status.
        var refused = await Assert.ThrowsAsync<HttpRequestException>(() => ApiService.GetAsync(user, TestContext.Current.CancellationToken));
        Assert.Equal(HttpStatusCode.Forbidden, refused.StatusCode);
        // Linking a device is refused too; here only the exception type is checked, not the
        // status.
        await Assert.ThrowsAsync<HttpRequestException>(() => ApiService.LinkDeviceAsync(user, "{}", TestContext.Current.CancellationToken));
    }
}
