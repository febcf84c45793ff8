/*
 * Builds the account screen's behaviour in code: signing in, creating an account, resetting a
 * forgotten password, and a message slide and a loading slide. All wiring happens inside
 * WhenActivated, and every subscription is disposed together when the view deactivates. The view
 * model's IsBusy flag and its master and sub-slide indices drive which controls are enabled, and
 * which input gets focus after a slide change. Each input's validation subscription stores a
 * per-field flag. The click handlers check those flags before running a command: they either
 * advance with the command or clear IsBusy again and focus the first invalid field.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.Styling;
using Customizer.Models;
using Customizer.ViewModels.Account;
using FluentAvalonia.UI.Controls;
using ReactiveUI;
using ReactiveUI.Validation.Extensions;
using ReactiveUI.Validation.Formatters;
using Button = Avalonia.Controls.Button;
using Image = Avalonia.Controls.Image;

namespace Customizer.Views.Account;

public partial class LoginView : ViewBase<LoginViewModel>
{
    /// <summary>
    /// Sets every field-validity flag before the controls are created, then defers all bindings and
    /// subscriptions until activation, when ViewModel is available.
    /// </summary>
    public LoginView()
    {
        // The flags start as true, so a field counts as valid until its validation stream first
        // reports messages. A click that arrives before any validation emission proceeds without
        // an error being shown.
        _isSignInEmailValid = true;
        _isSignInPasswordValid = true;
        _isSignInVerifyCodeValid = true;
        _isCreateAccountNameValid = true;
        _isCreateAccountEmailValid = true;
        _isCreateAccountNewPasswordValid = true;
        _isCreateAccountConfirmPasswordValid = true;
        _isCreateAccountVerifyCodeValid = true;
        _isForgotNewPasswordValid = true;
        _isForgotConfirmPasswordValid = true;
        _isForgotVerifyCodeValid = true;
        // Must run before WhenActivated's callback uses the named controls, because those controls
        // are only populated once the markup is loaded.
        InitializeComponent();
        // Every subscription below is added to d, so deactivating the view tears all of them down,
        // and reactivating builds a fresh set against the current ViewModel.
        this.WhenActivated(d =>
        {
            // Re-picks the header image whenever the application's actual theme changes. It is
            // marshalled to the view model's main-thread scheduler because it assigns to a UI
            // control.
            Application.Current
                .WhenAnyValue(x => x.ActualThemeVariant)
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe(x =>
                {
                    //Get and display manufacturer logo image
                    if (x.Equals(ThemeVariant.Dark))
                    {
                        // The dark theme gets one logo asset, and every other variant, including
                        // custom variants, falls to the else branch. A new Bitmap is loaded from
                        // the embedded assets on each theme change.
                        HeaderImage.Source = new Bitmap(
                            AssetLoader.Open(new Uri("avares://Customizer.Base/Assets/MiviVo_Logo_Web_W.png")));
                    }
                    else
                    {
                        // Any theme variant that is not exactly Dark, including Light and Default,
                        // uses this second asset.
                        HeaderImage.Source = new Bitmap(
                            AssetLoader.Open(new Uri("avares://Customizer.Base/Assets/MiviVo_Logo_Web_B.png")));
                    }
                })
                .DisposeWith(d);

            // The enum value is cast straight to the master transitioner's SelectedIndex. This
            // means the numeric order of the MasterSlide values must match the order of the slides
            // in the transitioner.
            this.OneWayBind(ViewModel,
                    vm => vm.MasterTransitionIndex,
                    view => view.TransitionMaster.SelectedIndex,
                    val => (int)val)
                .DisposeWith(d);

            // Combines four view-model values, so the enabled state of every input and button is
            // recomputed whenever any one of them changes. Setting IsBusy to true therefore
            // disables every control in one pass, and clearing it re-enables only the controls on
            // the visible slide.
            ViewModel.WhenAnyValue(
                    vm => vm.IsBusy,
                    vm => vm.MasterTransitionIndex,
                    vm => vm.SignInTransitionIndex,
                    vm => vm.CreateAccountTransitionIndex)
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe(obs =>
                {
                    // Deconstructs the combined tuple in the order the four properties were listed
                    // in WhenAnyValue.
                    var (isBusy, masterTransitionIndex, signInTransitionIndex, createTransitionIndex) = obs;

                    //Entry has to be the slide for each and be in the right slide
                    SignInEmail.IsEnabled = isBusy == false && signInTransitionIndex == AccountInputSlide.Email &&
                                            masterTransitionIndex == MasterSlide.SignIn;
                    // For example, when not busy, on the SignIn master slide and on the Email
                    // sub-slide, only the email box and its Next button are enabled. Every
                    // password and verify control stays disabled, so hidden slides cannot take
                    // input.
                    SignInEmailNext.IsEnabled = isBusy == false && signInTransitionIndex == AccountInputSlide.Email &&
                                                masterTransitionIndex == MasterSlide.SignIn;
                    SignInPassword.IsEnabled = isBusy == false && signInTransitionIndex == AccountInputSlide.Password &&
                                               masterTransitionIndex == MasterSlide.SignIn;
                    SignInPassSlideBack.IsEnabled = isBusy == false &&
                                                    signInTransitionIndex == AccountInputSlide.Password &&
                                                    masterTransitionIndex == MasterSlide.SignIn;
                    SignInManuallyButton.IsEnabled = isBusy == false &&
                                                     signInTransitionIndex == AccountInputSlide.Password &&
                                                     masterTransitionIndex == MasterSlide.SignIn;
                    // The verify-step controls require the Verify sub-slide, so a code box cannot
                    // be typed into while the email or password slide is showing.
                    SignInVerifyCode.IsEnabled = isBusy == false && signInTransitionIndex == AccountInputSlide.Verify &&
                                                 masterTransitionIndex == MasterSlide.SignIn;
                    SignInVerifyCancelButton.IsEnabled = isBusy == false &&
                                                         signInTransitionIndex == AccountInputSlide.Verify &&
                                                         masterTransitionIndex == MasterSlide.SignIn;
                    SignInVerifySubmitButton.IsEnabled = isBusy == false &&
                                                         signInTransitionIndex == AccountInputSlide.Verify &&
                                                         masterTransitionIndex == MasterSlide.SignIn;

                    // Create Account
                    CreateAccountName.IsEnabled = isBusy == false &&
                                                  masterTransitionIndex == MasterSlide.CreateAccount &&
                                                  createTransitionIndex == AccountInputSlide.Email;
                    // Name and email share the Email sub-slide of the create-account transitioner.
                    // The master slide must also be CreateAccount, so a stale sub-index has no
                    // effect while another master slide is showing.
                    CreateAccountEmail.IsEnabled = isBusy == false &&
                                                   masterTransitionIndex == MasterSlide.CreateAccount &&
                                                   createTransitionIndex == AccountInputSlide.Email;
                    CreateAccountNext.IsEnabled = isBusy == false &&
                                                  masterTransitionIndex == MasterSlide.CreateAccount &&
                                                  createTransitionIndex == AccountInputSlide.Email;
                    CreateAccountNewPassword.IsEnabled = isBusy == false &&
                                                         masterTransitionIndex == MasterSlide.CreateAccount &&
                                                         createTransitionIndex == AccountInputSlide.Password;
                    CreateAccountConfirmNewPassword.IsEnabled = isBusy == false &&
                                                                masterTransitionIndex == MasterSlide.CreateAccount &&
                                                                createTransitionIndex == AccountInputSlide.Password;
                    CreateAccountPasswordSlideBack.IsEnabled = isBusy == false &&
                                                               masterTransitionIndex == MasterSlide.CreateAccount &&
                                                               createTransitionIndex == AccountInputSlide.Password;
                    CreateAccountPasswordSubmit.IsEnabled = isBusy == false &&
                                                            masterTransitionIndex == MasterSlide.CreateAccount &&
                                                            createTransitionIndex == AccountInputSlide.Password;
                    // The create-account verify controls depend on CreateAccountTransitionIndex,
                    // not the sign-in index. The two flows keep separate sub-slide positions.
                    CreateAccountVerifyCode.IsEnabled = isBusy == false &&
                                                        masterTransitionIndex == MasterSlide.CreateAccount &&
                                                        createTransitionIndex == AccountInputSlide.Verify;
                    CreateAccountVerifyCancelButton.IsEnabled = isBusy == false &&
                                                                masterTransitionIndex == MasterSlide.CreateAccount &&
                                                                createTransitionIndex == AccountInputSlide.Verify;
                    CreateAccountVerifySubmitButton.IsEnabled = isBusy == false &&
                                                                masterTransitionIndex == MasterSlide.CreateAccount &&
                                                                createTransitionIndex == AccountInputSlide.Verify;

                    // Forgot Password
                    ForgotPasswordVerifyCode.IsEnabled = isBusy == false &&
                                                         masterTransitionIndex == MasterSlide.ForgotPassword;
                    // The forgot-password controls have no sub-slide condition. They depend only
                    // on not being busy and on the master slide being ForgotPassword, because that
                    // flow is a single slide.
                    ForgotPasswordNewPassword.IsEnabled = isBusy == false &&
                                                          masterTransitionIndex == MasterSlide.ForgotPassword;
                    ForgotPasswordConfirmNewPassword.IsEnabled = isBusy == false &&
                                                                 masterTransitionIndex == MasterSlide.ForgotPassword;
                    ForgotPasswordSlideCancel.IsEnabled = isBusy == false &&
                                                          masterTransitionIndex == MasterSlide.ForgotPassword;
                    ForgotPasswordSubmit.IsEnabled = isBusy == false &&
                                                     masterTransitionIndex == MasterSlide.ForgotPassword;

                    //Message
                    MessageSlideOkButton.IsEnabled = isBusy == false && masterTransitionIndex == MasterSlide.Message;
                })
                .DisposeWith(d);

            //Focus views where needed
            Observable.FromEventPattern<SelectionChangedEventArgs>(TransitionMaster, "SelectionChanged")
                .Subscribe(async pattern =>
                {
                    // Skips the initial selection, where nothing was deselected, and skips any
                    // event raised without a view model. Focus only moves on a real change between
                    // master slides.
                    if (pattern.EventArgs.RemovedItems.Count <= 0 || ViewModel is null)
                    {
                        return;
                    }

                    // Picks the first input of whichever sub-slide is current inside the newly
                    // shown master slide. For example, switching to CreateAccount while its
                    // sub-index is Password focuses the new-password box.
                    switch (ViewModel.MasterTransitionIndex)
                    {
                        case MasterSlide.SignIn:
                            switch (ViewModel.SignInTransitionIndex)
                            {
                                case AccountInputSlide.Email:
                                    // Waits 250 ms before calling Focus rather than focusing
                                    // synchronously inside the SelectionChanged handler.
                                    await Task.Delay(250);
                                    SignInEmail.Focus();
                                    break;

                                case AccountInputSlide.Password:
                                    await Task.Delay(250);
                                    SignInPassword.Focus();
                                    break;

                                case AccountInputSlide.Verify:
                                    await Task.Delay(250);
                                    SignInVerifyCode.Focus();
                                    break;

                                default:
                                    break;
                            }

                            break;

                        case MasterSlide.CreateAccount:
                            switch (ViewModel.CreateAccountTransitionIndex)
                            {
                                case AccountInputSlide.Email:
                                    await Task.Delay(250);
                                    CreateAccountName.Focus();
                                    break;

                                case AccountInputSlide.Password:
                                    await Task.Delay(250);
                                    CreateAccountNewPassword.Focus();
                                    break;

                                case AccountInputSlide.Verify:
                                    await Task.Delay(250);
                                    CreateAccountVerifyCode.Focus();
                                    break;

                                default:
                                    break;
                            }

                            break;

                        // The forgot-password slide has one fixed entry point, so the code box
                        // always gets focus here. The Message slide and any other master slide
                        // fall to the default branch, which focuses nothing.
                        case MasterSlide.ForgotPassword:
                            await Task.Delay(250);
                            ForgotPasswordVerifyCode.Focus();
                            break;

                        default:
                            break;
                    }
                })
                .DisposeWith(d);

            // Handles sub-slide changes inside the sign-in flow. It clears the password and
            // focuses the right field, independently of the master-slide handler above.
            Observable.FromEventPattern<SelectionChangedEventArgs>(SignInTransitioner, "SelectionChanged")
                .Subscribe(async pattern =>
                {
                    if (ViewModel is null)
                    {
                        return;
                    }

                    // Arriving on the Password sub-slide always starts with an empty password.
                    // This holds whether the user came forward from email or returned there, so an
                    // old entry never carries over.
                    if (ViewModel.SignInTransitionIndex == AccountInputSlide.Password)
                    {
                        // Both sides are cleared. Clearing only the model could leave old text in
                        // the box, and clearing only the box could leave the old value in the
                        // model until the next TextChanged.
                        ViewModel.SignInAccountModel.Password = string.Empty;
                        SignInPassword.Text = string.Empty;
                    }

                    switch (ViewModel.SignInTransitionIndex)
                    {
                        case AccountInputSlide.Email:
                            // The delay applies only when nothing was deselected, which is the
                            // first selection. When returning to Email from another sub-slide,
                            // focus is set immediately.
                            if (pattern.EventArgs.RemovedItems.Count <= 0)
                            {
                                await Task.Delay(250);
                            }

                            SignInEmail.Focus();
                            break;

                        case AccountInputSlide.Password:
                            // The Verify sub-slide is not handled here and falls to the default
                            // branch. Its focus comes from the master-slide handler only when the
                            // master slide changes.
                            await Task.Delay(250);
                            SignInPassword.Focus();
                            break;

                        default:
                            break;
                    }
                })
                .DisposeWith(d);

            // As with the master index, the SignInTransitionIndex value is cast directly to a
            // slide position. The AccountInputSlide order must match the order of the sub-slides.
            this.OneWayBind(ViewModel,
                    vm => vm.SignInTransitionIndex,
                    view => view.SignInTransitioner.SelectedIndex,
                    val => (int)val)
                .DisposeWith(d);

            // SIGN IN EMAIL
            ////Validation
            this.WhenValidation(ViewModel.SignInAccountModel, vm => vm.Email)
                .Subscribe(x =>
                {
                    // Materialises the messages once, so they are not enumerated twice by Count,
                    // All and Join.
                    var result = x.ToList();

                    // A field is valid when there are no messages, or when every message is null
                    // or whitespace. For example, ["", " "] counts as valid, while ["Required"] is
                    // invalid.
                    _isSignInEmailValid = result.Count <= 0 || result.All(string.IsNullOrWhiteSpace);
                    // Several messages are shown one per line. For example, two messages "A" and
                    // "B" become "A\nB".
                    SignInEmailValidation.Text = _isSignInEmailValid
                        ? string.Empty
                        : string.Join("\n", result);
                    // The error text block is hidden whenever the field is valid, so an empty
                    // block takes no space.
                    SignInEmailValidation.IsVisible = _isSignInEmailValid == false;
                })
                .DisposeWith(d);

            //Input control text
            this.Bind(ViewModel,
                    vm => vm.SignInAccountModel.Email,
                    view => view.SignInEmail.Text,
                    Observable.FromEventPattern(SignInEmail, "TextChanged"))
                .DisposeWith(d);

            //Change to create account slide
            this.BindCommand(ViewModel,
                    vm => vm.ChangeMasterSlideIndex,
                    view => view.SignInNeedAccount,
                    Observable.Return(MasterSlide.CreateAccount))
                .DisposeWith(d);

            //Button
            Observable.FromEventPattern<RoutedEventArgs>(SignInEmailNext, "Click").ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe(pattern =>
                {
                    // The IsBusy check drops repeated clicks while a previous action is still
                    // pending. Setting IsBusy to true right after it also disables the controls
                    // through the enable subscription above.
                    if (ViewModel.IsBusy)
                    {
                        return;
                    }

                    // Busy is set before the validity check, so the invalid branch must clear it
                    // again. Without that, every control would stay disabled.
                    ViewModel.IsBusy = true;

                    // Only the stored flag from the last validation emission is checked.
                    // Validation is not re-run on click.
                    if (_isSignInEmailValid)
                    {
                        //Just change to the next slide
                        ViewModel.ChangeSignInSlideIndex.Execute(AccountInputSlide.Password).Subscribe();
                    }
                    else
                    {
                        //Focus on the invalid input
                        ViewModel.IsBusy = false;
                        // Focus goes back to the email box so the visible error can be corrected.
                        // The slide does not change.
                        SignInEmail.Focus();
                    }
                })
                .DisposeWith(d);

            // SIGN IN PASSWORD
            ////Display user email
            this.OneWayBind(ViewModel,
                    vm => vm.SignInAccountModel.Email,
                    view => view.SignInPassSlideHeader.Text)
                .DisposeWith(d);

            //Change back to email slide field to edit
            this.BindCommand(ViewModel,
                    vm => vm.ChangeSignInSlideIndex,
                    view => view.SignInPassSlideBack,
                    Observable.Return(AccountInputSlide.Email))
                .DisposeWith(d);

            // The same rule applies as for email: an empty or all-whitespace message list sets the
            // password flag to true and hides its error text.
            this.WhenValidation(ViewModel.SignInAccountModel, vm => vm.Password)
                .Subscribe(x =>
                {
                    var result = x.ToList();
                    _isSignInPasswordValid = result.Count <= 0 || result.All(string.IsNullOrWhiteSpace);
                    SignInPasswordValidation.Text = _isSignInPasswordValid
                        ? string.Empty
                        : string.Join("\n", result);
                    SignInPasswordValidation.IsVisible = _isSignInPasswordValid == false;
                })
                .DisposeWith(d);

            // The TextChanged event is passed as the signal for view-to-model updates. The model's
            // Password is written on each keystroke, so validation follows the text as it is
            // typed.
            this.Bind(ViewModel,
                    vm => vm.SignInAccountModel.Password,
                    view => view.SignInPassword.Text,
                    Observable.FromEventPattern(SignInPassword, "TextChanged"))
                .DisposeWith(d);

            // Forgot-password is a plain command binding with no busy or validity check in this
            // view. Any such guard would have to come from the command's own can-execute state.
            this.BindCommand(ViewModel,
                    vm => vm.ForgotPasswordCommand,
                    view => view.SignInForgotPasswordButton)
                .DisposeWith(d);

            // Validates only the stored password flag, then runs the manual sign-in command. The
            // subscription result is discarded, so nothing here waits for the command or clears
            // IsBusy after it finishes.
            Observable.FromEventPattern<RoutedEventArgs>(SignInManuallyButton, "Click").ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe(pattern =>
                {
                    if (ViewModel.IsBusy)
                    {
                        return;
                    }

                    ViewModel.IsBusy = true;

                    // When the password is valid, IsBusy stays true and the controls stay
                    // disabled. Any later clearing of IsBusy is left to the view model side.
                    if (_isSignInPasswordValid)
                    {
                        ViewModel.SignInManuallyCommand.Execute(Unit.Default).Subscribe();
                    }
                    else
                    {
                        // Busy is reset on the failure path only. The success path leaves it set.
                        ViewModel.IsBusy = false;
                        SignInPassword.Focus();
                    }
                })
                .DisposeWith(d);

            // SIGN IN VERIFICATION
            ////Display user email they verify against
            this.OneWayBind(ViewModel,
                    vm => vm.SignInAccountModel.Email,
                    view => view.SignInVerifySubHeader.Text,
                    val => $"A verification code has been sent to {val}.")
                .DisposeWith(d);

            ////Resend code
            this.BindCommand(ViewModel,
                    vm => vm.ResendSignInCodeCommand,
                    view => view.SignInVerifyResendButton)
                .DisposeWith(d);

            ////Validation and error handling
            ViewModel.SignInAccountModel.ValidationContext.ObserveFor((UserAccountModel vm) => vm.VerifyCode, true)
                .Select(states => states
                    .Select(state => SingleLineFormatter.Default.Format(state.Text))
                    .Where(msg => !string.IsNullOrEmpty(msg))
                )
                .Subscribe(x =>
                {
                    // Messages arrive already formatted into single lines by SingleLineFormatter.
                    // Empty strings were already removed, so the whitespace check below only drops
                    // whitespace-only messages.
                    var result = x.ToList();

                    // The verify code uses the model's ValidationContext directly instead of
                    // WhenValidation, but it sets its flag with the same rule: no remaining
                    // messages means valid.
                    _isSignInVerifyCodeValid = result.Count <= 0 || result.All(string.IsNullOrWhiteSpace);
                    SignInVerifyValidation.Text = _isSignInVerifyCodeValid
                        ? string.Empty
                        : string.Join("\n", result);
                    SignInVerifyValidation.IsVisible = _isSignInVerifyCodeValid == false;
                })
                .DisposeWith(d);

            ////Two factor code
            this.Bind(ViewModel,
                    vm => vm.SignInAccountModel.VerifyCode,
                    view => view.SignInVerifyCode.Text,
                    Observable.FromEventPattern(SignInVerifyCode, "TextChanged"))
                .DisposeWith(d);

            // Cancelling verification wipes the sign-in model's secrets and returns to the Email
            // sub-slide. It does not check the validity flags. The handler has no ObserveOn, so it
            // runs on the thread that raises Click.
            Observable.FromEventPattern(SignInVerifyCancelButton, "Click")
                .Subscribe(pattern =>
                {
                    if (ViewModel.IsBusy)
                    {
                        return;
                    }

                    ViewModel.IsBusy = true;
                    // Secrets are wiped before the slide changes, so the password slide opens
                    // without the earlier values.
                    ViewModel.SignInAccountModel.WipeSecrets();
                    ViewModel.ChangeSignInSlideIndex.Execute(AccountInputSlide.Email).Subscribe();
                })
                .DisposeWith(d);

            // Submits the verification code only when the last validation pass reported it valid.
            // Otherwise it clears IsBusy and refocuses the code box.
            Observable.FromEventPattern(SignInVerifySubmitButton, "Click")
                .Subscribe(pattern =>
                {
                    if (ViewModel.IsBusy)
                    {
                        return;
                    }

                    ViewModel.IsBusy = true;

                    // On success IsBusy is left set and the verify command is started. The result
                    // of its Execute call is only subscribed, not awaited.
                    if (_isSignInVerifyCodeValid)
                    {
                        ViewModel.VerifySignInAccountCommand.Execute(Unit.Default).Subscribe();
                    }
                    else
                    {
                        ViewModel.IsBusy = false;
                        SignInVerifyCode.Focus();
                    }
                })
                .DisposeWith(d);

            // CREATE ACCOUNT
            this.OneWayBind(ViewModel,
                    vm => vm.CreateAccountTransitionIndex,
                    view => view.CreateAccountTransitioner.SelectedIndex,
                    val => (int)val)
                .DisposeWith(d);

            //Change back to SignIn
            this.BindCommand(ViewModel,
                    vm => vm.ChangeMasterSlideIndex,
                    view => view.CreateAccountAlreadyHaveAccount,
                    Observable.Return(MasterSlide.SignIn))
                .DisposeWith(d);

            // CREATE ACCOUNT INFO
            this.WhenValidation(ViewModel.CreateAccountModel, model => model.Name)
                .Subscribe(x =>
                {
                    var result = x.ToList();

                    // The name flag follows the same rule as the other fields. It feeds the
                    // combined check in the Next handler below.
                    _isCreateAccountNameValid = result.Count <= 0 || result.All(string.IsNullOrWhiteSpace);

                    CreateAccountNameValidation.Text = _isCreateAccountNameValid
                        ? string.Empty
                        : string.Join("\n", result);
                    CreateAccountNameValidation.IsVisible = _isCreateAccountNameValid == false;
                })
                .DisposeWith(d);

            // The name text reaches the create-account model on every TextChanged, so name
            // validation updates as the user types.
            this.Bind(ViewModel,
                    vm => vm.CreateAccountModel.Name,
                    view => view.CreateAccountName.Text,
                    Observable.FromEventPattern(CreateAccountName, "TextChanged"))
                .DisposeWith(d);

            this.WhenValidation(ViewModel.CreateAccountModel, model => model.Email)
                .Subscribe(x =>
                {
                    var result = x.ToList();

                    _isCreateAccountEmailValid = result.Count <= 0 || result.All(string.IsNullOrWhiteSpace);

                    CreateAccountEmailValidation.Text = _isCreateAccountEmailValid
                        ? string.Empty
                        : string.Join("\n", result);
                    CreateAccountEmailValidation.IsVisible = _isCreateAccountEmailValid == false;
                })
                .DisposeWith(d);

            this.Bind(ViewModel,
                    vm => vm.CreateAccountModel.Email,
                    view => view.CreateAccountEmail.Text,
                    Observable.FromEventPattern(CreateAccountEmail, "TextChanged"))
                .DisposeWith(d);

            // Advancing to the password step needs both the name flag and the email flag to be
            // valid.
            Observable.FromEventPattern<RoutedEventArgs>(CreateAccountNext, "Click").ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe(pattern =>
                {
                    if (ViewModel.IsBusy)
                    {
                        return;
                    }

                    ViewModel.IsBusy = true;

                    // Both flags come from the latest validation emissions. For example, a valid
                    // name with an invalid email fails here and falls through to focus the email
                    // box.
                    if (_isCreateAccountNameValid && _isCreateAccountEmailValid)
                    {
                        ViewModel.ChangeCreateSlideIndex.Execute(AccountInputSlide.Password).Subscribe();
                    }
                    else
                    {
                        ViewModel.IsBusy = false;
                        // Focus goes to the first invalid field in on-screen order: name is
                        // checked before email. Only one field receives focus even if both are
                        // invalid.
                        if (_isCreateAccountNameValid == false)
                        {
                            CreateAccountName.Focus();
                        }
                        else if (_isCreateAccountEmailValid == false)
                        {
                            CreateAccountEmail.Focus();
                        }
                    }
                })
                .DisposeWith(d);

            // CREATE ACCOUNT PASSWORD
            this.OneWayBind(ViewModel,
                    vm => vm.CreateAccountModel.Email,
                    view => view.CreateAccountPasswordHeader.Text)
                .DisposeWith(d);

            // New-password validation for account creation. The Submit handler reads its flag
            // together with the confirm flag.
            this.WhenValidation(ViewModel.CreateAccountModel, model => model.Password)
                .Subscribe(x =>
                {
                    var result = x.ToList();
                    _isCreateAccountNewPasswordValid = result.Count <= 0 || result.All(string.IsNullOrWhiteSpace);
                    CreateAccountNewPasswordValidation.Text = _isCreateAccountNewPasswordValid
                        ? string.Empty
                        : string.Join("\n", result);
                    CreateAccountNewPasswordValidation.IsVisible = _isCreateAccountNewPasswordValid == false;
                })
                .DisposeWith(d);

            // The text is written to the model on each TextChanged, so a password rule that
            // compares the two fields sees current values.
            this.Bind(ViewModel,
                    vm => vm.CreateAccountModel.Password,
                    view => view.CreateAccountNewPassword.Text,
                    Observable.FromEventPattern(CreateAccountNewPassword, "TextChanged"))
                .DisposeWith(d);

            // Confirm-password validity is tracked separately from the new password, so each one
            // can show its own message.
            this.WhenValidation(ViewModel.CreateAccountModel, model => model.ConfirmPassword)
                .Subscribe(x =>
                {
                    var result = x.ToList();
                    _isCreateAccountConfirmPasswordValid = result.Count <= 0 || result.All(string.IsNullOrWhiteSpace);
                    CreateAccountConfirmNewPasswordValidation.Text = _isCreateAccountConfirmPasswordValid
                        ? string.Empty
                        : string.Join("\n", result);
                    CreateAccountConfirmNewPasswordValidation.IsVisible =
                        _isCreateAccountConfirmPasswordValid == false;
                })
                .DisposeWith(d);

            // Binds the confirm box the same way. Any rule that compares the two fields sees the
            // latest text from both boxes.
            this.Bind(ViewModel,
                    vm => vm.CreateAccountModel.ConfirmPassword,
                    view => view.CreateAccountConfirmNewPassword.Text,
                    Observable.FromEventPattern(CreateAccountConfirmNewPassword, "TextChanged"))
                .DisposeWith(d);

            // Going back to the name and email step discards both passwords, so returning to the
            // password step starts empty.
            Observable.FromEventPattern<RoutedEventArgs>(CreateAccountPasswordSlideBack, "Click").ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe(x =>
                {
                    if (ViewModel.IsBusy)
                    {
                        return;
                    }

                    ViewModel.IsBusy = true;

                    // The model and the text boxes are both cleared, so neither can put an old
                    // value back into the other through the two-way binding.
                    ViewModel.CreateAccountModel.Password = string.Empty;
                    ViewModel.CreateAccountModel.ConfirmPassword = string.Empty;

                    // The boxes are cleared explicitly, in addition to the model properties above.
                    CreateAccountNewPassword.Text = string.Empty;
                    CreateAccountConfirmNewPassword.Text = string.Empty;

                    ViewModel.ChangeCreateSlideIndex.Execute(AccountInputSlide.Email).Subscribe();
                })
                .DisposeWith(d);

            // Creates the account only when both password flags are valid. Otherwise it refocuses
            // the first invalid box: new password before confirm.
            Observable.FromEventPattern<RoutedEventArgs>(CreateAccountPasswordSubmit, "Click").ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe(x =>
                {
                    if (ViewModel.IsBusy)
                    {
                        return;
                    }

                    ViewModel.IsBusy = true;

                    // Both flags must be true. For example, a valid new password with a mismatched
                    // confirm fails and focuses the confirm box.
                    if (_isCreateAccountNewPasswordValid && _isCreateAccountConfirmPasswordValid)
                    {
                        ViewModel.CreateAccountCommand.Execute(Unit.Default).Subscribe();
                    }
                    else
                    {
                        ViewModel.IsBusy = false;
                        // The new-password box takes priority, so the confirm box is focused only
                        // when the new password itself passes.
                        if (_isCreateAccountNewPasswordValid == false)
                        {
                            CreateAccountNewPassword.Focus();
                        }
                        else if (_isCreateAccountConfirmPasswordValid == false)
                        {
                            CreateAccountConfirmNewPassword.Focus();
                        }
                    }
                })
                .DisposeWith(d);

            // CREATE ACCOUNT VERIFICATION
            this.OneWayBind(ViewModel,
                    vm => vm.CreateAccountModel.Email,
                    view => view.CreateAccountVerifySubHeader.Text,
                    val => $"A verification code has been sent to {val}.")
                .DisposeWith(d);

            ////Resend code
            this.BindCommand(ViewModel,
                    vm => vm.ResendCreateCodeCommand,
                    view => view.CreateAccountVerifyResendButton)
                .DisposeWith(d);

            ////Cancel
            Observable.FromEventPattern<RoutedEventArgs>(CreateAccountVerifyCancelButton, "Click").ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe(x =>
                {
                    // Busy is set before the slide change, and the change itself is left to the
                    // command, with the same pattern as the other handlers.
                    if (ViewModel.IsBusy)
                    {
                        return;
                    }

                    ViewModel.IsBusy = true;

                    // Only the verification code is cleared. The name, email and passwords in the
                    // create-account model are kept when returning to the Email sub-slide.
                    ViewModel.CreateAccountModel.VerifyCode = string.Empty;
                    CreateAccountVerifyCode.Text = string.Empty;

                    ViewModel.ChangeCreateSlideIndex.Execute(AccountInputSlide.Email).Subscribe();
                })
                .DisposeWith(d);

            ////Validation and error handling
            this.WhenValidation(ViewModel.CreateAccountModel, model => model.VerifyCode)
                .Subscribe(x =>
                {
                    // The create-account code flag uses WhenValidation, unlike the sign-in code
                    // above, but follows the same valid-when-empty rule.
                    var result = x.ToList();
                    _isCreateAccountVerifyCodeValid = result.Count <= 0 || result.All(string.IsNullOrWhiteSpace);
                    CreateAccountVerifyValidation.Text = _isCreateAccountVerifyCodeValid
                        ? string.Empty
                        : string.Join("\n", result);
                    CreateAccountVerifyValidation.IsVisible = _isCreateAccountVerifyCodeValid == false;
                })
                .DisposeWith(d);

            ////Two factor code
            this.Bind(ViewModel,
                    vm => vm.CreateAccountModel.VerifyCode,
                    view => view.CreateAccountVerifyCode.Text,
                    Observable.FromEventPattern(CreateAccountVerifyCode, "TextChanged"))
                .DisposeWith(d);

            // Runs the create-account verification only when the code flag is valid. Otherwise it
            // clears IsBusy and focuses the code box.
            Observable.FromEventPattern<RoutedEventArgs>(CreateAccountVerifySubmitButton, "Click").ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe(x =>
                {
                    if (ViewModel.IsBusy)
                    {
                        return;
                    }

                    ViewModel.IsBusy = true;
                    // IsBusy was already set just above, so a failing check must clear it again
                    // for the controls to be re-enabled.
                    if (_isCreateAccountVerifyCodeValid)
                    {
                        ViewModel.VerifyCreateAccountCommand.Execute(Unit.Default).Subscribe();
                    }
                    else
                    {
                        // Without this reset, every control would stay disabled after a rejected
                        // code, because the enable subscription treats a busy state as disabling
                        // all inputs.
                        ViewModel.IsBusy = false;
                        CreateAccountVerifyCode.Focus();
                    }
                })
                .DisposeWith(d);

            //Loading Slide
            this.OneWayBind(ViewModel,
                    vm => vm.LoadingPageContent,
                    view => view.ProgressSlideTextBlock.Text)
                .DisposeWith(d);

            // MESSAGE SLIDE
            this.OneWayBind(ViewModel,
                    vm => vm.MessageSlideIcon,
                    view => view.MessageSlideIcon.IconSource)
                .DisposeWith(d);

            // The message text and icon come from the view model, so whatever flow shows the
            // Message slide sets these values before or while switching to it.
            this.OneWayBind(ViewModel,
                    vm => vm.MessageSlideContent,
                    view => view.MessageSlideTextBlock.Text)
                .DisposeWith(d);

            // The OK button runs its command through a plain binding. Its enabled state still
            // comes from the busy and master-slide subscription above.
            this.BindCommand(ViewModel,
                    vm => vm.FinishMessageCommand,
                    view => view.MessageSlideOkButton)
                .DisposeWith(d);

            // FORGOT PASSWORD SLIDE
            this.OneWayBind(ViewModel,
                    vm => vm.SignInAccountModel.Email,
                    view => view.ForgotPasswordSubHeader.Text,
                    val => $"A verification code has been sent to {val}.")
                .DisposeWith(d);

            ////Validation and error handling
            this.WhenValidation(ViewModel.ForgotPasswordModel, model => model.NewPassword)
                .Subscribe(x =>
                {
                    // Each forgot-password field keeps its own flag. All three are combined in the
                    // Submit handler below.
                    var result = x.ToList();
                    _isForgotNewPasswordValid = result.Count <= 0 || result.All(string.IsNullOrWhiteSpace);
                    ForgotPasswordNewPasswordValidation.Text = _isForgotNewPasswordValid
                        ? string.Empty
                        : string.Join("\n", result);
                    ForgotPasswordNewPasswordValidation.IsVisible = _isForgotNewPasswordValid == false;
                })
                .DisposeWith(d);

            // New-password text reaches the forgot-password model on every TextChanged.
            this.Bind(ViewModel,
                    vm => vm.ForgotPasswordModel.NewPassword,
                    view => view.ForgotPasswordNewPassword.Text,
                    Observable.FromEventPattern(ForgotPasswordNewPassword, "TextChanged"))
                .DisposeWith(d);

            this.WhenValidation(ViewModel.ForgotPasswordModel, model => model.ConfirmNewPassword)
                .Subscribe(x =>
                {
                    var result = x.ToList();
                    _isForgotConfirmPasswordValid = result.Count <= 0 || result.All(string.IsNullOrWhiteSpace);
                    ForgotPasswordConfirmNewPasswordValidation.Text = _isForgotConfirmPasswordValid
                        ? string.Empty
                        : string.Join("\n", result);
                    ForgotPasswordConfirmNewPasswordValidation.IsVisible = _isForgotConfirmPasswordValid == false;
                })
                .DisposeWith(d);

            this.Bind(ViewModel,
                    vm => vm.ForgotPasswordModel.ConfirmNewPassword,
                    view => view.ForgotPasswordConfirmNewPassword.Text,
                    Observable.FromEventPattern(ForgotPasswordConfirmNewPassword, "TextChanged"))
                .DisposeWith(d);

            // The reset code is validated with the same rule. Its flag is checked first when
            // choosing which field to focus on a failed submit.
            this.WhenValidation(ViewModel.ForgotPasswordModel, model => model.Code)
                .Subscribe(x =>
                {
                    var result = x.ToList();
                    _isForgotVerifyCodeValid = result.Count <= 0 || result.All(string.IsNullOrWhiteSpace);
                    ForgotPasswordVerifyCodeValidation.Text = _isForgotVerifyCodeValid
                        ? string.Empty
                        : string.Join("\n", result);
                    ForgotPasswordVerifyCodeValidation.IsVisible = _isForgotVerifyCodeValid == false;
                })
                .DisposeWith(d);

            // Binds the code box to the model's Code property, signalled on each TextChanged like
            // the other inputs.
            this.Bind(ViewModel,
                    vm => vm.ForgotPasswordModel.Code,
                    view => view.ForgotPasswordVerifyCode.Text,
                    Observable.FromEventPattern(ForgotPasswordVerifyCode, "TextChanged"))
                .DisposeWith(d);

            // Cancel clears all three forgot-password fields in the model and in the boxes, then
            // runs the cancel command. A later visit to the slide therefore starts blank.
            Observable.FromEventPattern<RoutedEventArgs>(ForgotPasswordSlideCancel, "Click").ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe(x =>
                {
                    if (ViewModel.IsBusy)
                    {
                        return;
                    }

                    ViewModel.IsBusy = true;
                    // The model values are cleared before the boxes, and each box is then cleared
                    // explicitly as well.
                    ViewModel.ForgotPasswordModel.NewPassword = string.Empty;
                    ViewModel.ForgotPasswordModel.ConfirmNewPassword = string.Empty;
                    ViewModel.ForgotPasswordModel.Code = string.Empty;

                    // The boxes are cleared here as well as in the model, the same two-sided
                    // pattern used in the other cancel handlers.
                    ForgotPasswordNewPassword.Text = string.Empty;
                    ForgotPasswordConfirmNewPassword.Text = string.Empty;
                    ForgotPasswordVerifyCode.Text = string.Empty;

                    // The cancel command is executed with Unit and its subscription is discarded.
                    // IsBusy stays true here.
                    ViewModel.CancelForgotPasswordCommand.Execute(Unit.Default).Subscribe();
                })
                .DisposeWith(d);

            // The password update runs only when the code, the new password and the confirmation
            // are all valid.
            Observable.FromEventPattern<RoutedEventArgs>(ForgotPasswordSubmit, "Click").ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe(x =>
                {
                    if (ViewModel.IsBusy)
                    {
                        return;
                    }

                    ViewModel.IsBusy = true;
                    // All three flags must be true. For example, a valid code and new password
                    // with an invalid confirmation fall to the else branch.
                    if (_isForgotVerifyCodeValid && _isForgotNewPasswordValid && _isForgotConfirmPasswordValid)
                    {
                        ViewModel.TryUpdatePasswordCommand.Execute(Unit.Default).Subscribe();
                    }
                    else
                    {
                        ViewModel.IsBusy = false;
                        // Focus order is code first, then new password, then confirm. Only the
                        // first invalid field in that order receives focus.
                        if (_isForgotVerifyCodeValid == false)
                        {
                            ForgotPasswordVerifyCode.Focus();
                        }
                        else if (_isForgotNewPasswordValid == false)
                        {
                            ForgotPasswordNewPassword.Focus();
                        }
                        else if (_isForgotConfirmPasswordValid == false)
                        {
                            ForgotPasswordConfirmNewPassword.Focus();
                        }
                    }
                })
                .DisposeWith(d);
        });
    }
}
