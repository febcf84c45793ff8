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
    /// Forgot password screen model.
    /// </summary>
    public class ForgotPasswordModel : ReactiveValidationObject
    {
        /// <summary>
        /// Forgot password code.
        /// </summary>
        [Reactive]
        public string Code { get; set; } = null!;

        /// <summary>
        /// New password.
        /// </summary>
        [Reactive]
        public string NewPassword { get; set; } = null!;

        /// <summary>
        /// Confirm new password.
        /// </summary>
        [Reactive]
        public string ConfirmNewPassword { get; set; } = null!;

        /// <summary>
        /// Create a new view model.
        /// </summary>
        public ForgotPasswordModel()
        {
            var passwordValueChanged = this.WhenAnyValue(x => x.NewPassword,
                x => x.ConfirmNewPassword, (password, confirmation) => new
                {
                    Password = password,
                    Confirm = confirmation
                });

            this.ValidationRule(vm => vm.NewPassword, NotEmptyValidation, "Field cannot be empty.");
            this.ValidationRule(vm => vm.NewPassword, NoSpacesValidation, "Field cannot contain spaces.");
            this.ValidationRule(vm => vm.ConfirmNewPassword, NotEmptyValidation,
                "Field cannot be empty.");
            this.ValidationRule(vm => vm.ConfirmNewPassword, NoSpacesValidation,
                "Field cannot contain spaces.");
            this.ValidationRule(vm => vm.NewPassword, PasswordValidation, PasswordValidationMessage);
            this.ValidationRule(vm => vm.ConfirmNewPassword, PasswordValidation, PasswordValidationMessage);
            this.ValidationRule(vm => vm.NewPassword, passwordValueChanged,
                state => state.Password == state.Confirm, _ => "Values do not match.");
            this.ValidationRule(vm => vm.ConfirmNewPassword, passwordValueChanged,
                state => state.Password == state.Confirm, _ => "Values do not match.");

            this.ValidationRule(vm => vm.Code, NotEmptyValidation, "Field cannot be empty.");
            this.ValidationRule(vm => vm.Code, NoSpacesValidation, "Field cannot contain spaces.");
            this.ValidationRule(vm => vm.Code, DigitsOnlyValidation, "Field can only contain numbers.");
        }

        /// <summary>
        /// Clear all values.
        /// </summary>
        public void Reset()
        {
            Code = string.Empty;
            NewPassword = string.Empty;
            ConfirmNewPassword = string.Empty;
        }

        /// <summary>
        /// Ensure the value is not empty.
        /// </summary>
        /// <param name="value">
        /// Input value
        /// </param>
        private static bool NotEmptyValidation(string value) => !string.IsNullOrEmpty((value ?? "").ToString());

        /// <summary>
        /// Ensure value does not contain spaces.
        /// </summary>
        /// <param name="value">
        /// Input value
        /// </param>
        private static bool NoSpacesValidation(string value) => !(((value ?? "").ToString())?.Any(char.IsWhiteSpace) ?? false);

        /// <summary>
        /// Ensure the input only contains digits.
        /// </summary>
        /// <param name="value">
        /// Input value
        /// </param>
        private static bool DigitsOnlyValidation(string value) => ((value ?? "").ToString())?.All(char.IsDigit) ?? false;

        /// <summary>
        /// Enforce a strong password.
        /// 1. minimum of 8 characters.
        /// 2. at least 1 number.
        /// 3. at least 1 special character.
        /// 4. at least 1 lowercase letter.
        /// 5. at least 1 uppercase letter.
        /// </summary>
        /// <param name="value">
        /// Input value
        /// </param>
        private static bool PasswordValidation(string value)
        {
            string val = (value ?? "").ToString();

            if (val.Length < 8) return false;
            if (!val.Any(char.IsDigit)) return false;
            if (!Regex.IsMatch(val, "[\\^\\$\\*\\.\\[\\]\\{\\}\\(\\)\\?\\-\"\\!\\@\\#\\%\\&\\/\\\\\\,\\>\\<\\'\\:\\;\\|_\\~\\`\\+\\=]")) return false; // ^$*.[]{}()?-"!@#%&/\,><':;|_~`+=
            if (!val.Any(char.IsLower)) return false;
            if (!val.Any(char.IsUpper)) return false;

            return true;
        }

        /// <summary>
        /// Enforce a strong password.
        /// 1. minimum of 8 characters.
        /// 2. at least 1 number.
        /// 3. at least 1 special character.
        /// 4. at least 1 lowercase letter.
        /// 5. at least 1 uppercase letter.
        /// </summary>
        /// <param name="value">
        /// Input value
        /// </param>
        private static string PasswordValidationMessage(string value)
        {
            string val = (value ?? "").ToString();

            if (val.Length < 8) return "Field must be at least 8 characters.";
            if (!val.Any(char.IsDigit)) return "Field must contain at least 1 number.";
            if (!Regex.IsMatch(val, "[\\^\\$\\*\\.\\[\\]\\{\\}\\(\\)\\?\\-\"\\!\\@\\#\\%\\&\\/\\\\\\,\\>\\<\\'\\:\\;\\|_\\~\\`\\+\\=]")) return "Field must contain at least 1 special character (^$*.[]{}()?-\"!@#%&/\\,><':;|_~`+=).";
            if (!val.Any(char.IsLower)) return "Field must contain at least 1 lowercase letter.";
            if (!val.Any(char.IsUpper)) return "Field must contain at least 1 uppercase letter.";

            return string.Empty;
        }
    }
}
