/*
 * Keeps a parameter's enabled state tied to a mode parameter and clamps its raw value between two
 * other parameters. Invoke looks up the invoking parameter and the mode parameter in versionData
 * by key. It enables the invoker only while the mode's raw value equals ModeRawValue, then applies
 * the optional Lesser floor and Greater ceiling. The returned flag reports whether the enabled
 * state or the value of the invoker changed.
 */
using System;
using System.Linq;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace Generated
{
    public class ManualMaintainValidatorArgs
    {
        // Mode
        [JsonRequired]
        public string ModeId { get; set; }

        [JsonRequired]
        public uint ModeRawValue { get; set; }

        [System.ComponentModel.DefaultValue(null)]
        public string Lesser { get; set; } = null;

        [System.ComponentModel.DefaultValue(null)]
        public string Greater { get; set; } = null;
    }

    public class ManualMaintainValidator : Validator<ManualMaintainValidatorArgs>
    {
        public ManualMaintainValidator(ManualMaintainValidatorArgs args, params string[] paramNames) : base(ValidatorType.ManualMaintainValidator, args, paramNames)
        {
        }

        public override bool Invoke(VersionData versionData, string invokerId)
        {
            var result = false;

            if (Args == null)
            {
                throw new InvalidOperationException(nameof(ManualMaintainValidatorArgs) + " should not be null.");
            }

            // Enumerable.First throws InvalidOperationException when no parameter has the key, so
            // the invoker and mode keys must both exist.
            var invoker = versionData.Parameters.First(x => x.Key == invokerId);
            // Kept in a local so the ceiling check compares against a value the floor may already
            // have raised.
            uint overrideValue = (uint)invoker.ValueRaw;
            var mode = versionData.Parameters.First(x => x.Key == Args.ModeId);
            uint modeValue = (uint)mode.ValueRaw;

            // Mode
            if (modeValue != Args.ModeRawValue)
            {
                if (invoker.IsEnabled == true)
                {
                    invoker.IsEnabled = false;
                    result = true;
                }
            }
            else
            {
                if (invoker.IsEnabled == false)
                {
                    invoker.IsEnabled = true;
                    result = true;
                }
            }

            // Auto Lesser with param
            if (Args.Lesser != null)
            {
                // Clamping runs whatever enabled state was just set, so a disabled parameter is
                // still kept in range.
                uint other = (uint)versionData.Parameters.First(x => x.Key == Args.Lesser).ValueRaw;
                if (overrideValue < other)
                {
                    overrideValue = other;
                    invoker.ValueRaw = overrideValue;
                    result = true;
                }
            }

            // Auto Greater with param
            if (Args.Greater != null)
            {
                uint other = (uint)versionData.Parameters.First(x => x.Key == Args.Greater).ValueRaw;
                // This check runs after the floor, so the ceiling wins when the two cross: a value
                // of 5 with floor 10 and ceiling 8 is raised to 10, then lowered to 8.
                if (overrideValue > other)
                {
                    overrideValue = other;
                    invoker.ValueRaw = overrideValue;
                    result = true;
                }
            }

            return result;
        }
    }
}
