/*
 * Checks that a raw uint selection is one of the values in a named value map and substitutes a
 * default when it is not. The chosen value is then scaled by the parameter and rounded through
 * PrecisionRounder.
 */
using System;
using System.Linq;
using System.Text.Json.Serialization;

namespace Generated
{
	public class DisplayTypeDropdown : ViewBase
	{
		/// <summary>
		/// Contains a key value to a items(value key pairs for drop down list).
		/// </summary>
		[JsonRequired]
		public string ValueMap { get; set; }

		public DisplayTypeDropdown() : base(ViewType.Dropdown, ValueRangeType.ValueMap) { }

		/// <summary>
		/// Formula: value * scale + offset.
		/// </summary>
		internal override bool Validate<TRaw, TScaled>(VersionData? data, Parameter? param, TRaw value, out TScaled? result) where TScaled : default
		{
			var caller = nameof(DisplayTypeDropdown);

			if (value is not uint)
			{
				DataLogger.Log(param!, DataLogType.Message, $"[{caller}] Received an unknown type: {value.GetType().FullName} for parameter {param!.Key}.");
				result = default;
				return false;
			}

			var resVal = (uint)Convert.ChangeType(value, typeof(uint));

			if (!data!.ValueMap().TryGetValue(ValueMap, out var vm))
			{
				DataLogger.Log(param!, DataLogType.Message, $"[{caller}] ValueMap {ValueMap} does not exist int the current product value maps for parameter {param!.Key}.");
				result = default;
				return false;
			}

			// An unknown value falls back to the parameter's Default, or to the first map entry
			// when Default is null; if that default is also missing from the map, the first entry
			// wins. Example: map values 1, 2 and 5 with raw 3 and Default 7 give 1. An empty map
			// makes First throw.
			if (vm.All(x => Convert.ToUInt32(x.Value) != resVal))
			{
				DataLogger.Log(param!, DataLogType.Message, $"[{caller}] Value {resVal} does not exist in the value map {ValueMap} for the current product from parameter {param!.Key}.");
				var def = param!.Default ?? vm.First().Value;
				var defaultRaw = (uint)Convert.ChangeType(def, typeof(uint));
				if (vm.All(x => Convert.ToUInt32(x.Value) != defaultRaw))
					defaultRaw = Convert.ToUInt32(vm.First().Value);
				DataLogger.Log(param!, DataLogType.Message, $"[{caller}] Setting default raw value of {defaultRaw} for parameter {param!.Key}.");
				resVal = defaultRaw;
			}

			// A value replaced above still returns true, so callers see success with the
			// substituted value.
			var res = PrecisionRounder.Round((resVal * param.Scale) + param.Offset, param.Resolution, param.Increment);

			result = (TScaled?)Convert.ChangeType(res, typeof(TScaled));

			return true;
		}
	}
}
