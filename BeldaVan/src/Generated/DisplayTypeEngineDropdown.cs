/*
 * Checks a raw engine Id against the engines of a version and returns it as a scaled value. Input
 * that is not a uint, or a version with no engines, fails. An unknown Id is swapped for a fallback
 * Id.
 */
using System;
using System.Linq;

namespace Generated
{
    public class DisplayTypeEngineDropdown : ViewBase
    {
        public DisplayTypeEngineDropdown() : base(ViewType.EngineDropdown, ValueRangeType.Reference)
        {
        }

        internal override bool Validate<TRaw, TScaled>(VersionData data, Parameter param, TRaw value, out TScaled result)
        {
            // Any raw type other than a boxed uint is rejected without trying a conversion.
            if (value is not uint)
            {
                DataLogger.Log(param, DataLogType.Message, $"[{nameof(DisplayTypeEngineDropdown)}] Received an unknown type: {value.GetType().FullName} for parameter {param.Key}.");
                result = default; return false;
            }

            // Check engineID is part of supported engine for current product
            uint resVal = (uint)Convert.ChangeType(value, typeof(uint));
            var engines = data.Engines();
            // With no engines there is no Id to fall back to, so validation fails.
            if (!engines.Any())
            {
                DataLogger.Log(param, DataLogType.Message, $"[{nameof(DisplayTypeEngineDropdown)}] No engines exist in the target version to be used for parameter {param.Key}.");
                result = default; return false;
            }

            // An unknown Id still succeeds. If param.Default is null or is not an engine Id, the
            // first engine's Id is used.
            if (engines.All(x => x.Id != resVal))
            {
                DataLogger.Log(param, DataLogType.Message, $"[{nameof(DisplayTypeEngineDropdown)}] Engine Id {resVal} does not exist in supported engines for the current product from parameter {param.Key}.");

                // Use default value in this case only, not most recently known value
                var defaultRaw = (uint)Convert.ChangeType(param.Default ?? Convert.ToUInt32(engines.First().Id), typeof(uint));
                // Just used the Id of the first engine ...
                if (engines.All(x => x.Id != defaultRaw))
                    defaultRaw = Convert.ToUInt32(engines.First().Id);

                DataLogger.Log(param, DataLogType.Message, $"[{nameof(DisplayTypeEngineDropdown)}] Setting default raw value of {defaultRaw} for parameter {param.Key}.");
                resVal = defaultRaw;
            }

            // For example, Id 3 with Scale 2 and Offset 1 gives 7, before rounding by Resolution
            // and Increment.
            double resValScaled = PrecisionRounder.Round((resVal * param.Scale) + param.Offset, param.Resolution, param.Increment);
            result = (TScaled)Convert.ChangeType(resValScaled, typeof(TScaled));
            return true;
        }
    }
}
