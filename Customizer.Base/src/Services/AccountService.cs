using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Amazon.CognitoIdentityProvider.Model;
using Customizer.Models;
using Licensing;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Customizer.Services;

/// <summary>
/// Sign-in state of the user and the simulator licence state, over <see cref="Cognito"/> and <see cref="ApiService"/>.
/// </summary>
public class AccountService : IEnableLogger
{
    private const string Region = "us-east-1";
    private const string PoolId = "us-east-1_Customizer";
    private const string ClientId = "customizer-desktop";
    private const string AppLicenseId = "customizer-simulator";

    /// <summary>
    /// A licence ending within this window is reported as expiring.
    /// </summary>
    private static readonly TimeSpan ExpiringWindow = TimeSpan.FromDays(14);

    private readonly Cognito _cognito = new(Region, PoolId, ClientId, AppLicenseId);
    private readonly BehaviorSubject<bool> _isLoggedIn = new(false);
    private readonly BehaviorSubject<bool> _isLicenseValidating = new(false);
    private readonly BehaviorSubject<bool> _isOffline = new(false);
    private readonly BehaviorSubject<LicenseState> _simulatorLicenseState = new(LicenseState.Inactive);

    public IObservable<bool> IsLoggedIn => _isLoggedIn;

    public IObservable<bool> IsLicenseValidating => _isLicenseValidating;

    public IObservable<bool> IsOffline => _isOffline;

    public IObservable<LicenseState> SimulatorLicenseState => _simulatorLicenseState;

    /// <summary>
    /// The same state as properties, for WhenAnyValue.
    /// </summary>
    public AccountDataModel AccountData { get; } = new();

    /// <summary>
    /// Attributes of the signed in user (name, email, sub when online).
    /// </summary>
    public Dictionary<string, string> CurrentUserAttributes { get; private set; } = new();

    /// <summary>
    /// Time tracking epoch of the last failed attempt to reach the licence server.
    /// </summary>
    public long LastOfflineUpdateAttempt { get; set; }

    /// <summary>
    /// How long to go without asking the licence server.
    /// </summary>
    public TimeSpan PollServerForLicenseDuration { get; } = TimeSpan.FromHours(1);

    /// <summary>
    /// Set when the last sign in failed because the account is not verified yet.
    /// </summary>
    public bool UserIsNotConfirmed { get; set; }

    /// <summary>
    /// Message of the last failed call.
    /// </summary>
    public string ErrorMessage { get; private set; } = string.Empty;

    public void SetIsLoggedIn(bool loggedIn)
    {
        AccountData.IsLoggedIn = loggedIn;
        _isLoggedIn.OnNext(loggedIn);
    }

    public void SetIsLicenseValidating(bool validating) => _isLicenseValidating.OnNext(validating);

    public void SetIsOffline(bool offline) => _isOffline.OnNext(offline);

    /// <summary>
    /// Signs in again with the stored user's refresh token. Offline, the stored user stays signed in.
    /// </summary>
    public async Task<bool> Init()
    {
        if (Licensing.Helpers.ActiveUserModel is not { } user)
            return false;

        try
        {
            var freshUser = await _cognito.LoginWithTokensAsync(user);
            if (freshUser is null)
                return false;

            Licensing.Helpers.ActiveUserModel = freshUser;
            CurrentUserAttributes = await _cognito.GetUserAttributes() ?? new Dictionary<string, string>();
            return true;
        }
        catch (HttpRequestException e)
        {
            // No connection: keep the stored user; without "sub" the caller marks the session offline.
            this.Log().Warn(e, "Could not reach the sign-in service, continuing offline.");
            CurrentUserAttributes = new Dictionary<string, string> { ["name"] = user.Name, ["email"] = user.Email };
            return true;
        }
        catch (Exception e)
        {
            ErrorMessage = e.Message;
            this.Log().Warn(e, "Signing in with the stored user failed.");
            return false;
        }
    }

    public Task<bool> LoginWithCredentials(string email, string password) => Call(async () =>
    {
        var user = await _cognito.LoginAsync(email, password);
        if (user is null)
        {
            ErrorMessage = "Incorrect username or password.";
            return false;
        }

        Licensing.Helpers.ActiveUserModel = user;
        CurrentUserAttributes = await _cognito.GetUserAttributes() ?? new Dictionary<string, string>();
        SetIsOffline(false);

        // The time of this login, against which a backdated clock is caught; the licence is read on the next check.
        var now = await Licensing.Helpers.GetNetworkUTCEpochTime();
        Licensing.Helpers.ActiveSystemModel.LastLoginEpoch = now;
        Licensing.Helpers.ActiveSystemModel.UpdateTracking(now);
        return true;
    });

    public Task<bool> ForgotPassword(string email) => Call(() => _cognito.ForgotPasswordAsync(email));

    public Task<bool> UpdateNewPassword(string email, string code, string newPassword) =>
        Call(() => _cognito.UpdatePasswordAsync(email, code, newPassword));

    public Task<bool> CreateAccount(string email, string password, string name) =>
        Call(() => _cognito.SignUpAsync(email, password,
            new Dictionary<string, string> { ["name"] = name, ["email"] = email }));

    public Task<bool> VerifyAccount(string email, string code) => Call(() => _cognito.VerifySignUpAsync(email, code));

    public Task<bool> ResendSignUpCode(string email) => Call(() => _cognito.ResendConfirmationCode(email));

    /// <summary>
    /// Fetches the user's licence from the licence server into the active system model.
    /// </summary>
    /// <returns>False when the server could not be asked.</returns>
    public async Task<bool> RefreshActiveLicense()
    {
        if (Licensing.Helpers.ActiveUserModel is not { } user)
            return false;

        try
        {
            Licensing.Helpers.ActiveSystemModel.License = await ApiService.GetAsync(user);
            Licensing.Helpers.ActiveSystemModel.LastOnlineEpoch = await Licensing.Helpers.GetNetworkUTCEpochTime();
            SetIsOffline(false);
            return true;
        }
        catch (HttpRequestException e) when (e.StatusCode is not null)
        {
            // The server answered: this user has no licence for the simulator.
            this.Log().Warn(e, "The licence server refused the licence request.");
            Licensing.Helpers.ActiveSystemModel.License = null;
            SetIsOffline(false);
            return true;
        }
        catch (Exception e)
        {
            ErrorMessage = e.Message;
            this.Log().Warn(e, "Could not reach the licence server.");
            SetIsOffline(true);
            return false;
        }
    }

    /// <summary>
    /// Works out the simulator licence state at <paramref name="epochTime"/> (UTC seconds).
    /// </summary>
    public void RefreshLicenseStatuses(long epochTime)
    {
        var license = Licensing.Helpers.ActiveSystemModel.License;

        LicenseState state;
        if (!AccountData.IsLoggedIn)
            state = LicenseState.Inactive;
        else if (license is null)
            // Refused by the licence server, or never read while it can't be reached.
            state = _isOffline.Value ? LicenseState.Failed : LicenseState.Inactive;
        else if (!license.IsActive || epochTime >= license.ExpirationEpoch)
            state = LicenseState.Inactive;
        else if (license.ExpirationEpoch - epochTime <= (long)ExpiringWindow.TotalSeconds)
            state = LicenseState.Expiring;
        else
            state = LicenseState.Valid;

        AccountData.LicenseActivationState = state;
        _simulatorLicenseState.OnNext(state);
        SetIsLicenseValidating(false);
    }

    private Task<bool> Call(Func<Task> action) => Call(async () =>
    {
        await action();
        return true;
    });

    private async Task<bool> Call(Func<Task<bool>> action)
    {
        try
        {
            ErrorMessage = string.Empty;
            return await action();
        }
        catch (Exception e)
        {
            UserIsNotConfirmed = e is UserNotConfirmedException;
            ErrorMessage = e.Message;
            this.Log().Warn(e, "Account request failed.");
            return false;
        }
    }
}

/// <summary>
/// Sign-in and licence state of <see cref="AccountService"/>.
/// </summary>
public class AccountDataModel : ReactiveObject
{
    [Reactive] public bool IsLoggedIn { get; set; }

    [Reactive] public LicenseState LicenseActivationState { get; set; } = LicenseState.Inactive;
}
