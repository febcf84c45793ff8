/*
 * Signs up a new user through the Cognito helper and checks each refusal in turn. Sign-in is
 * refused before the user is confirmed. A wrong confirmation code is refused. After confirmation,
 * a wrong password and an unknown user are both refused.
 */
using Amazon.CognitoIdentityProvider.Model;
using Licensing;
using Xunit;

namespace Customizer.Tests.Licensing;

using Helpers = global::Licensing.Helpers;

public class LicensingTests(LicensingEnvironment environment)
{
    private const string Password = "Secret-123";

    private static Cognito Cognito => global::Licensing.Helpers.Cognito;

    private static async Task<string> SignUpConfirmed(string name)
    {
        // A new random address per call keeps each run's user apart from earlier ones. The user is
        // signed up but not confirmed.
        var email = $"{Guid.NewGuid():N}@example.com";
        await Cognito.SignUpAsync(email, Password, new Dictionary<string, string> { { "name", name }, { "email", email } });
        return email;
    }

    [Fact]
    public async Task SignInIsRefusedWithoutConfirmationOrRightPasswordOrCode()
    {
        var email = await SignUpConfirmed("Unconfirmed");

        await Assert.ThrowsAsync<UserNotConfirmedException>(() => Cognito.LoginAsync(email, Password));
        await Assert.ThrowsAsync<CodeMismatchException>(() => Cognito.VerifySignUpAsync(email, "not-the-code"));

        await Cognito.ResendConfirmationCode(email);
        // ReadCode takes the last matching line, so the resent code is the one used.
        await Cognito.VerifySignUpAsync(email, environment.ReadCode(email, "sign-up"));

        await Assert.ThrowsAsync<NotAuthorizedException>(() => Cognito.LoginAsync(email, "Wrong-456"));
        await Assert.ThrowsAsync<NotAuthorizedException>(() => Cognito.LoginAsync("nobody@example.com", Password));
    }
}
