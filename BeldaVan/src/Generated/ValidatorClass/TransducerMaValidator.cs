/*
 * Enables or disables a parameter according to the scaled value of a setup parameter. When that
 * value is neither 45 nor 20, a disabled invoker is enabled and reset with SetDefault. When it is
 * 45 or 20, an enabled invoker is disabled and its scaled value is forced to 100 or 0, depending
 * on Is20Ma.
 */
using System;
using System.Linq;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace Generated
{
    public class TransducerMaValidator : Validator<TransducerMaValidatorArgs>
    {
        public TransducerMaValidator(TransducerMaValidatorArgs args, params string[] paramNames) : base(ValidatorType.TransducerMaValidator, args, paramNames)
        {
        }

        public override bool Invoke(VersionData versionData, string invokerId)
        {
            var result = false;

            if (Args == null)
            {
                throw new InvalidOperationException(nameof(TransducerMaValidatorArgs) + " should not be null.");
            }

            var invoker = versionData.Parameters.First(x => x.Key == invokerId);
            // Declared dynamic, so the comparisons below are bound at run time to whatever type
            // ValueScaled holds.
            dynamic setupValue = versionData.Parameters.First(x => x.Key == Args.SetupKey).ValueScaled;

            // Each branch also tests the current enabled state, so a repeat call with the same
            // setup value changes nothing and returns false.
            if (setupValue != 45 && setupValue != 20 && !invoker.IsEnabled)
            {
                invoker.IsEnabled = true;
                invoker.SetDefault();
                result = true;
            }
            else if ((setupValue == 45 || setupValue == 20) && invoker.IsEnabled)
            {
                invoker.IsEnabled = false;
                // Is20Ma true gives 100, false gives 0.
                invoker.ValueScaled = Args.Is20Ma ? 100d : 0d;
                result = true;
            }

            return result;
        }
    }
}
