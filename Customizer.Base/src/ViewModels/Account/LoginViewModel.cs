/*
 * Runs the login window's sign-in, account-creation, account-verification and password-reset flows
 * by moving between slides: MasterTransitionIndex picks the page, and the SignIn and CreateAccount
 * indices pick the step inside their pages. The commands are built when the view activates. Most
 * of them show the progress slide on the main thread, call AccountService on the thread pool, then
 * queue a handler that either closes the view or fills in the message slide and records in
 * _messageSlideAfterCloseIndex where FinishMessageCommand should go next. IsBusy is the shared
 * lock: every command is enabled only while it is false. At construction, Initialize tries to
 * restore a stored session, and any successful sign-in ends by pushing a value through
 * RequestClose.
 */
using Avalonia.Media;
using System.Threading.Tasks;
using ReactiveUI;
using System.Reactive.Disposables;
using FluentAvalonia.UI.Controls;
using System.Reactive;
using ReactiveUI.Fody.Helpers;
using System.Reactive.Subjects;
using System;
using System.Linq;
using System.Reactive.Concurrency;
using Splat;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Customizer.Services;
using Customizer.Models;

#nullable enable

namespace Customizer.ViewModels.Account
{
    /// <summary>
    /// Houses bindings and logic for the login page.
    /// </summary>
    public sealed class LoginViewModel : ViewModelBase
    {
        // Services to reference
        private readonly AccountService _accountService;

        // What to do once we close the error message
        private MasterSlide _messageSlideAfterCloseIndex;

        // Icons to use when opening message slide
        private static readonly FAFontIconSource _errorIconSource = new()
        {
            FontFamily = new("avares://FluentAvalonia/Fonts#Symbols"),
            Glyph = "\uE783",
            Foreground = new SolidColorBrush(Colors.Red)
        };
        /// <summary>
        /// Green accept icon shown with success messages. Like the error icon above, it is static,
        /// so every instance of the view model shares the same icon source objects.
        /// </summary>
        private static readonly FASymbolIconSource _checkIconSource = new() 
        { 
            Symbol = FluentAvalonia.UI.Controls.FASymbol.Accept,
            Foreground = new SolidColorBrush(Colors.Green)
        };

        /// <summary>
        /// Only this class can push to the subject; outside code gets the read-only RequestClose
        /// view of it. Close emits one Unit here when sign-in finishes.
        /// </summary>
        private readonly Subject<Unit> _requestClose = new();

        /// <summary>
        /// Each access builds a new WhenAnyValue observable, so each command gets its own
        /// subscription. It emits the current negated IsBusy straight away and again on every
        /// change, which disables every command while an operation runs.
        /// </summary>
        private IObservable<bool> IsNotBusyObservable =>
            this.WhenAnyValue(vm => vm.IsBusy, busy => !busy);

        /// <summary>
        /// Blocks all user input while busy.
        /// </summary>
        [Reactive]
        public bool IsBusy { get; set; }


        /// <summary>
        /// Output command for requesting the view to close.
        /// </summary>
        public IObservable<Unit> RequestClose => _requestClose;

        /// <summary>
        /// Controls the index of the master slide.
        /// </summary>
        [Reactive]
        public MasterSlide MasterTransitionIndex { get; private set; }

        /// <summary>
        /// Controls the index of the sign in slide.
        /// </summary>
        [Reactive]
        public AccountInputSlide SignInTransitionIndex { get; private set; }

        /// <summary>
        /// Controls the index of the create account slide.
        /// </summary>
        [Reactive]
        public AccountInputSlide CreateAccountTransitionIndex { get; private set; }

        /// <summary>
        /// Contents of the loading/progress page
        /// </summary>
        [Reactive]
        public string LoadingPageContent { get; private set; } = "Loading, please wait...";

        /// <summary>
        /// Shows the error message.
        /// </summary>
        [Reactive]
        public string MessageSlideContent { get; private set; }

        /// <summary>
        /// Displays an icon with the message
        /// </summary>
        [Reactive]
        public FAIconSource? MessageSlideIcon { get; private set; }

        /// <summary>
        /// User account for creating account.
        /// </summary>
        [Reactive]
        public UserAccountModel CreateAccountModel { get; private set; }

        /// <summary>
        /// User account for signing in.
        /// </summary>
        [Reactive]
        public UserAccountModel SignInAccountModel { get; private set; }

        /// <summary>
        /// User account for resetting password.
        /// </summary>
        [Reactive]
        public ForgotPasswordModel ForgotPasswordModel { get; private set; }


        /// <summary>
        /// Command used for changing which slide from the master slide is shown.
        /// </summary>
        public ReactiveCommand<MasterSlide, Unit> ChangeMasterSlideIndex { get; private set; }

        /// <summary>
        /// Command used for changing which sign in slide is shown.
        /// </summary>
        public ReactiveCommand<AccountInputSlide, Unit> ChangeSignInSlideIndex { get; private set; }

        /// <summary>
        /// Command used for changing which account create slide is shown.
        /// </summary>
        public ReactiveCommand<AccountInputSlide, Unit> ChangeCreateSlideIndex { get; private set; }

        /// <summary>
        /// Command used user is attempting to sign in.
        /// </summary>
        public ReactiveCommand<Unit, Unit> SignInManuallyCommand { get; private set; }

        /// <summary>
        /// Command used when user closes the message popup.
        /// </summary>
        public ReactiveCommand<Unit, Unit> FinishMessageCommand { get; private set; }

        /// <summary>
        /// Command used when the user wants to reset their password.
        /// </summary>
        public ReactiveCommand<Unit, Unit> ForgotPasswordCommand { get; private set; }

        /// <summary>
        /// Command used to determine if new password will work.
        /// </summary>
        public ReactiveCommand<Unit, Unit> TryUpdatePasswordCommand { get; private set; }

        /// <summary>
        /// Command used when user cancels password reset.
        /// </summary>
        public ReactiveCommand<Unit, Unit> CancelForgotPasswordCommand { get; private set; }

        /// <summary>
        /// Command used when the user wants to create an account.
        /// </summary>
        public ReactiveCommand<Unit, Unit> CreateAccountCommand { get; private set; }

        /// <summary>
        /// Command used when the user has provided code to verify account creation.
        /// </summary>
        public ReactiveCommand<Unit, Unit> VerifyCreateAccountCommand { get; private set; }

        /// <summary>
        /// Command used to resend verification code to user since they did not get one the first time.
        /// </summary>
        public ReactiveCommand<Unit, Unit> ResendCreateCodeCommand { get; private set; }

        /// <summary>
        /// Command used to resend verification code to user since they did not get one the first time.
        /// </summary>
        public ReactiveCommand<Unit, Unit> ResendSignInCodeCommand { get; private set; }

        /// <summary>
        /// Command used to verify user in cognito if their account is not confirmed but they know their password.
        /// </summary>
        public ReactiveCommand<Unit, Unit> VerifySignInAccountCommand { get; private set; }

        /// <summary>
        /// Sets the starting state, looks up the account service, and registers command creation
        /// for activation time. It then starts the stored-session check in Initialize.
        /// </summary>
        public LoginViewModel() : base("Login")
        {
            // Starts busy so every command stays disabled until Initialize decides whether to show
            // the sign-in form. Only Initialize's failure branch or a command finishing clears
            // this.
            IsBusy = true;

            // The progress slide stays up while the stored session is checked, with
            // LoadingPageContent showing its default text.
            MasterTransitionIndex = MasterSlide.Progress;

            // Creation and sign-in use separate model instances, so text entered in one form never
            // shows up in the other.
            CreateAccountModel = new UserAccountModel(true);
            SignInAccountModel = new UserAccountModel(false);
            // Holds the code and new password for a reset. The email for a reset comes from
            // SignInAccountModel, not from this model.
            ForgotPasswordModel = new ForgotPasswordModel();

            IsBusy = true;

            // The message slide starts empty with the error icon; every handler that shows the
            // message slide sets both values again before switching to it.
            MessageSlideContent = string.Empty;
            MessageSlideIcon = _errorIconSource;

            // Resolved through Splat's service locator, which can return null when no
            // AccountService is registered; Initialize checks for that before using it.
            _accountService = Locator.Current.GetService<AccountService>();

            // The commands are created only when the view activates and are disposed when it
            // deactivates through DisposeWith(d), so the command properties are null until the
            // first activation.
            this.WhenActivated(d =>
            {
                #region Slide Management
                // Used by the view to jump between top-level pages. Entering SignIn or
                // CreateAccount clears that form and starts it again at the Email step, so stale
                // passwords or codes don't stay on screen.
                ChangeMasterSlideIndex = ReactiveCommand.Create<MasterSlide>(slide =>
                {
                    IsBusy = true;

                    switch (slide)
                    {
                        case MasterSlide.SignIn:
                            // Entering sign-in wipes the secrets but keeps whatever WipeSecrets
                            // leaves, so an email copied in after account verification can
                            // survive.
                            SignInAccountModel.WipeSecrets();
                            SignInTransitionIndex = AccountInputSlide.Email;
                            break;
                        case MasterSlide.CreateAccount:
                            // Create-account gets a full Reset, unlike sign-in, so every field of
                            // that form starts empty.
                            CreateAccountModel.Reset();
                            CreateAccountTransitionIndex = AccountInputSlide.Email;
                            break;
                        // These pages need no form reset; the switch only sets the index below.
                        case MasterSlide.Progress:
                        case MasterSlide.Message:
                        case MasterSlide.ForgotPassword:
                        default:
                            break;
                    }

                    // Assigned after the reset so the page appears with its fields already
                    // cleared.
                    MasterTransitionIndex = slide;

                    IsBusy = false;
                }, IsNotBusyObservable).DisposeWith(d);

                // Moves between steps of the create-account page without touching the model, so
                // entered values stay when going back.
                ChangeCreateSlideIndex = ReactiveCommand.Create<AccountInputSlide>(slide =>
                {
                    IsBusy = true;

                    CreateAccountTransitionIndex = slide;

                    IsBusy = false;
                }, IsNotBusyObservable).DisposeWith(d);

                // Same as above for the sign-in page's steps.
                ChangeSignInSlideIndex = ReactiveCommand.Create<AccountInputSlide>(slide =>
                {
                    IsBusy = true;

                    SignInTransitionIndex = slide;

                    IsBusy = false;
                }, IsNotBusyObservable).DisposeWith(d);
                #endregion

                #region Signin
                // Shows the progress slide, checks the credentials on the thread pool, waits one
                // second, then closes the view, opens the verify step, or shows the service's
                // error. IsBusy is set on the main thread at the start and queued back to false at
                // the end.
                SignInManuallyCommand = ReactiveCommand.CreateFromTask(async () =>
                {
                    // Bound properties are changed only on MainThreadScheduler. This block is
                    // queued rather than run inline, so the progress slide appears once the main
                    // thread handles it.
                    Scheduler.Schedule(MainThreadScheduler, () =>
                    {
                        IsBusy = true;

                        LoadingPageContent = "Signing in...";
                        MasterTransitionIndex = MasterSlide.Progress;
                    });

                    // The email and password are read from SignInAccountModel when the pool thread
                    // runs, and the service's bool result is awaited here.
                    var loggedIn = await Task.Run(async () => { return await Task.FromResult(await _accountService.LoginWithCredentials(SignInAccountModel.Email, SignInAccountModel.Password)); });

                    // The result is handled at least one second after the service call returns,
                    // even for a fast failure.
                    await Task.Delay(1000);

                    if (loggedIn)
                    {
                        // On success the service is marked logged in before Close, so anything
                        // reacting to RequestClose sees the logged-in state.
                        Scheduler.Schedule(MainThreadScheduler, () =>
                        {
                            _accountService.SetIsLoggedIn(true);

                            Close();
                        });
                    }
                    else
                    {
                        // A failed login for an account that exists but isn't confirmed is
                        // reported by this service flag rather than the result. It is cleared at
                        // once so a later attempt isn't treated the same way.
                        if (_accountService.UserIsNotConfirmed)
                        {
                            _accountService.UserIsNotConfirmed = false;

                            Scheduler.ScheduleAsync(MainThreadScheduler, async (s, ct) =>
                            {
                                _accountService.SetIsLoggedIn(false);

                                // The step is set before the page switch, so the sign-in page
                                // opens straight on the Verify step where the user can enter a
                                // code or ask for a new one.
                                SignInTransitionIndex = AccountInputSlide.Verify;

                                await Task.Delay(250);

                                MasterTransitionIndex = MasterSlide.SignIn;
                            });
                        }
                        else
                        {
                            Scheduler.ScheduleAsync(MainThreadScheduler, async (s, ct) =>
                            {
                                _accountService.SetIsLoggedIn(false);

                                SignInTransitionIndex = AccountInputSlide.Email;
                                // After the user dismisses the error, FinishMessageCommand goes
                                // back to sign-in. The Email step is set just above, so the form
                                // restarts there.
                                _messageSlideAfterCloseIndex = MasterSlide.SignIn;

                                MessageSlideContent = _accountService.ErrorMessage;
                                MessageSlideIcon = _errorIconSource;

                                await Task.Delay(250);

                                MasterTransitionIndex = MasterSlide.Message;
                            });
                        }
                    }

                    // Queued after the result handler. This is the only place this command clears
                    // IsBusy, so the commands unlock again after any outcome.
                    Scheduler.Schedule(MainThreadScheduler, () =>
                    {
                        IsBusy = false;
                    });
                }, IsNotBusyObservable).DisposeWith(d);
                #endregion

                #region Message Slide
                // Moves to whichever page the last result handler stored in
                // _messageSlideAfterCloseIndex. It sets the index directly instead of calling
                // ChangeMasterSlideIndex, so going back doesn't wipe or reset any model. For
                // example, after a failed account creation the user goes back to a create form
                // that still holds their input.
                FinishMessageCommand = ReactiveCommand.Create(() =>
                {
                    IsBusy = true;

                    MasterTransitionIndex = _messageSlideAfterCloseIndex;

                    IsBusy = false;
                }, IsNotBusyObservable).DisposeWith(d);
                #endregion

                #region Forgot Password
                // Starts a password reset for the email already typed on the sign-in page. On
                // success it shows the ForgotPassword page where the code and new password are
                // entered; on failure it shows the error and then returns to sign-in.
                ForgotPasswordCommand = ReactiveCommand.CreateFromTask(async () =>
                {
                    Scheduler.Schedule(MainThreadScheduler, () =>
                    {
                        IsBusy = true;

                        // The reset model is cleared on the main thread before the request, so a
                        // code from an earlier attempt doesn't carry over.
                        ForgotPasswordModel.Reset();

                        LoadingPageContent = "Please wait...";
                        MasterTransitionIndex = MasterSlide.Progress;
                    });

                    // Only SignInAccountModel.Email is sent; an empty email is passed to the
                    // service as it is.
                    var forgotPasswordSucceeded = await Task.Run(async () => { return await Task.FromResult(await _accountService.ForgotPassword(SignInAccountModel.Email)); });

                    if (forgotPasswordSucceeded)
                    {
                        Scheduler.Schedule(MainThreadScheduler, () =>
                        {
                            // The sign-in step goes back to Email now, so cancelling or finishing
                            // the reset later finds the sign-in page at its first step.
                            SignInTransitionIndex = AccountInputSlide.Email;

                            MasterTransitionIndex = MasterSlide.ForgotPassword;
                        });
                    }
                    else
                    {
                        Scheduler.ScheduleAsync(MainThreadScheduler, async (s, ct) =>
                        {
                            SignInTransitionIndex = AccountInputSlide.Email;

                            _messageSlideAfterCloseIndex = MasterSlide.SignIn;

                            MessageSlideIcon = _errorIconSource;
                            MessageSlideContent = _accountService.ErrorMessage;

                            await Task.Delay(250);

                            MasterTransitionIndex = MasterSlide.Message;
                        });
                    }

                    Scheduler.Schedule(MainThreadScheduler, () =>
                    {
                        IsBusy = false;
                    });
                }, IsNotBusyObservable).DisposeWith(d);

                // Sends the sign-in email, the reset code and the new password to the service. On
                // failure the message slide returns to ForgotPassword with the entered code and
                // password kept. On success the reset model is cleared and the message returns to
                // sign-in.
                TryUpdatePasswordCommand = ReactiveCommand.CreateFromTask(async () =>
                {
                    Scheduler.Schedule(MainThreadScheduler, () =>
                    {
                        IsBusy = true;

                        LoadingPageContent = "Verifying password change...";
                        MasterTransitionIndex = MasterSlide.Progress;
                    });

                    var passwordUpdateSucceeded = await Task.Run(async () => { return await Task.FromResult(await _accountService.UpdateNewPassword(SignInAccountModel.Email, ForgotPasswordModel.Code, ForgotPasswordModel.NewPassword)); });

                    if (!passwordUpdateSucceeded)
                    {
                        Scheduler.ScheduleAsync(MainThreadScheduler, async (s, ct) =>
                        {
                            // Failure returns to the ForgotPassword page, not sign-in, so the user
                            // can fix the code or password and retry.
                            _messageSlideAfterCloseIndex = MasterSlide.ForgotPassword;

                            MessageSlideIcon = _errorIconSource;
                            MessageSlideContent = _accountService.ErrorMessage;

                            await Task.Delay(250);

                            MasterTransitionIndex = MasterSlide.Message;
                        });
                    }
                    else
                    {
                        Scheduler.ScheduleAsync(MainThreadScheduler, async (s, ct) =>
                        {
                            // Cleared only on success, so the new password isn't kept in memory
                            // after it has been accepted.
                            ForgotPasswordModel.Reset();

                            SignInTransitionIndex = AccountInputSlide.Email;

                            _messageSlideAfterCloseIndex = MasterSlide.SignIn;

                            MessageSlideIcon = _checkIconSource;
                            MessageSlideContent = "Password changed successfully!";

                            await Task.Delay(250);

                            MasterTransitionIndex = MasterSlide.Message;
                        });
                    }

                    Scheduler.Schedule(MainThreadScheduler, () =>
                    {
                        IsBusy = false;
                    });
                }, IsNotBusyObservable).DisposeWith(d);

                // Leaves the reset flow: resets the sign-in step, wipes sign-in secrets, shows the
                // sign-in page and clears the reset model. All of this runs on the calling thread
                // because the command is synchronous.
                CancelForgotPasswordCommand = ReactiveCommand.Create(() =>
                {
                    IsBusy = true;

                    SignInTransitionIndex = AccountInputSlide.Email;
                    SignInAccountModel.WipeSecrets();

                    MasterTransitionIndex = MasterSlide.SignIn;
                    ForgotPasswordModel.Reset();

                    IsBusy = false;
                }, IsNotBusyObservable).DisposeWith(d);
                #endregion

                #region Create Account
                // Registers a new account from CreateAccountModel's email, password and name. On
                // success it shows the create page's Verify step for the emailed code; on failure
                // it shows the error and then returns to the create page at its Email step.
                CreateAccountCommand = ReactiveCommand.CreateFromTask(async () =>
                {
                    Scheduler.Schedule(MainThreadScheduler, () =>
                    {
                        IsBusy = true;

                        LoadingPageContent = "Please wait...";
                        MasterTransitionIndex = MasterSlide.Progress;
                    });

                    var accountCreated = await Task.Run(async () => { return await Task.FromResult(await _accountService.CreateAccount(CreateAccountModel.Email, CreateAccountModel.Password, CreateAccountModel.Name)); });

                    if (accountCreated)
                    {
                        Scheduler.ScheduleAsync(MainThreadScheduler, async (s, ct) =>
                        {
                            SignInTransitionIndex = AccountInputSlide.Email;
                            // Verify is set before the page switch below, so the create page
                            // appears already on the code-entry step.
                            CreateAccountTransitionIndex = AccountInputSlide.Verify;

                            await Task.Delay(250);

                            MasterTransitionIndex = MasterSlide.CreateAccount;
                        });
                    }
                    else
                    {
                        Scheduler.ScheduleAsync(MainThreadScheduler, async (s, ct) =>
                        {
                            SignInTransitionIndex = AccountInputSlide.Email;
                            CreateAccountTransitionIndex = AccountInputSlide.Email;

                            // After the error is dismissed, FinishMessageCommand returns here
                            // without a reset, so the entered name, email and password stay in the
                            // form.
                            _messageSlideAfterCloseIndex = MasterSlide.CreateAccount;

                            MessageSlideIcon = _errorIconSource;
                            MessageSlideContent = _accountService.ErrorMessage;

                            await Task.Delay(250);

                            MasterTransitionIndex = MasterSlide.Message;
                        });
                    }

                    Scheduler.Schedule(MainThreadScheduler, () =>
                    {
                        IsBusy = false;
                    });
                }, IsNotBusyObservable).DisposeWith(d);

                // Confirms the new account with the code from CreateAccountModel. On success the
                // email is copied to the sign-in form and the create form is reset; on failure the
                // create page stays on its Verify step.
                VerifyCreateAccountCommand = ReactiveCommand.CreateFromTask(async () =>
                {
                    Scheduler.Schedule(MainThreadScheduler, () =>
                    {
                        IsBusy = true;

                        LoadingPageContent = "Please wait...";
                        MasterTransitionIndex = MasterSlide.Progress;
                    });

                    var verifySucceeded = await Task.Run(async () => { return await Task.FromResult(await _accountService.VerifyAccount(CreateAccountModel.Email, CreateAccountModel.VerifyCode)); });

                    if (verifySucceeded)
                    {
                        Scheduler.ScheduleAsync(MainThreadScheduler, async (s, ct) =>
                        {
                            // The sign-in secrets are wiped before the email is copied over, so
                            // the user lands on sign-in with the new email filled in and no old
                            // password.
                            SignInAccountModel.WipeSecrets();
                            SignInAccountModel.Email = CreateAccountModel.Email;

                            // Reset runs after the email is copied, because the copy reads
                            // CreateAccountModel.Email.
                            CreateAccountModel.Reset();

                            SignInTransitionIndex = AccountInputSlide.Email;
                            CreateAccountTransitionIndex = AccountInputSlide.Email;

                            _messageSlideAfterCloseIndex = MasterSlide.SignIn;

                            MessageSlideIcon = _checkIconSource;
                            MessageSlideContent = "Account has been successfully created!"; ;

                            await Task.Delay(250);

                            MasterTransitionIndex = MasterSlide.Message;
                        });
                    }
                    else
                    {
                        Scheduler.ScheduleAsync(MainThreadScheduler, async (s, ct) =>
                        {
                            SignInTransitionIndex = AccountInputSlide.Email;
                            // Failure keeps the Verify step so the user can retype the code, or
                            // ask for a new one through ResendCreateCodeCommand.
                            CreateAccountTransitionIndex = AccountInputSlide.Verify;

                            _messageSlideAfterCloseIndex = MasterSlide.CreateAccount;

                            MessageSlideIcon = _errorIconSource;
                            MessageSlideContent = _accountService.ErrorMessage;

                            await Task.Delay(250);

                            MasterTransitionIndex = MasterSlide.Message;
                        });
                    }

                    Scheduler.Schedule(MainThreadScheduler, () =>
                    {
                        IsBusy = false;
                    });

                }, IsNotBusyObservable).DisposeWith(d);

                // Asks the service to send a new sign-up code to the create-form email. Both
                // outcomes show a message and then return to the create page's Verify step; only
                // the icon and text differ.
                ResendCreateCodeCommand = ReactiveCommand.CreateFromTask(async () =>
                {
                    Scheduler.Schedule(MainThreadScheduler, () =>
                    {
                        IsBusy = true;

                        LoadingPageContent = "Sending new code...";
                        MasterTransitionIndex = MasterSlide.Progress;
                    });

                    var resendSucceeded = await Task.Run(async () => { return await Task.FromResult(await _accountService.ResendSignUpCode(CreateAccountModel.Email)); });

                    if (resendSucceeded)
                    {
                        Scheduler.ScheduleAsync(MainThreadScheduler, async (s, ct) =>
                        {
                            CreateAccountTransitionIndex = AccountInputSlide.Verify;

                            _messageSlideAfterCloseIndex = MasterSlide.CreateAccount;

                            MessageSlideIcon = _checkIconSource;
                            MessageSlideContent = "A new verification code has been sent.";

                            await Task.Delay(250);

                            MasterTransitionIndex = MasterSlide.Message;
                        });
                    }
                    else
                    {
                        Scheduler.ScheduleAsync(MainThreadScheduler, async (s, ct) =>
                        {
                            CreateAccountTransitionIndex = AccountInputSlide.Verify;

                            _messageSlideAfterCloseIndex = MasterSlide.CreateAccount;

                            MessageSlideIcon = _errorIconSource;
                            MessageSlideContent = _accountService.ErrorMessage;

                            await Task.Delay(250);

                            MasterTransitionIndex = MasterSlide.Message;
                        });
                    }

                    Scheduler.Schedule(MainThreadScheduler, () =>
                    {
                        IsBusy = false;
                    });

                }, IsNotBusyObservable).DisposeWith(d);

                // Same service call as the create-page resend, but for the sign-in email. It is
                // used when sign-in has found an account that isn't confirmed, and it returns to
                // the sign-in page's Verify step.
                ResendSignInCodeCommand = ReactiveCommand.CreateFromTask(async () =>
                {
                    Scheduler.Schedule(MainThreadScheduler, () =>
                    {
                        IsBusy = true;

                        LoadingPageContent = "Sending new code...";
                        MasterTransitionIndex = MasterSlide.Progress;
                    });

                    var resendSucceeded = await Task.Run(async () => { return await Task.FromResult(await _accountService.ResendSignUpCode(SignInAccountModel.Email)); });

                    if (resendSucceeded)
                    {
                        Scheduler.ScheduleAsync(MainThreadScheduler, async (s, ct) =>
                        {
                            SignInTransitionIndex = AccountInputSlide.Verify;

                            _messageSlideAfterCloseIndex = MasterSlide.SignIn;

                            MessageSlideIcon = _checkIconSource;
                            MessageSlideContent = "A new verification code has been sent.";

                            await Task.Delay(250);

                            MasterTransitionIndex = MasterSlide.Message;
                        });
                    }
                    else
                    {
                        Scheduler.ScheduleAsync(MainThreadScheduler, async (s, ct) =>
                        {
                            SignInTransitionIndex = AccountInputSlide.Verify;

                            _messageSlideAfterCloseIndex = MasterSlide.SignIn;

                            MessageSlideIcon = _errorIconSource;
                            MessageSlideContent = _accountService.ErrorMessage;

                            await Task.Delay(250);

                            MasterTransitionIndex = MasterSlide.Message;
                        });
                    }

                    Scheduler.Schedule(MainThreadScheduler, () =>
                    {
                        IsBusy = false;
                    });

                }, IsNotBusyObservable).DisposeWith(d);

                // Confirms an account that sign-in found unconfirmed, using the email and code
                // from SignInAccountModel. On success both forms are cleared and the user is sent
                // back to sign in with their password.
                VerifySignInAccountCommand = ReactiveCommand.CreateFromTask(async () =>
                {
                    Scheduler.Schedule(MainThreadScheduler, () =>
                    {
                        IsBusy = true;

                        LoadingPageContent = "Please wait...";
                        MasterTransitionIndex = MasterSlide.Progress;
                    });

                    var verifySucceeded = await Task.Run(async () => { return await Task.FromResult(await _accountService.VerifyAccount(SignInAccountModel.Email, SignInAccountModel.VerifyCode)); });

                    if (verifySucceeded)
                    {
                        Scheduler.ScheduleAsync(MainThreadScheduler, async (s, ct) =>
                        {
                            // Both models are cleared on success, so the user types the password
                            // again, and the create form is empty if it is opened next.
                            SignInAccountModel.WipeSecrets();
                            CreateAccountModel.Reset();

                            SignInTransitionIndex = AccountInputSlide.Email;
                            CreateAccountTransitionIndex = AccountInputSlide.Email;

                            _messageSlideAfterCloseIndex = MasterSlide.SignIn;

                            MessageSlideIcon = _checkIconSource;
                            MessageSlideContent = "Account has been verified successfully and can be used to sign in!";

                            await Task.Delay(250);

                            MasterTransitionIndex = MasterSlide.Message;
                        });
                    }
                    else
                    {
                        Scheduler.ScheduleAsync(MainThreadScheduler, async (s, ct) =>
                        {
                            // Failure keeps the Verify step and returns there after the message,
                            // so the user can retry the code.
                            SignInTransitionIndex = AccountInputSlide.Verify;

                            _messageSlideAfterCloseIndex = MasterSlide.SignIn;

                            MessageSlideIcon = _errorIconSource;
                            MessageSlideContent = _accountService.ErrorMessage;

                            await Task.Delay(250);

                            MasterTransitionIndex = MasterSlide.Message;
                        });
                    }

                    Scheduler.Schedule(MainThreadScheduler, () =>
                    {
                        IsBusy = false;
                    });
                }, IsNotBusyObservable).DisposeWith(d);
                #endregion
            });

            // Runs once per construction, whether or not the view has activated yet; the result is
            // handled through the main-thread scheduler.
            Initialize();
        }

        /// <summary>
        /// Tries to restore a session through the service's Init. If that succeeds, it greets the
        /// user, marks them logged in and closes the view. If it fails, it shows the sign-in page
        /// and clears IsBusy.
        /// </summary>
        private void Initialize()
        {
            // Without the service the view keeps the progress slide and IsBusy stays true, so no
            // command can run.
            if (_accountService == null)
            {
                return;
            }

            Scheduler.ScheduleAsync(MainThreadScheduler, async (s, ct) =>
            {
                // Attempt to authenticate
                if (await _accountService.Init())
                {
                    // The offline flag is set when the restored user attributes have no "sub"
                    // entry.
                    _accountService.SetIsOffline(!_accountService.CurrentUserAttributes.ContainsKey("sub"));

                    var name = String.Empty;
                    // Greets by the first non-blank word of the "name" attribute. For example, "
                    // First  Last" split on spaces with trimming gives "", "First", "", "Last", so
                    // the greeting uses "First".
                    if (_accountService.CurrentUserAttributes.ContainsKey("name") && !string.IsNullOrWhiteSpace(_accountService.CurrentUserAttributes["name"]))
                    {
                        var nameParts = _accountService.CurrentUserAttributes["name"].Split(' ', StringSplitOptions.TrimEntries);
                        if (nameParts.Any(x => !string.IsNullOrWhiteSpace(x)))
                        {
                            name = nameParts.First(x => !string.IsNullOrWhiteSpace(x));
                        }                        
                    }

                    // An empty result, such as a missing or blank name attribute, falls back to
                    // the greeting without a name.
                    if (!string.IsNullOrEmpty(name))
                    {
                        LoadingPageContent = $"Welcome, {name}! Please wait while we finish signing you in.";
                    }
                    else
                    {
                        LoadingPageContent = $"Welcome! Please wait while we finish signing you in.";
                    }

                    // The greeting is shown for a short pause before the window closes.
                    await Task.Delay(250);

                    _accountService.SetIsLoggedIn(true);

                    Close();
                }
                else
                {
                    SignInTransitionIndex = AccountInputSlide.Email;

                    // The delay uses the scheduler's cancellation token, so cancelling the
                    // scheduled work stops before the sign-in page is shown and before IsBusy is
                    // cleared.
                    await Task.Delay(500, ct);

                    MasterTransitionIndex = MasterSlide.SignIn;
                    // This is what first enables the commands after construction; the sign-in step
                    // was already set before the page switch above.
                    IsBusy = false;
                }
            });
        }

        /// <summary>
        /// Causes the view to close and open the next view.
        /// </summary>
        private void Close()
        {
            // The close signal is queued on the main thread, so RequestClose subscribers that open
            // the next view run on the UI thread even when Close is called from elsewhere.
            Scheduler.Schedule(MainThreadScheduler, () =>
            {
                _requestClose.OnNext(Unit.Default);
            });
        }
    }
}
