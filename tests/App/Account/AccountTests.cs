/*
 * Drives the app's account flows through LoginViewModel, MainViewModel and AccountService in
 * headless Avalonia: sign-up with a mailed code, verifying an account at sign in, password reset,
 * the licence check, and a session restored after a restart. Each test begins with NewSession,
 * which clears the process-wide stored user and cache and registers a new AccountService in
 * Splat's locator for the view models to resolve. State can change after an awaited command
 * returns, so tests poll with Until before asserting. SignInThroughMain answers MainViewModel's
 * ShowLogin interaction by running the caller's steps on the dialog's view model and completing
 * only when that dialog asks to close. Codes come from environment.ReadCode, keyed by address and
 * purpose ("sign-up" or "password").
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Text.Json.Nodes;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Customizer.Models;
using Customizer.Services;
using Customizer.Tests.Licensing;
using Customizer.ViewModels;
using Customizer.ViewModels.Account;
using Customizer.Views.Account;
using Splat;
using Xunit;

namespace Customizer.Tests.App.Account;

using Helpers = global::Licensing.Helpers;

/// <summary>
/// The signed in user and the account cache are process-wide (Licensing.Helpers): these tests run alone.
/// </summary>
[CollectionDefinition(nameof(AccountCollection), DisableParallelization = true)]
public class AccountCollection;

/// <summary>
/// The account jobs through the app's LoginViewModel, MainViewModel and AccountService, against the user pool
/// stand-in and the refusing licence server of <see cref="LicensingEnvironment"/>.
/// </summary>
[Collection(nameof(AccountCollection))]
public class AccountTests(LicensingEnvironment environment)
{
    /// <summary>
    /// Every account these tests create uses this password; the reset test checks that it stops
    /// working once the password is changed.
    /// </summary>
    private const string Password = "Secret-123";

    /// <summary>A fresh start of the app's account side: no stored user, one AccountService as App registers it.</summary>
    private static AccountService NewSession()
    {
        // Forgetting the user and cleaning the cache come first, so a user signed in or a licence
        // cached by an earlier test cannot carry over into this one.
        Helpers.ForgetCurrentUser();
        Helpers.CleanCache();
        var accountService = new AccountService();
        // In Splat the latest registration wins, so view models that resolve AccountService after
        // this call get this instance. Returning it lets a test call the same service directly.
        Locator.CurrentMutable.RegisterConstant(accountService);
        return accountService;
    }

    /// <summary>
    /// Polls the condition every 20 ms for up to 500 rounds, about 10 seconds. It then asserts once
    /// more, so a condition that never holds fails the test instead of returning quietly.
    /// </summary>
    private static async Task Until(Func<bool> condition)
    {
        for (var i = 0; i < 500 && !condition(); i++)
            await Task.Delay(20);
        Assert.True(condition());
    }

    /// <summary>A login window's view model once it shows the sign in slide.</summary>
    private static async Task<LoginViewModel> OpenLogin()
    {
        var login = new LoginViewModel();
        // No view is attached, so the view model is activated by hand. The wait below returns only
        // when the sign in slide is up and no work is pending.
        login.Activator.Activate();
        await Until(() => login.MasterTransitionIndex == MasterSlide.SignIn && !login.IsBusy);
        return login;
    }

    private async Task<string> CreateVerifiedAccount(AccountService accountService, string name)
    {
        // The "N" format gives 32 hex digits with no hyphens, so every call gets an address that
        // no other test or run has used.
        var email = $"{Guid.NewGuid():N}@example.com";
        Assert.True(await accountService.CreateAccount(email, Password, name));
        // Verifying with the mailed sign-up code before returning means callers get an account
        // that can sign in at once.
        Assert.True(await accountService.VerifyAccount(email, environment.ReadCode(email, "sign-up")));
        return email;
    }

    /// <summary>The main window's view model, signed in through its Login command with the given login steps.</summary>
    /// <param name="steps">What the user does on the sign in slide; none when the stored session signs in by itself.</param>
    private static async Task<MainViewModel> SignInThroughMain(Func<LoginViewModel, Task>? steps)
    {
        var main = new MainViewModel();
        main.Activator.Activate();
        main.ShowLogin.RegisterHandler(async interaction =>
        {
            // Subscribing to RequestClose before activation means a close raised during activation
            // or during the steps is not missed. FirstAsync completes on the first close.
            var closed = interaction.Input.RequestClose.FirstAsync().ToTask();
            interaction.Input.Activator.Activate();
            // With null steps nothing is typed, and the handler only waits for the dialog to close
            // by itself, as it does when a stored session signs in.
            if (steps is not null)
            {
                await Until(() => interaction.Input.MasterTransitionIndex == MasterSlide.SignIn && !interaction.Input.IsBusy);
                await steps(interaction.Input);
            }
            // The interaction completes only after the login dialog asks to close, so the awaited
            // LoginCommand below returns after the sign in has finished.
            await closed;
            interaction.SetOutput(Unit.Default);
        });
        // Awaiting LoginCommand runs the handler registered above, so main is returned with its
        // signed in state already settled.
        await main.LoginCommand.Execute();
        return main;
    }

    [AvaloniaFact]
    public async Task NewUserCreatesVerifiesAndSignsInAndTheAccountShowsNameAndEmail()
    {
        // No account is made beforehand; the whole sign-up runs through the CreateAccount slide.
        NewSession();
        var email = $"{Guid.NewGuid():N}@example.com";

        var main = await SignInThroughMain(async login =>
        {
            await login.ChangeMasterSlideIndex.Execute(MasterSlide.CreateAccount);
            login.CreateAccountModel.Name = "Ada Lovelace";
            login.CreateAccountModel.Email = email;
            login.CreateAccountModel.Password = Password;
            login.CreateAccountModel.ConfirmPassword = Password;
            await login.CreateAccountCommand.Execute();
            // After CreateAccountCommand the master slide stays on CreateAccount and only its
            // inner slide moves on to Verify.
            await Until(() => login.MasterTransitionIndex == MasterSlide.CreateAccount);
            Assert.Equal(AccountInputSlide.Verify, login.CreateAccountTransitionIndex);

            login.CreateAccountModel.VerifyCode = environment.ReadCode(email, "sign-up");
            await login.VerifyCreateAccountCommand.Execute();
            await Until(() => login.MasterTransitionIndex == MasterSlide.Message);
            Assert.Equal("Account has been successfully created!", login.MessageSlideContent);
            // Finishing the message returns to the sign in slide with the new address already
            // filled in, which is checked next, so only the password needs typing.
            await login.FinishMessageCommand.Execute();

            Assert.Equal(MasterSlide.SignIn, login.MasterTransitionIndex);
            Assert.Equal(email, login.SignInAccountModel.Email);
            login.SignInAccountModel.Password = Password;
            await login.SignInManuallyCommand.Execute();
        });

        // The name and email shown by the main view model are the ones given at sign-up, so they
        // have come back from the account itself.
        Assert.True(main.LoggedIn);
        Assert.Equal("Ada Lovelace", main.AccountName);
        Assert.Equal(email, main.AccountEmail);
    }

    [AvaloniaFact]
    public async Task UnverifiedUserIsSentToTheCodeAndAWrongPasswordShowsTheServiceMessage()
    {
        var accountService = NewSession();
        var email = $"{Guid.NewGuid():N}@example.com";
        // The account is created through the service but never verified, which is the case the
        // second half of the test needs.
        Assert.True(await accountService.CreateAccount(email, Password, "Unverified"));
        var login = await OpenLogin();

        login.SignInAccountModel.Email = email;
        login.SignInAccountModel.Password = "Wrong-456";
        await login.SignInManuallyCommand.Execute();
        await Until(() => login.MasterTransitionIndex == MasterSlide.Message);
        // A wrong password goes to the message slide with the service's own text rather than to
        // the code slide.
        Assert.Equal("Incorrect username or password.", login.MessageSlideContent);
        await login.FinishMessageCommand.Execute();

        // the right password of an account not verified yet leads to the code slide
        login.SignInAccountModel.Password = Password;
        await login.SignInManuallyCommand.Execute();
        // The right password of an unverified account does not sign in: the sign in slide stays,
        // and its inner slide moves to Verify.
        await Until(() => login.MasterTransitionIndex == MasterSlide.SignIn && login.SignInTransitionIndex == AccountInputSlide.Verify);
        login.SignInAccountModel.VerifyCode = environment.ReadCode(email, "sign-up");
        await login.VerifySignInAccountCommand.Execute();
        await Until(() => login.MasterTransitionIndex == MasterSlide.Message);
        Assert.Equal("Account has been verified successfully and can be used to sign in!", login.MessageSlideContent);
        // A successful verification only shows the message; the user is still not signed in.
        Assert.False(accountService.AccountData.IsLoggedIn);
    }

    [AvaloniaFact]
    public async Task ForgottenPasswordIsResetWithTheMailedCode()
    {
        var accountService = NewSession();
        var email = await CreateVerifiedAccount(accountService, "Forgetful");
        var login = await OpenLogin();
        login.SignInAccountModel.Email = email;

        // With the address already filled in, ForgotPasswordCommand moves to the ForgotPassword
        // slide, and the code is read from the mail sent for "password".
        await login.ForgotPasswordCommand.Execute();
        await Until(() => login.MasterTransitionIndex == MasterSlide.ForgotPassword);
        login.ForgotPasswordModel.Code = environment.ReadCode(email, "password");
        login.ForgotPasswordModel.NewPassword = "Newer-789";
        login.ForgotPasswordModel.ConfirmNewPassword = "Newer-789";
        await login.TryUpdatePasswordCommand.Execute();
        await Until(() => login.MasterTransitionIndex == MasterSlide.Message);
        Assert.Equal("Password changed successfully!", login.MessageSlideContent);

        // The old password is refused and the new one accepted, both checked directly against the
        // service, outside the dialog.
        Assert.False(await accountService.LoginWithCredentials(email, Password));
        Assert.True(await accountService.LoginWithCredentials(email, "Newer-789"));
    }

    [AvaloniaFact]
    public async Task LicenceCheckAsksTheServerWhichRefusesAndTheSimulatorStaysLocked()
    {
        var accountService = NewSession();
        // The account is verified before the licence is put in place, so sign in goes straight
        // through to the licence check.
        var email = await CreateVerifiedAccount(accountService, "Licensee");
        // this machine's cache still holds a licence: the server's answer must replace it
        Helpers.ActiveSystemModel.License = new global::Licensing.Models.ApiDataModel
        {
            IsActive = true,
            ExpirationEpoch = DateTimeOffset.UtcNow.AddYears(1).ToUnixTimeSeconds()
        };

        var main = await SignInThroughMain(async login =>
        {
            login.SignInAccountModel.Email = email;
            login.SignInAccountModel.Password = Password;
            await login.SignInManuallyCommand.Execute();
        });

        Assert.True(main.LoggedIn);
        // The active licence placed in the cache before sign in is gone, replaced by the server's
        // refusal.
        Assert.Null(Helpers.ActiveSystemModel.License);
        Assert.Equal(LicenseState.Inactive, main.SimulatorLicenseState);
        // The main view model and the service both report Inactive, so the simulator stays locked.
        Assert.Equal(LicenseState.Inactive, accountService.AccountData.LicenseActivationState);
    }

    [AvaloniaFact]
    public async Task SessionComesBackAfterRestartWithoutACachedLicenceUntilSignedOut()
    {
        var accountService = NewSession();
        var email = await CreateVerifiedAccount(accountService, "Grace Hopper");
        await SignInThroughMain(async login =>
        {
            login.SignInAccountModel.Email = email;
            login.SignInAccountModel.Password = Password;
            await login.SignInManuallyCommand.Execute();
        });

        // the cache file the run left beside the user, edited: an active licence the server never gave, read a minute ago
        var cacheFile = Path.Combine(environment.Folder, "account", "account.json");
        // The cache file is edited as JSON: an active licence is put into System.License that the
        // server never gave, and LastOnlineEpoch is set to one minute ago.
        var cache = JsonNode.Parse(File.ReadAllText(cacheFile))!;
        cache["System"]!["License"] = new JsonObject
        {
            ["LicenseId"] = "made-up",
            ["IsActive"] = true,
            ["ExpirationEpoch"] = DateTimeOffset.UtcNow.AddYears(1).ToUnixTimeSeconds()
        };
        cache["System"]!["LastOnlineEpoch"] = DateTimeOffset.UtcNow.AddMinutes(-1).ToUnixTimeSeconds();
        File.WriteAllText(cacheFile, cache.ToJsonString());

        // a restart: the user comes back from the account cache only, the licence only from the (refusing) server
        Helpers.ForgetCurrentUser();
        // ForgetCurrentUser followed by LoadData and a new AccountService acts as a restart that
        // reads only the edited file.
        Helpers.LoadData();
        var restarted = new AccountService();
        Locator.CurrentMutable.RegisterConstant(restarted);
        // No sign in steps are passed, so the user must come back from the cache alone.
        var main = await SignInThroughMain(null);
        Assert.True(main.LoggedIn);
        Assert.Equal("Grace Hopper", main.AccountName);
        Assert.Equal(email, main.AccountEmail);
        // Despite the recent LastOnlineEpoch, the active licence in the edited cache is not taken;
        // only the server's answer counts.
        Assert.Null(Helpers.ActiveSystemModel.License);
        Assert.Equal(LicenseState.Inactive, main.SimulatorLicenseState);
        Assert.Equal(LicenseState.Inactive, restarted.AccountData.LicenseActivationState);

        await main.SignOutCommand.Execute();
        Assert.False(main.LoggedIn);
        Assert.Equal("Not signed in", main.AccountName);
        // Reloading the cache after sign out finds no user, so sign out has also cleared the
        // stored user, not just the view model.
        Helpers.LoadData();
        Assert.Null(Helpers.ActiveUserModel);
    }

    [AvaloniaFact]
    public async Task LoginViewRefusesAnEmptyEmail()
    {
        NewSession();
        var login = new LoginViewModel();
        var view = new LoginView { ViewModel = login };
        var window = new Window { Content = view };
        window.Show();
        await Until(() => login.MasterTransitionIndex == MasterSlide.SignIn && !login.IsBusy);
        // A non-empty validation text shows the view's bindings are live, so the click below
        // reaches the view model.
        await Until(() => view.SignInEmailValidation.Text is { Length: > 0 }); // the view's bindings are up

        view.SignInEmailNext.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        // A refused click changes nothing that can be polled, so a fixed delay gives the view
        // model time to act before the slide is checked.
        await Task.Delay(100);
        Assert.Equal(AccountInputSlide.Email, login.SignInTransitionIndex);
        Assert.True(view.SignInEmailValidation.IsVisible);
        Assert.Contains("Field cannot be empty.", view.SignInEmailValidation.Text);

        view.SignInEmail.Text = "someone@example.com";
        await Until(() => login.SignInAccountModel.Email == "someone@example.com"); // the box tells the model on a later dispatcher turn
        view.SignInEmailNext.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        // Once the email is in the model, the same Next click moves the inner slide on to
        // Password.
        await Until(() => login.SignInTransitionIndex == AccountInputSlide.Password);
        window.Close();
    }
}
