using System;
using System.Linq;
using System.Text.RegularExpressions;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ReactiveUI.Validation.Extensions;
using ReactiveUI.Validation.Helpers;

namespace Customizer.Models
{
    /// <summary>
    /// Sign in or create account screen model.
    /// </summary>
    public class UserAccountModel : ReactiveValidationObject
    {
        /// <summary>
        /// Full name (create account only).
        /// </summary>
        [Reactive]
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// E-mail, the user name.
        /// </summary>
        [Reactive]
        public string Email { get; set; } = string.Empty;

        /// <summary>
        /// Password.
        /// </summary>
        [Reactive]
        public string Password { get; set; } = string.Empty;

        /// <summary>
        /// Confirm password (create account only).
        /// </summary>
        [Reactive]
        public string ConfirmPassword { get; set; } = string.Empty;

        /// <summary>
        /// Verification code sent by e-mail.
        /// </summary>
        [Reactive]
        public string VerifyCode { get; set; } = string.Empty;

        /// <summary>
        /// Create a new model.
        /// </summary>
        /// <param name="isCreate">
        /// True for creating an account: the name, a strong password and its confirmation are checked.
        /// </param>
        public UserAccountModel(bool isCreate)
        {
            this.ValidationRule(vm => vm.Email, NotEmptyValidation, "Field cannot be empty.");
            this.ValidationRule(vm => vm.Email, EmailValidation, "Field must be a valid e-mail address.");
            this.ValidationRule(vm => vm.Password, NotEmptyValidation, "Field cannot be empty.");
            this.ValidationRule(vm => vm.VerifyCode, NotEmptyValidation, "Field cannot be empty.");
            this.ValidationRule(vm => vm.VerifyCode, DigitsOnlyValidation, "Field can only contain numbers.");

            if (!isCreate)
            {
                return;
            }

            var passwordValueChanged = this.WhenAnyValue(x => x.Password,
                x => x.ConfirmPassword, (password, confirmation) => new
                {
                    Password = password,
                    Confirm = confirmation
                });

            this.ValidationRule(vm => vm.Name, NotEmptyValidation, "Field cannot be empty.");
            this.ValidationRule(vm => vm.Password, NoSpacesValidation, "Field cannot contain spaces.");
            this.ValidationRule(vm => vm.Password, PasswordValidation, PasswordValidationMessage);
            this.ValidationRule(vm => vm.ConfirmPassword, NotEmptyValidation, "Field cannot be empty.");
            this.ValidationRule(vm => vm.ConfirmPassword, passwordValueChanged,
                state => state.Password == state.Confirm, _ => "Values do not match.");
        }

        /// <summary>
        /// Clear all values.
        /// </summary>
        public void Reset()
        {
            Name = string.Empty;
            Email = string.Empty;
            WipeSecrets();
        }

        /// <summary>
        /// Clear the password fields and the verification code.
        /// </summary>
        public void WipeSecrets()
        {
            Password = string.Empty;
            ConfirmPassword = string.Empty;
            VerifyCode = string.Empty;
        }

        private static bool NotEmptyValidation(string value) => !string.IsNullOrEmpty(value);

        private static bool NoSpacesValidation(string value) => !(value ?? "").Any(char.IsWhiteSpace);

        private static bool DigitsOnlyValidation(string value) => (value ?? "").All(char.IsDigit);

        private static bool EmailValidation(string value) =>
            Regex.IsMatch(value ?? "", @"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        /// <summary>
        /// Enforce a strong password: 8 characters, a number, a special character, a lower and an upper case letter.
        /// </summary>
        private static bool PasswordValidation(string value) => string.IsNullOrEmpty(PasswordValidationMessage(value));

        private static string PasswordValidationMessage(string value)
        {
            string val = value ?? "";

            if (val.Length < 8) return "Field must be at least 8 characters.";
            if (!val.Any(char.IsDigit)) return "Field must contain at least 1 number.";
            if (!Regex.IsMatch(val, "[\\^\\$\\*\\.\\[\\]\\{\\}\\(\\)\\?\\-\"\\!\\@\\#\\%\\&\\/\\\\\\,\\>\\<\\'\\:\\;\\|_\\~\\`\\+\\=]")) return "Field must contain at least 1 special character (^$*.[]{}()?-\"!@#%&/\\,><':;|_~`+=).";
            if (!val.Any(char.IsLower)) return "Field must contain at least 1 lowercase letter.";
            if (!val.Any(char.IsUpper)) return "Field must contain at least 1 uppercase letter.";

            return string.Empty;
        }
    }
}
