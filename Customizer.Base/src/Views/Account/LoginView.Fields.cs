/*
 * Declares the LoginView controls and state fields for the sign-in, create-account, progress,
 * message and forgot-password areas, and connects the controls once the layout is built.
 * InitializeComponent runs InitializeLayout first, then reads the view's name scope and, by
 * reflection, assigns each non-public instance field whose name matches a registered element and
 * whose type accepts that element. Any field without a match keeps its default, so a control stays
 * null if the layout never names it. If the name scope is null, no field is set at all.
 */
using Avalonia.Controls;
using Customizer.Components.Transitions;
using Customizer.ViewModels.Account;

namespace Customizer.Views.Account
{
    public partial class LoginView : ViewBase<LoginViewModel>
    {
        /// <summary>
        /// Validation flags, one per checked input and all starting false; the reflection loop
        /// never overwrites them, because a named control can never be an instance of bool.
        /// </summary>
        private bool _isSignInEmailValid = false;
        private bool _isSignInPasswordValid = false;
        private bool _isSignInVerifyCodeValid = false;
        private bool _isCreateAccountNameValid = false;
        private bool _isCreateAccountEmailValid = false;
        private bool _isCreateAccountNewPasswordValid = false;
        private bool _isCreateAccountConfirmPasswordValid = false;
        private bool _isCreateAccountVerifyCodeValid = false;
        private bool _isForgotNewPasswordValid = false;
        private bool _isForgotConfirmPasswordValid = false;
        private bool _isForgotVerifyCodeValid = false;

        /// <summary>
        /// Each control field is matched to the element whose name equals the field name exactly,
        /// so renaming one side without the other leaves the field null, with no error raised.
        /// </summary>
        internal Image HeaderImage;
        internal Transitioner TransitionMaster;

        /// <summary>
        /// Slides and transitioners are filled the same way; a TransitionerSlide field only
        /// receives an element that is a TransitionerSlide or derives from it.
        /// </summary>
        internal TransitionerSlide MasterSignInSlide;
        internal Transitioner SignInTransitioner;
        internal TransitionerSlide SignInEmailSlide;
        internal TextBox SignInEmail;
        internal TextBlock SignInEmailValidation;
        internal Button SignInNeedAccount;
        internal Button SignInEmailNext;
        internal TransitionerSlide SignInPassSlide;
        internal TextBlock SignInPassSlideHeader;
        internal TextBox SignInPassword;
        internal TextBlock SignInPasswordValidation;
        internal Button SignInForgotPasswordButton;
        internal Button SignInPassSlideBack;
        internal Button SignInManuallyButton;
        internal TransitionerSlide SignInVerifySlide;
        internal TextBlock SignInVerifySubHeader;
        internal TextBox SignInVerifyCode;
        internal TextBlock SignInVerifyValidation;
        internal Button SignInVerifyResendButton;
        internal Button SignInVerifyCancelButton;
        internal Button SignInVerifySubmitButton;

        internal TransitionerSlide MasterCreateAccountSlide;
        internal Transitioner CreateAccountTransitioner;
        internal TransitionerSlide CreateAccountEmailSlide;
        internal TextBox CreateAccountName;
        internal TextBlock CreateAccountNameValidation;
        internal TextBox CreateAccountEmail;
        internal TextBlock CreateAccountEmailValidation;
        internal Button CreateAccountAlreadyHaveAccount;
        internal Button CreateAccountNext;
        internal TransitionerSlide CreateAccountPasswordSlide;
        internal TextBlock CreateAccountPasswordHeader;
        internal TextBox CreateAccountNewPassword;
        internal TextBlock CreateAccountNewPasswordValidation;
        internal TextBox CreateAccountConfirmNewPassword;
        internal TextBlock CreateAccountConfirmNewPasswordValidation;
        internal Button CreateAccountPasswordSlideBack;
        internal Button CreateAccountPasswordSubmit;
        internal TransitionerSlide CreateAccountVerifySlide;
        internal TextBlock CreateAccountVerifySubHeader;
        internal TextBox CreateAccountVerifyCode;
        internal TextBlock CreateAccountVerifyValidation;
        internal Button CreateAccountVerifyResendButton;
        internal Button CreateAccountVerifyCancelButton;
        internal Button CreateAccountVerifySubmitButton;

        internal TransitionerSlide MasterProgressSlide;
        internal TextBlock ProgressSlideTextBlock;

        internal TransitionerSlide MasterMessageSlide;
        /// <summary>
        /// The type check uses IsInstanceOfType, so an element of a type derived from
        /// FAIconSourceElement also fills this field.
        /// </summary>
        internal FluentAvalonia.UI.Controls.FAIconSourceElement MessageSlideIcon;
        internal TextBlock MessageSlideTextBlock;
        internal Button MessageSlideOkButton;

        internal TransitionerSlide MasterForgotPasswordSlide;
        internal TextBlock ForgotPasswordSubHeader;
        internal TextBox ForgotPasswordVerifyCode;
        internal TextBlock ForgotPasswordVerifyCodeValidation;
        internal TextBox ForgotPasswordNewPassword;
        internal TextBlock ForgotPasswordNewPasswordValidation;
        internal TextBox ForgotPasswordConfirmNewPassword;
        internal TextBlock ForgotPasswordConfirmNewPasswordValidation;
        internal Button ForgotPasswordSlideCancel;
        internal Button ForgotPasswordSubmit;

        // Builds the page (InitializeLayout) and fills the fields above from its name scope.
        private void InitializeComponent()
        {
            InitializeLayout();
            var scope = NameScope.GetNameScope(this);
            foreach (var field in typeof(LoginView).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
                if (scope?.Find(field.Name) is { } element && field.FieldType.IsInstanceOfType(element))
                    field.SetValue(this, element);
        }
    }
}
