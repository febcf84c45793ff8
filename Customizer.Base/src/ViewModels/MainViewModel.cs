using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using FluentAvalonia.UI.Windowing;
using Licensing;
using Customizer.Models;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Customizer.Services;
using Customizer.ViewModels.Account;
using Splat;

namespace Customizer.ViewModels;

using Helpers = Licensing.Helpers; // Customizer.Helpers would hide Licensing.Helpers here

public sealed class MainViewModel : RoutingViewModelBase
{
    #region Private Members

    private readonly AccountService _accountService;
    private readonly ObservableAsPropertyHelper<bool> loggedIn;
    private readonly ObservableAsPropertyHelper<bool> isLicenseValidating;
    private readonly ObservableAsPropertyHelper<bool> isOffline;
    private readonly ObservableAsPropertyHelper<LicenseState> simulatorLicenseState;

    #endregion

    #region Public Parameters

    public bool LoggedIn => loggedIn.Value;
    public bool IsLicenseValidating => isLicenseValidating.Value;
    public bool IsOffline => isOffline.Value;
    public LicenseState SimulatorLicenseState => simulatorLicenseState.Value;

    #endregion

    #region Reactive Parameters

    [Reactive] public bool IsAccountBusy { get; private set; }
    [Reactive] public string AccountName { get; private set; }
    [Reactive] public string AccountEmail { get; private set; }

    #endregion

    #region Commands

    public ReactiveCommand<Unit, Unit> LoginCommand { get; private set; }
    public ReactiveCommand<Unit, Unit> SignOutCommand { get; private set; }

    #endregion

    #region ViewModel Constructor

    public MainViewModel() : base("Main")
    {
        AccountName = "Not signed in";
        AccountEmail = string.Empty;

        _accountService = Locator.Current.GetService<AccountService>();

        // let the account service handle licensing logic updates on a timer.
        loggedIn = _accountService.IsLoggedIn.ToProperty(this, x => x.LoggedIn);
        isLicenseValidating = _accountService.IsLicenseValidating.ToProperty(this, x => x.IsLicenseValidating);
        isOffline = _accountService.IsOffline.ToProperty(this, x => x.IsOffline);
        simulatorLicenseState = _accountService.SimulatorLicenseState.ToProperty(this, x => x.SimulatorLicenseState);

        this.WhenActivated(d =>
        {
            // start our activation timers
            Observable.Interval(TimeSpan.FromSeconds(30))
                .ObserveOn(MainThreadScheduler)
                .Subscribe(async x =>
                {
                    // skip checking the license if we are trying to log in or out.
                    if (IsAccountBusy) return;
                    await UpdateLicenseStatus();
                })
                .DisposeWith(d);

            // declare the login command. Only allow it to be executed if we are not logged in and the system isn't busy.
            LoginCommand = ReactiveCommand.CreateFromTask(async () =>
                {
                    IsAccountBusy = true;

                    // show the login dialog
                    await ShowLogin.Handle(new LoginViewModel());
                    this.Log().Info("Login dialog was closed.");

                    // set the account attributes
                    if (LoggedIn)
                    {
                        this.Log().Info("Logged in successfully.");
                        AccountName = _accountService.CurrentUserAttributes["name"];
                        AccountEmail = _accountService.CurrentUserAttributes["email"];
                    }
                    else
                    {
                        // we could be offline and just didn't want to log in.
                        this.Log().Info("Did not log in.");
                        AccountName = "Not signed in";
                        AccountEmail = string.Empty;
                    }

                    _accountService.SetIsLicenseValidating(false);

                    // if we are logged in, we will want to validate the license and assign it to this user.
                    if (LoggedIn)
                        await ValidateLogin();
                        
                    IsAccountBusy = false;
                },
                this.WhenAnyValue(
                    x => x.LoggedIn,
                    x => x.IsAccountBusy,
                    (isLoggedIn, busy) => isLoggedIn == false && busy == false)).DisposeWith(d);

            // declare the sign out command. Only allow it to be executed if we are logged in and the system isn't busy.
            SignOutCommand = ReactiveCommand.CreateFromTask(async () =>
                {
                    // we shouldn't get to this point if not logged in -- just up and return.
                    if (LoggedIn == false) return;
                    IsAccountBusy = true;

                    // stop the license from validating. The background process already does this at this point, but it could have
                    // Overwritten the active license system model if it was in the middle of refreshing it.
                    await Task.Run(async () =>
                    {
                        while (IsLicenseValidating)
                        {
                            await Task.Delay(50);
                        }
                    });
                    _accountService.SetIsLicenseValidating(true);

                    // clean the cache
                    Helpers.CleanCache();

                    // forget the user on logout
                    Helpers.ForgetCurrentUser();

                    // set the IsLoggedIn to false.
                    _accountService.SetIsLoggedIn(false);

                    // reset the license statuses
                    var epochTime = await Helpers.GetNetworkUTCEpochTime();
                    _accountService.RefreshLicenseStatuses(epochTime);

                    AccountName = "Not signed in";
                    AccountEmail = string.Empty;

                    IsAccountBusy = false;
                },
                this.WhenAnyValue(
                    x => x.LoggedIn,
                    x => x.IsAccountBusy,
                    (isLoggedIn, busy) => isLoggedIn && busy == false)).DisposeWith(d);
        });
    }

    #endregion

    #region Private Functions

    private async Task ValidateLogin()
    {
        // UpdateLicenseStatus should find and activate the correct license for this user.
        await UpdateLicenseStatus();

        // if we can find a license, the user stays logged in. It won't find a license if the user has none, so it should log themselves out again.
        if (LoggedIn)
        {
            await Helpers.SaveData();
        }
    }

    private async Task UpdateLicenseStatus()
    {
        // skip checking if we are logging in or not logged in.
        if (LoggedIn == false || IsLicenseValidating) return;
        _accountService.SetIsLicenseValidating(true);

        var requireUpdateDueToLastOnlineTimeout = Helpers.ActiveSystemModel.TimeTrackingEpoch > Helpers.ActiveSystemModel.LastOnlineEpoch && IsOffline == false;
        var requireUpdateDueToLastOfflineTimeout = Helpers.ActiveSystemModel.TimeTrackingEpoch > _accountService.LastOfflineUpdateAttempt && IsOffline;

        if (requireUpdateDueToLastOnlineTimeout || requireUpdateDueToLastOfflineTimeout)
        {
            var timeSinceLastCheck = IsOffline
                ? Helpers.ActiveSystemModel.TimeTrackingEpoch - _accountService.LastOfflineUpdateAttempt
                : Helpers.ActiveSystemModel.TimeTrackingEpoch - Helpers.ActiveSystemModel.LastOnlineEpoch;

            // only check for online license updates if it's been longer than the offline window to minimize network requests.
            var checkForOnlineUpdate = TimeSpan.FromSeconds(timeSinceLastCheck) > _accountService.PollServerForLicenseDuration;

            if (checkForOnlineUpdate)
            {
                var success = await Task.Run(async () =>
                {
                    return await Task.FromResult(await _accountService.RefreshActiveLicense());
                });

                // we never reset LastOnlineEpoch if we check, but don't successfully retrieve any online change to the SystemModel.
                if (!success)
                {                    
                    _accountService.LastOfflineUpdateAttempt = Helpers.ActiveSystemModel.TimeTrackingEpoch;
                    this.Log().Warn("Failed to refresh the license from the server.");
                }
                else
                {
                    this.Log().Info("Successfully refreshed the license from the server.");
                }
            }
        }

        // get the network time
        var networkTime = await Helpers.GetNetworkUTCEpochTime();

        // check if the system has been sitting offline significantly long enough to clear out the active system.
        // logout the user if we detect a time discrepancy.
        if (networkTime < Helpers.ActiveSystemModel.LastOnlineEpoch   // we somehow don't have a recent network time. 
            || networkTime < Helpers.ActiveSystemModel.LastLoginEpoch // someone backdated this machine's system time since login
            || networkTime < Helpers.ActiveSystemModel.TimeTrackingEpoch) // someone backdated this machine's system time
        {
            this.Log().Warn("Logging out of active user due to time discrepancy.");

            // clean the cache
            Helpers.CleanCache();

            // forget the user on logout
            Helpers.ForgetCurrentUser();

            // set the IsLoggedIn to false.
            _accountService.SetIsLoggedIn(false);

            // reset the license statuses
            _accountService.RefreshLicenseStatuses(networkTime);

            return;
        }

        Helpers.ActiveSystemModel.UpdateTracking(networkTime);

        // get the latest status updates from the active system model.
        _accountService.RefreshLicenseStatuses(networkTime);
    }

    #endregion
}
