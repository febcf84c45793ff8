/*
 * Decides indicator visibility by comparing one parameter's raw value, whole or as a single bit,
 * against the configured value, and stores the outcome in the Args.ShouldShowIndicator flag, which
 * persists between calls. Invoke returns true whenever the indicator is set to show, and also when
 * it changes from shown to hidden. It returns false when the indicator should be hidden and
 * already was, so the result depends on earlier calls.
 */
namespace Generated;

using BeldaVan;
using BeldaVan.Models;

public class ShowIndicatorValidator : Validator<ShowIndicatorValidatorArgs> {
    public ShowIndicatorValidator(ShowIndicatorValidatorArgs args, params string[] paramNames) : base(ValidatorType.ShowIndicatorValidator, args, paramNames){ }

    public override bool Invoke(VersionData versionData, string invokerId) {
        var rVal = false;

        if (Args == null) {
            throw new InvalidOperationException("ShowIndicatorValidatorArgs should not be null.");
        }
        
        // First throws if no parameter has the configured key.
        var targetParameter = versionData.Parameters.First(x => x.Key == Args.CompareParameterKey);
        var originalValueShort = (uint)(dynamic)targetParameter.ValueRaw;
        
        if (Args.IsCompareBitField) {
            // This moves the wanted bit into the lowest place. For example, value 5 (binary 101)
            // with CompareRawValue 2 gives 5 >> 2 = 1, so bit 2 counts as set.
            var isSet = ((originalValueShort >> Convert.ToInt32(Args.CompareRawValue)) & 1) == 1;
            
            if (Args.ShowWhenEqualOrBitSet) {
                if (isSet) Args.ShouldShowIndicator = true;
                else {
                    // A hide that is already in effect reports false, so only a change from shown
                    // to hidden reports true.
                    if (!Args.ShouldShowIndicator) return rVal;
                    Args.ShouldShowIndicator = false;
                }
            } else {
                if (isSet) {
                    if (!Args.ShouldShowIndicator) return rVal;
                    Args.ShouldShowIndicator = false;
                }
                else Args.ShouldShowIndicator = true;
            }
        } else {
            if (Args.ShowWhenEqualOrBitSet) {
                if (originalValueShort == Args.CompareRawValue) Args.ShouldShowIndicator = true;
                else {
                    if (!Args.ShouldShowIndicator) return rVal;
                    Args.ShouldShowIndicator = false;
                }
            } else {
                if (originalValueShort == Args.CompareRawValue) {
                    if (!Args.ShouldShowIndicator) return rVal;
                    Args.ShouldShowIndicator = false;
                }
                else Args.ShouldShowIndicator = true;
            }
        }

        rVal = true;

        return rVal;
    }
}
