/*
 * Overwrites a parameter's raw value with a fixed value when it equals, or differs from, another
 * parameter's raw value. Invoke reads the invoker and the compare parameter by key, uses
 * SetWhenEqual to decide whether equality or inequality triggers, and only then writes
 * RawSetValue, returning whether that write happened.
 */
using System;
using System.Linq;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace Generated
{
    public class SetValueWhenValidatorArgs
    {
        [JsonRequired]
        public string CompareId { get; set; }

        [JsonRequired]
        public bool SetWhenEqual { get; set; }

        [JsonRequired]
        public uint RawSetValue { get; set; }
    }

    public class SetValueWhenValidator : Validator<SetValueWhenValidatorArgs>
    {
        public SetValueWhenValidator(SetValueWhenValidatorArgs args, params string[] paramNames) : base(ValidatorType.SetValueWhenValidator, args, paramNames)
        {
        }

        public override bool Invoke(VersionData versionData, string invokerId)
        {
            var result = false;

            if (Args == null)
            {
                throw new InvalidOperationException(nameof(SetValueWhenValidatorArgs) + " should not be null.");
            }

            // First throws if either key is absent from the parameters.
            var invoker = versionData.Parameters.First(x => x.Key == invokerId);
            uint invokerValue = (uint)invoker.ValueRaw;
            var compare = versionData.Parameters.First(x => x.Key == Args.CompareId);
            uint compareValue = (uint)compare.ValueRaw;
            
            if (Args.SetWhenEqual == true && invokerValue == compareValue)
            {
                result = true;
            }

            if (Args.SetWhenEqual == false && invokerValue != compareValue)
            {
                result = true;
            }

            // The write is not skipped when the invoker already holds RawSetValue, so each trigger
            // returns true: invoker 3, compare 3, SetWhenEqual true and RawSetValue 3 still give
            // true.
            if (result == true)
            {
                invoker.ValueRaw = Args.RawSetValue;
            }

            return result;
        }
    }
}
