/*
 * Drives a multi-step account screen (sign in, create account, forgot password, progress and
 * message slides) by binding its controls to LoginViewModel. One subscription recomputes which
 * controls are enabled from the busy flag and the current slide indices. Another group moves
 * keyboard focus after slide changes. Validation subscriptions store per-field validity in private
 * flags, which the click handlers read before running a command; if a field is invalid, the
 * handler refocuses that field instead. Every handler uses ViewModel.IsBusy as a shared guard, and
 * every subscription is added to one CompositeDisposable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.ReactiveUI;
using Avalonia.Styling;
using Avalonia.Media.Imaging;
using Avalonia.Controls;
using ReactiveUI;
using ReactiveUI.Validation.Extensions;
using ReactiveUI.Validation.Formatters;
using Customizer.ViewModels.Account;
using Customizer.Models;

namespace Customizer.Views.Account;
public partial class LoginView : ViewBase<LoginViewModel>
{
    /// <summary>
    /// Creates every binding and subscription for the view and adds each one to d, so disposing d
    /// removes them all together. ViewModel is dereferenced without a null check in many places, so
    /// it must already be assigned when this runs.
    /// </summary>
    private void Setup(CompositeDisposable d)
    {
        // Swaps the header bitmap when the application's actual theme variant changes. The Dark
        // variant loads one asset and any other variant loads the other. Delivery is moved to the
        // view model's main-thread scheduler because the callback sets a control property.
        Application.Current.WhenAnyValue(x => x.ActualThemeVariant)
            .ObserveOn(ViewModel!.MainThreadScheduler)
            .Subscribe(x =>
            {
                // Equals is compared against ThemeVariant.Dark only, so Light, Default and any
                // custom variant all take the else branch.
                if (x.Equals(ThemeVariant.Dark))
                    HeaderImage.Source = new Bitmap(AssetLoader.Open(new Uri("avares://Customizer.Base/Assets/MiviVo_Logo_Web_W.png")));
                else
                    HeaderImage.Source = new Bitmap(AssetLoader.Open(new Uri("avares://Customizer.Base/Assets/MiviVo_Logo_Web_B.png")));
            })
        .DisposeWith(d);

        // The MasterSlide value is cast straight to the carousel index, so the order of the enum
        // members must match the order of the slides inside TransitionMaster.
        this.OneWayBind(ViewModel, 
            vm => vm!.MasterTransitionIndex,
            view => view.TransitionMaster.SelectedIndex, 
            val => (int)val
        ).DisposeWith(d);

        // Recomputes the enabled state of every input whenever the busy flag or any of the three
        // slide indices changes. A control is enabled only when nothing is busy and both its
        // master slide and its own sub-slide are current. Example: busy false, master SignIn,
        // signIn Password enables SignInPassword, SignInPassSlideBack and SignInManuallyButton,
        // and disables every create-account and forgot-password control.
        ViewModel!.WhenAnyValue(
            vm => vm!.IsBusy, 
            vm => vm.MasterTransitionIndex, 
            vm => vm.SignInTransitionIndex, 
            vm => vm.CreateAccountTransitionIndex)
        .ObserveOn(ViewModel!.MainThreadScheduler)
        .Subscribe(obs =>
        {
            // Item1 to Item4 follow the order of the four selectors passed to WhenAnyValue above.
            bool busy = obs.Item1; 
            MasterSlide master = obs.Item2; 
            AccountInputSlide signIn = obs.Item3; 
            AccountInputSlide createAccount = obs.Item4;

            //Sign In
            SignInEmail.IsEnabled = !busy && signIn == AccountInputSlide.Email && master == MasterSlide.SignIn;
            SignInEmailNext.IsEnabled = !busy && signIn == AccountInputSlide.Email && master == MasterSlide.SignIn;
            SignInPassword.IsEnabled = !busy && signIn == AccountInputSlide.Password && master == MasterSlide.SignIn;
            SignInPassSlideBack.IsEnabled = !busy && signIn == AccountInputSlide.Password && master == MasterSlide.SignIn;
            SignInManuallyButton.IsEnabled = !busy && signIn == AccountInputSlide.Password && master == MasterSlide.SignIn;
            SignInVerifyCode.IsEnabled = !busy && signIn == AccountInputSlide.Verify && master == MasterSlide.SignIn;
            SignInVerifyCancelButton.IsEnabled = !busy && signIn == AccountInputSlide.Verify && master == MasterSlide.SignIn;
            SignInVerifySubmitButton.IsEnabled = !busy && signIn == AccountInputSlide.Verify && master == MasterSlide.SignIn;

            //Create Account
            CreateAccountName.IsEnabled = !busy && master == MasterSlide.CreateAccount && createAccount == AccountInputSlide.Email;
            CreateAccountEmail.IsEnabled = !busy && master == MasterSlide.CreateAccount && createAccount == AccountInputSlide.Email;
            CreateAccountNext.IsEnabled = !busy && master == MasterSlide.CreateAccount && createAccount == AccountInputSlide.Email;
            CreateAccountNewPassword.IsEnabled = !busy && master == MasterSlide.CreateAccount && createAccount == AccountInputSlide.Password;
            CreateAccountConfirmNewPassword.IsEnabled = !busy && master == MasterSlide.CreateAccount && createAccount == AccountInputSlide.Password;
            CreateAccountPasswordSlideBack.IsEnabled = !busy && master == MasterSlide.CreateAccount && createAccount == AccountInputSlide.Password;
            CreateAccountPasswordSubmit.IsEnabled = !busy && master == MasterSlide.CreateAccount && createAccount == AccountInputSlide.Password;
            CreateAccountVerifyCode.IsEnabled = !busy && master == MasterSlide.CreateAccount && createAccount == AccountInputSlide.Verify;
            CreateAccountVerifyCancelButton.IsEnabled = !busy && master == MasterSlide.CreateAccount && createAccount == AccountInputSlide.Verify;
            CreateAccountVerifySubmitButton.IsEnabled = !busy && master == MasterSlide.CreateAccount && createAccount == AccountInputSlide.Verify;

            //Forgot Password
            ForgotPasswordVerifyCode.IsEnabled = !busy && master == MasterSlide.ForgotPassword;
            ForgotPasswordNewPassword.IsEnabled = !busy && master == MasterSlide.ForgotPassword;
            ForgotPasswordConfirmNewPassword.IsEnabled = !busy && master == MasterSlide.ForgotPassword;
            ForgotPasswordSlideCancel.IsEnabled = !busy && master == MasterSlide.ForgotPassword;
            ForgotPasswordSubmit.IsEnabled = !busy && master == MasterSlide.ForgotPassword;
            

            //Message
            MessageSlideOkButton.IsEnabled = !busy && master == MasterSlide.Message;
            
        })
		.DisposeWith(d);

        // After the master carousel changes, focuses the first input of the slide now shown. No
        // removed items means an initial selection that replaced nothing, and the handler returns.
        // The 250 ms wait lets the enabled-state update and the slide change happen before Focus
        // is called. The Message and progress slides match no branch and get no focus.
        Observable.FromEventPattern<SelectionChangedEventArgs>(TransitionMaster,  "SelectionChanged")
        .Subscribe(async pattern => 
        {
            // ViewModel is null-checked here because the handler can run after view-model changes,
            // unlike the synchronous setup code.
            if (pattern.EventArgs.RemovedItems.Count <= 0 || ViewModel == null) return;

            if (ViewModel.MasterTransitionIndex == MasterSlide.SignIn)
            {
                if (ViewModel.SignInTransitionIndex == AccountInputSlide.Email)
                {
                    await Task.Delay(250);
                    SignInEmail.Focus();
                }
                else if (ViewModel.SignInTransitionIndex == AccountInputSlide.Password)
                {
                    await Task.Delay(250);
                    SignInPassword.Focus();
                }
                else if (ViewModel.SignInTransitionIndex == AccountInputSlide.Verify)
                {
                    await Task.Delay(250);
                    SignInVerifyCode.Focus();
                }
            }
            else if (ViewModel.MasterTransitionIndex == MasterSlide.CreateAccount)
            {
                // On the create-account email slide, the name box gets focus rather than the email
                // box, because name is the first field of that slide.
                if (ViewModel.CreateAccountTransitionIndex == AccountInputSlide.Email)
                {
                    await Task.Delay(250);
                    CreateAccountName.Focus();
                }
                else if(ViewModel.CreateAccountTransitionIndex ==  AccountInputSlide.Password)
                {
                    await Task.Delay(250);
                    CreateAccountNewPassword.Focus();
                }
                else if (ViewModel.CreateAccountTransitionIndex == AccountInputSlide.Verify)
                {
                    await Task.Delay(250);
                    CreateAccountVerifyCode.Focus();
                }
            }
            else if (ViewModel.MasterTransitionIndex == MasterSlide.ForgotPassword)
            {
                await Task.Delay(250);
                ForgotPasswordVerifyCode.Focus();
            }
        })
        .DisposeWith(d);

        // Handles changes of the sign-in sub-carousel. Arriving on the Password slide wipes any
        // earlier password from both the model and the text box, so it must always be typed again.
        Observable.FromEventPattern<SelectionChangedEventArgs>(SignInTransitioner,  "SelectionChanged")
        .Subscribe(async pattern => 
        {
            if (ViewModel == null) return;

            if (ViewModel.SignInTransitionIndex == AccountInputSlide.Password)
            {
                ViewModel.SignInAccountModel.Password = string.Empty;
                SignInPassword.Text = string.Empty;
            }

            if (ViewModel.SignInTransitionIndex == AccountInputSlide.Email)
            {
                // The delay is taken only when nothing was removed (initial selection); when
                // returning to Email from another slide, focus moves at once.
                if (pattern.EventArgs.RemovedItems.Count <= 0)
                    await Task.Delay(250);
                    
                SignInEmail.Focus();   
            }
            else if (ViewModel.SignInTransitionIndex == AccountInputSlide.Password)
            {
                await Task.Delay(250);
                SignInPassword.Focus();
            }
        })
        .DisposeWith(d);

        // Same enum-to-index rule as the master carousel: the AccountInputSlide order must match
        // the slides in SignInTransitioner.
        this.OneWayBind(ViewModel, 
            vm => vm!.SignInTransitionIndex, 
            view => view.SignInTransitioner.SelectedIndex, 
            val => (int)val
        ).DisposeWith(d);

        // Turns validation messages into a cached flag and a visible error block. The field is
        // valid when there are no messages or all of them are blank. Example: [] gives valid,
        // empty text, hidden; ["Invalid email"] gives invalid, that text, shown. The same pattern
        // repeats below for every validated field.
        this.WhenValidation(ViewModel.SignInAccountModel, vm => vm!.Email)
        .Subscribe(x =>
        {
            List<string> validationStates = x.ToList();
            // The flag is cached in a field because the Next click handler reads it synchronously
            // instead of querying validation again.
            _isSignInEmailValid = validationStates.Count <= 0 || validationStates.All(string.IsNullOrWhiteSpace);
            SignInEmailValidation.Text = validationStates.Any() ? _isSignInEmailValid ? 
                string.Empty : 
                string.Join("\n", validationStates) : 
                string.Empty;
            SignInEmailValidation.IsVisible = !_isSignInEmailValid;
        }       
        ).DisposeWith(d);

	    // Two-way binding whose view-to-model direction is triggered by the TextChanged event, so
	    // the model receives the text on each edit and validation can react while the user types.
	    this.Bind(ViewModel!, 
            vm => vm.SignInAccountModel.Email, 
            view => view.SignInEmail.Text, 
            Observable.FromEventPattern(SignInEmail, "TextChanged")
        ).DisposeWith(d);

        // Observable.Return supplies the fixed CreateAccount parameter each time the link runs
        // ChangeMasterSlideIndex.
        this.BindCommand(ViewModel, 
            vm => vm.ChangeMasterSlideIndex, 
            view => view.SignInNeedAccount, 
            Observable.Return(MasterSlide.CreateAccount)
        ).DisposeWith(d);

        // Next on the email slide. IsBusy is checked and set before any work, so a second click is
        // ignored while the first is still being handled. When the flag is valid, the handler
        // moves to the Password slide and leaves IsBusy set on that path. When it is invalid,
        // IsBusy is cleared and the email box is refocused.
        Observable.FromEventPattern<Avalonia.Interactivity.RoutedEventArgs>(SignInEmailNext, nameof(Button.Click))
        .ObserveOn(ViewModel.MainThreadScheduler)
        .Subscribe(pattern =>
        {
            if (ViewModel.IsBusy) return;
            ViewModel.IsBusy = true;

            // ReactiveCommand.Execute returns a cold observable, so the trailing Subscribe is what
            // actually starts the command. The same holds for every Execute call below.
            if (_isSignInEmailValid)
                ViewModel.ChangeSignInSlideIndex.Execute(AccountInputSlide.Password)
                    .Subscribe();
            else
            {
                ViewModel.IsBusy = false;
                SignInEmail.Focus();
            }

        })
        .DisposeWith(d);

        // The password slide's header repeats the email being signed in, with no conversion
        // applied.
        this.OneWayBind(ViewModel, 
            vm => vm!.SignInAccountModel.Email, 
            view => view.SignInPassSlideHeader.Text
        ).DisposeWith(d);

        // The back button takes the Email slide as its fixed command parameter.
        this.BindCommand(ViewModel, 
            vm => vm.ChangeSignInSlideIndex, 
            view => view.SignInPassSlideBack, 
            Observable.Return(AccountInputSlide.Email)            
        ).DisposeWith(d);

        // Feeds _isSignInPasswordValid, which the manual sign-in handler checks before running
        // SignInManuallyCommand.
        this.WhenValidation(ViewModel.SignInAccountModel, vm => vm!.Password)
        .Subscribe(x =>
        {
            List<string> validationStates = x.ToList();
            _isSignInPasswordValid = validationStates.Count <= 0 || validationStates.All(string.IsNullOrWhiteSpace);
            SignInPasswordValidation.Text = validationStates.Any() ? _isSignInPasswordValid ? 
                string.Empty : 
                string.Join("\n", validationStates) : 
                string.Empty;
            SignInPasswordValidation.IsVisible = !_isSignInPasswordValid;
        }       
        ).DisposeWith(d);

	    this.Bind(ViewModel!, 
            vm => vm.SignInAccountModel.Password, 
            view => view.SignInPassword.Text, 
            Observable.FromEventPattern(SignInPassword, "TextChanged")
        ).DisposeWith(d);

        this.BindCommand(ViewModel, 
            vm => vm!.ForgotPasswordCommand, 
            view => view.SignInForgotPasswordButton
        ).DisposeWith(d);

        // Same guard pattern as Next: on a valid password it runs SignInManuallyCommand; otherwise
        // it clears busy and returns focus to the password box.
        Observable.FromEventPattern<Avalonia.Interactivity.RoutedEventArgs>(SignInManuallyButton, nameof(Button.Click))
        .ObserveOn(ViewModel.MainThreadScheduler)
        .Subscribe(pattern =>
        {
            if (ViewModel.IsBusy) return;
            ViewModel.IsBusy = true;

            if (_isSignInPasswordValid)
                ViewModel.SignInManuallyCommand.Execute().Subscribe();
            else
            {
                ViewModel.IsBusy = false;
                SignInPassword.Focus();
            }              

        })
        .DisposeWith(d);

        // The verify sub-header is built from the sign-in email each time that email changes.
        this.OneWayBind(ViewModel, 
            vm => vm!.SignInAccountModel.Email, 
            view => view.SignInVerifySubHeader.Text, 
            val => $"A verification code has been sent to {val}."
        ).DisposeWith(d);

        this.BindCommand(ViewModel, 
            vm => vm!.ResendSignInCodeCommand, 
            view => view.SignInVerifyResendButton
        ).DisposeWith(d);

        // Reads the validation context directly instead of using WhenValidation. Each state's text
        // is formatted to a single line, and null or empty results are dropped before the validity
        // check. After this, only whitespace-only messages can still pass All(IsNullOrWhiteSpace)
        // as valid.
        ViewModel!.SignInAccountModel.ValidationContext.ObserveFor(vm => vm.VerifyCode)
        .Select(states => 
            states
                .Select(state => SingleLineFormatter.Default.Format(state!.Text))
                .Where(msg => !string.IsNullOrEmpty(msg))
        )
        .Subscribe(x =>
        {
            List<string> validationStates = x.ToList();
            _isSignInVerifyCodeValid = validationStates.Count <= 0 || validationStates.All(string.IsNullOrWhiteSpace);
            SignInVerifyValidation.Text = validationStates.Any() ? _isSignInVerifyCodeValid ? 
                string.Empty : 
                string.Join("\n", validationStates) : 
                string.Empty;
            SignInVerifyValidation.IsVisible = !_isSignInVerifyCodeValid;
        }       
        ).DisposeWith(d);

	    this.Bind(ViewModel!, 
            vm => vm.SignInAccountModel.VerifyCode, 
            view => view.SignInVerifyCode.Text, 
            Observable.FromEventPattern(SignInVerifyCode, "TextChanged")
        ).DisposeWith(d);

        // Cancel on the verify slide runs no validity check. It wipes the sign-in model's secrets
        // and sends the user back to the Email slide, leaving IsBusy set.
        Observable.FromEventPattern(SignInVerifyCancelButton, "Click")
        .Subscribe(pattern =>
        {
            if (ViewModel.IsBusy) return;
            ViewModel.IsBusy = true;

            ViewModel.SignInAccountModel.WipeSecrets();
            ViewModel.ChangeSignInSlideIndex.Execute(AccountInputSlide.Email)
                .Subscribe();
        })
        .DisposeWith(d);

        // Runs VerifySignInAccountCommand only when the cached code flag is valid; otherwise it
        // clears busy and refocuses the code box.
        Observable.FromEventPattern(SignInVerifySubmitButton, "Click")
        .Subscribe(pattern =>
        {
            if (ViewModel.IsBusy) return;
            ViewModel.IsBusy = true;

            if (_isSignInVerifyCodeValid)
                ViewModel.VerifySignInAccountCommand.Execute().Subscribe();
            else {
                ViewModel.IsBusy = false;
                SignInVerifyCode.Focus();
            }              
        })
        .DisposeWith(d);


        //Create Account

        this.OneWayBind(ViewModel, 
            vm => vm!.CreateAccountTransitionIndex, 
            view => view.CreateAccountTransitioner.SelectedIndex, 
            val => (int)val
        ).DisposeWith(d);

        // Switches the master carousel back to the sign-in slide with a fixed parameter.
        this.BindCommand(ViewModel, 
            vm => vm.ChangeMasterSlideIndex, 
            view => view.CreateAccountAlreadyHaveAccount, 
            Observable.Return(MasterSlide.SignIn)
        ).DisposeWith(d);

        // Feeds _isCreateAccountNameValid, one of the two flags the create-account Next handler
        // requires.
        this.WhenValidation(ViewModel.CreateAccountModel, vm => vm!.Name)
        .Subscribe(x =>
        {
            List<string> validationStates = x.ToList();
            _isCreateAccountNameValid = validationStates.Count <= 0 || validationStates.All(string.IsNullOrWhiteSpace);
            CreateAccountNameValidation.Text = validationStates.Any() ? _isCreateAccountNameValid ? 
                string.Empty : 
                string.Join("\n", validationStates) : 
                string.Empty;
            CreateAccountNameValidation.IsVisible = !_isCreateAccountNameValid;
        }       
        ).DisposeWith(d);

	    this.Bind(ViewModel!, 
            vm => vm.CreateAccountModel.Name, 
            view => view.CreateAccountName.Text, 
            Observable.FromEventPattern(CreateAccountName, "TextChanged")
        ).DisposeWith(d);

        this.WhenValidation(ViewModel.CreateAccountModel, vm => vm!.Email)
        .Subscribe(x =>
        {
            List<string> validationStates = x.ToList();
            _isCreateAccountEmailValid = validationStates.Count <= 0 || validationStates.All(string.IsNullOrWhiteSpace);
            CreateAccountEmailValidation.Text = validationStates.Any() ? _isCreateAccountEmailValid ? 
                string.Empty : 
                string.Join("\n", validationStates) : 
                string.Empty;
            CreateAccountEmailValidation.IsVisible = !_isCreateAccountEmailValid;
        }       
        ).DisposeWith(d);

	    this.Bind(ViewModel!, 
            vm => vm.CreateAccountModel.Email, 
            view => view.CreateAccountEmail.Text, 
            Observable.FromEventPattern(CreateAccountEmail, "TextChanged")
        ).DisposeWith(d);

        // Moves to the Password slide only when both name and email are valid. On failure it
        // focuses the first invalid field in the order name, then email, and the early returns
        // keep a later field from taking focus.
        Observable.FromEventPattern<Avalonia.Interactivity.RoutedEventArgs>(CreateAccountNext, nameof(Button.Click))
        .ObserveOn(ViewModel.MainThreadScheduler)
        .Subscribe(pattern =>
        {
            if (ViewModel.IsBusy) return;
            ViewModel.IsBusy = true;

            if (_isCreateAccountNameValid && _isCreateAccountEmailValid)
                ViewModel.ChangeCreateSlideIndex.Execute(AccountInputSlide.Password)
                    .Subscribe();
            else
            {
                ViewModel.IsBusy = false;
                if (!_isCreateAccountNameValid)
                {
                    CreateAccountName.Focus();
                    return;
                }

                if (!_isCreateAccountEmailValid)
                {
                    CreateAccountEmail.Focus();
                    return;
                }
            }

        })
        .DisposeWith(d);

        // The password slide's header shows the email entered on the previous slide.
        this.OneWayBind(ViewModel, 
            vm => vm!.CreateAccountModel.Email, 
            view => view.CreateAccountPasswordHeader.Text
        ).DisposeWith(d);

        // Feeds _isCreateAccountNewPasswordValid for the password submit handler.
        this.WhenValidation(ViewModel.CreateAccountModel, vm => vm!.Password)
        .Subscribe(x =>
        {
            List<string> validationStates = x.ToList();
            _isCreateAccountNewPasswordValid = validationStates.Count <= 0 || validationStates.All(string.IsNullOrWhiteSpace);
            CreateAccountNewPasswordValidation.Text = validationStates.Any() ? _isCreateAccountNewPasswordValid ? 
                string.Empty : 
                string.Join("\n", validationStates) : 
                string.Empty;
            CreateAccountNewPasswordValidation.IsVisible = !_isCreateAccountNewPasswordValid;
        }       
        ).DisposeWith(d);

	    this.Bind(ViewModel!, 
            vm => vm.CreateAccountModel.Password, 
            view => view.CreateAccountNewPassword.Text, 
            Observable.FromEventPattern(CreateAccountNewPassword, "TextChanged")
        ).DisposeWith(d);

        // Confirm-password messages come from the model's own rules for ConfirmPassword, shown
        // here the same way as the other fields.
        this.WhenValidation(ViewModel.CreateAccountModel, vm => vm!.ConfirmPassword)
        .Subscribe(x =>
        {
            List<string> validationStates = x.ToList();
            _isCreateAccountConfirmPasswordValid = validationStates.Count <= 0 || validationStates.All(string.IsNullOrWhiteSpace);
            CreateAccountConfirmNewPasswordValidation.Text = validationStates.Any() ? _isCreateAccountConfirmPasswordValid ? 
                string.Empty : 
                string.Join("\n", validationStates) : 
                string.Empty;
            CreateAccountConfirmNewPasswordValidation.IsVisible = !_isCreateAccountConfirmPasswordValid;
        }       
        ).DisposeWith(d);

	    this.Bind(ViewModel!, 
            vm => vm.CreateAccountModel.ConfirmPassword, 
            view => view.CreateAccountConfirmNewPassword.Text, 
            Observable.FromEventPattern(CreateAccountConfirmNewPassword, "TextChanged")
        ).DisposeWith(d);

        // Going back from the password slide clears both password values in the model and in the
        // text boxes before returning to the Email slide. Clearing the boxes as well keeps the
        // bound controls from still showing the old text.
        Observable.FromEventPattern(CreateAccountPasswordSlideBack, "Click")
        .ObserveOn(ViewModel.MainThreadScheduler)
        .Subscribe(x => 
        {
            if (ViewModel.IsBusy) return;
            ViewModel.IsBusy = true;
            ViewModel.CreateAccountModel.Password = string.Empty;
            ViewModel.CreateAccountModel.ConfirmPassword = string.Empty;
            CreateAccountNewPassword.Text = string.Empty;
            CreateAccountConfirmNewPassword.Text = string.Empty;

            ViewModel.ChangeCreateSlideIndex.Execute(AccountInputSlide.Email)
                .Subscribe();
        }
        ).DisposeWith(d);

        // Runs CreateAccountCommand only when both password flags are valid. On failure it focuses
        // the new-password box first, or the confirmation box when only that one is invalid.
        Observable.FromEventPattern(CreateAccountPasswordSubmit, "Click")
        .ObserveOn(ViewModel.MainThreadScheduler)
        .Subscribe(x =>
        {
            if (ViewModel.IsBusy) return;
            ViewModel.IsBusy = true;

            if (_isCreateAccountNewPasswordValid && _isCreateAccountConfirmPasswordValid)
              ViewModel.CreateAccountCommand.Execute().Subscribe();
            else
            {
                ViewModel.IsBusy = false;

                if (!_isCreateAccountNewPasswordValid)
                {
                    CreateAccountNewPassword.Focus();
                    return;
                }

                if (!_isCreateAccountConfirmPasswordValid)
                {
                    CreateAccountConfirmNewPassword.Focus();
                    return;
                }
            }
        }
        ).DisposeWith(d);

        // The create-account verify sub-header uses the create-account email, not the sign-in
        // email.
        this.OneWayBind(ViewModel, 
            vm => vm!.CreateAccountModel.Email, 
            view => view.CreateAccountVerifySubHeader.Text, 
            val => $"A verification code has been sent to {val}."
        ).DisposeWith(d);

        this.BindCommand(ViewModel, 
            vm => vm!.ResendCreateCodeCommand, 
            view => view.CreateAccountVerifyResendButton
        ).DisposeWith(d);

        // Cancel on the create-account verify slide clears only the verification code, in the
        // model and the box, and then returns to the Email slide.
        Observable.FromEventPattern(CreateAccountVerifyCancelButton, "Click")
        .ObserveOn(ViewModel.MainThreadScheduler)
        .Subscribe(x =>
        {
            if (ViewModel.IsBusy) return;
            ViewModel.IsBusy = true;
            ViewModel.CreateAccountModel.VerifyCode = string.Empty;
            CreateAccountVerifyCode.Text = string.Empty;

            ViewModel.ChangeCreateSlideIndex.Execute(AccountInputSlide.Email)
                .Subscribe();
        })
        .DisposeWith(d);

        // Feeds _isCreateAccountVerifyCodeValid, the only flag the verify submit handler checks.
        this.WhenValidation(ViewModel.CreateAccountModel, vm => vm!.VerifyCode)
        .Subscribe(x =>
        {
            List<string> validationStates = x.ToList();
            _isCreateAccountVerifyCodeValid = validationStates.Count <= 0 || validationStates.All(string.IsNullOrWhiteSpace);
            CreateAccountVerifyValidation.Text = validationStates.Any() ? _isCreateAccountVerifyCodeValid ? 
                string.Empty : 
                string.Join("\n", validationStates) : 
                string.Empty;
            CreateAccountVerifyValidation.IsVisible = !_isCreateAccountVerifyCodeValid;
        }       
        ).DisposeWith(d);

	    this.Bind(ViewModel!, 
            vm => vm.CreateAccountModel.VerifyCode, 
            view => view.CreateAccountVerifyCode.Text, 
            Observable.FromEventPattern(CreateAccountVerifyCode, "TextChanged")
        ).DisposeWith(d);

        // Same guard pattern: it runs VerifyCreateAccountCommand when the code is valid; otherwise
        // it releases busy and refocuses the code box.
        Observable.FromEventPattern(CreateAccountVerifySubmitButton, "Click")
        .ObserveOn(ViewModel.MainThreadScheduler)
        .Subscribe(x =>
        {
            if (ViewModel.IsBusy) return;
            ViewModel.IsBusy = true;

            if (_isCreateAccountVerifyCodeValid)
                ViewModel.VerifyCreateAccountCommand.Execute().Subscribe();
            else
            {
                ViewModel.IsBusy = false;
                CreateAccountVerifyCode.Focus();
            }
        })
        .DisposeWith(d);

        //Progress
        this.OneWayBind(ViewModel, 
            vm => vm!.LoadingPageContent, 
            view => view.ProgressSlideTextBlock.Text
        ).DisposeWith(d);

        //Message
        this.OneWayBind(ViewModel, 
            vm => vm!.MessageSlideIcon, 
            view => view.MessageSlideIcon.IconSource
        ).DisposeWith(d);

        // The message slide's text, and the icon bound just above, both follow view-model
        // properties one way only.
        this.OneWayBind(ViewModel, 
            vm => vm!.MessageSlideContent, 
            view => view.MessageSlideTextBlock.Text
        ).DisposeWith(d);

        // Its enabled state is also set by the slide subscription above, which enables the button
        // only on the Message slide when nothing is busy.
        this.BindCommand(ViewModel, 
            vm => vm!.FinishMessageCommand, 
            view => view.MessageSlideOkButton
        ).DisposeWith(d);

        //Forgot Password

        this.OneWayBind(ViewModel, 
            vm => vm!.SignInAccountModel.Email, 
            view => view.ForgotPasswordSubHeader.Text, 
            val => $"A verification code has been sent to {val}."
        ).DisposeWith(d);

        // Feeds _isForgotNewPasswordValid, one of the three flags the forgot-password submit
        // requires.
        this.WhenValidation(ViewModel.ForgotPasswordModel, vm => vm!.NewPassword)
        .Subscribe(x =>
        {
            List<string> validationStates = x.ToList();
            _isForgotNewPasswordValid = validationStates.Count <= 0 || validationStates.All(string.IsNullOrWhiteSpace);
            ForgotPasswordNewPasswordValidation.Text = validationStates.Any() ? _isForgotNewPasswordValid ? 
                string.Empty : 
                string.Join("\n", validationStates) : 
                string.Empty;
            ForgotPasswordNewPasswordValidation.IsVisible = !_isForgotNewPasswordValid;
        }       
        ).DisposeWith(d);

	    this.Bind(ViewModel!, 
            vm => vm.ForgotPasswordModel.NewPassword, 
            view => view.ForgotPasswordNewPassword.Text, 
            Observable.FromEventPattern(ForgotPasswordNewPassword, "TextChanged")
        ).DisposeWith(d);

        // Feeds _isForgotConfirmPasswordValid for the submit handler.
        this.WhenValidation(ViewModel.ForgotPasswordModel, vm => vm!.ConfirmNewPassword)
        .Subscribe(x =>
        {
            List<string> validationStates = x.ToList();
            _isForgotConfirmPasswordValid = validationStates.Count <= 0 || validationStates.All(string.IsNullOrWhiteSpace);
            ForgotPasswordConfirmNewPasswordValidation.Text = validationStates.Any() ? _isForgotConfirmPasswordValid ? 
                string.Empty : 
                string.Join("\n", validationStates) : 
                string.Empty;
            ForgotPasswordConfirmNewPasswordValidation.IsVisible = !_isForgotConfirmPasswordValid;
        }       
        ).DisposeWith(d);

	    this.Bind(ViewModel!, 
            vm => vm.ForgotPasswordModel.ConfirmNewPassword, 
            view => view.ForgotPasswordConfirmNewPassword.Text, 
            Observable.FromEventPattern(ForgotPasswordConfirmNewPassword, "TextChanged")
        ).DisposeWith(d);

        // Feeds _isForgotVerifyCodeValid. This code field gets focus first when the
        // forgot-password slide opens.
        this.WhenValidation(ViewModel.ForgotPasswordModel, vm => vm!.Code)
        .Subscribe(x =>
        {
            List<string> validationStates = x.ToList();
            _isForgotVerifyCodeValid = validationStates.Count <= 0 || validationStates.All(string.IsNullOrWhiteSpace);
            ForgotPasswordVerifyCodeValidation.Text = validationStates.Any() ? _isForgotVerifyCodeValid ? 
                string.Empty : 
                string.Join("\n", validationStates) : 
                string.Empty;
            ForgotPasswordVerifyCodeValidation.IsVisible = !_isForgotVerifyCodeValid;
        }       
        ).DisposeWith(d);

	    this.Bind(ViewModel!, 
            vm => vm.ForgotPasswordModel.Code, 
            view => view.ForgotPasswordVerifyCode.Text, 
            Observable.FromEventPattern(ForgotPasswordVerifyCode, "TextChanged")
        ).DisposeWith(d);

        // Cancel clears all three forgot-password values in the model and in their text boxes,
        // then runs CancelForgotPasswordCommand with IsBusy still set.
        Observable.FromEventPattern(ForgotPasswordSlideCancel, "Click")
        .ObserveOn(ViewModel.MainThreadScheduler)
        .Subscribe(x =>
        {
            if (ViewModel.IsBusy) return;
            ViewModel.IsBusy = true;
            ViewModel.ForgotPasswordModel.NewPassword = string.Empty;
            ViewModel.ForgotPasswordModel.ConfirmNewPassword = string.Empty;
            ViewModel.ForgotPasswordModel.Code = string.Empty;

            ForgotPasswordNewPassword.Text = string.Empty;
            ForgotPasswordConfirmNewPassword.Text = string.Empty;
            ForgotPasswordVerifyCode.Text = string.Empty;

            ViewModel.CancelForgotPasswordCommand.Execute().Subscribe();
        })
        .DisposeWith(d);

        // Runs TryUpdatePasswordCommand only when the code, the new password and the confirmation
        // are all valid. On failure it focuses the first invalid one in the order code, new
        // password, confirmation.
        Observable.FromEventPattern(ForgotPasswordSubmit, "Click")
        .ObserveOn(ViewModel.MainThreadScheduler)
        .Subscribe(x =>
        {
            if (ViewModel.IsBusy) return;
            ViewModel.IsBusy = true;

            if (_isForgotVerifyCodeValid && _isForgotNewPasswordValid && _isForgotConfirmPasswordValid)
                ViewModel.TryUpdatePasswordCommand.Execute().Subscribe();
            else
            {
                ViewModel.IsBusy = false;

                if (!_isForgotVerifyCodeValid)
                {
                    ForgotPasswordVerifyCode.Focus();
                    return;
                }

                if (!_isForgotNewPasswordValid)
                {
                    ForgotPasswordNewPassword.Focus();
                    return;
                }

                if (!_isForgotConfirmPasswordValid)
                {
                    ForgotPasswordConfirmNewPassword.Focus();
                }
            }
            
        })
        .DisposeWith(d);
    }   
}
