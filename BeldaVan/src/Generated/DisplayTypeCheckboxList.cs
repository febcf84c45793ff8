/*
 * Treats a parameter's raw uint as a bit set whose allowed bit positions come from a named value
 * map in the product data. It keeps only those bits, then returns the result scaled by the
 * parameter and rounded through PrecisionRounder.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Serialization;

namespace Generated
{
	public class DisplayTypeCheckboxList : ViewBase
	{
		/// <summary>
		/// Contains a key value to a items(value key pairs for drop down list).
		/// </summary>
		[JsonRequired]
		public string ValueMap { get; set; }

		public DisplayTypeCheckboxList() : base(ViewType.CheckboxList, ValueRangeType.ValueMap) { }

		/// <summary>
		/// Formula: value * scale + offset.
		/// </summary>
		internal override bool Validate<TRaw, TScaled>(VersionData? data, Parameter? param, TRaw value, out TScaled? result) where TScaled : default
		{
			var caller = nameof(DisplayTypeCheckboxList);

			if (value is not uint)
			{
				DataLogger.Log(param!, DataLogType.Message, $"[{caller}] Received an unknown type: {value.GetType().FullName} for parameter {param!.Key}.");
				result = default;
				return false;
			}

			var rawVal = (uint)Convert.ChangeType(value, typeof(uint));

			if (!data!.ValueMap().TryGetValue(ValueMap, out var vm))
			{
				DataLogger.Log(param!, DataLogType.Message, $"[{caller}] ValueMap {ValueMap} does not exist in the current product value maps for parameter {param!.Key}.");
				result = default;
				return false;
			}

			uint resVal = 0;

			// Each map value is a bit index, and bits of the raw value at positions not named in
			// the map are cleared. Example: raw 11 (bits 0, 1 and 3) with map values 0 and 3 gives
			// 9; an empty map gives 0.
			foreach (var item in vm)
			{
				var bitIdx = Convert.ToInt32(item.Value);

				// An index outside 0 to 31 throws rather than returning false, since a uint holds
				// only 32 bits.
				if (bitIdx < 0 || bitIdx > 31)
					throw new InvalidDataException("Bit index in value map must be a value ranging from 0 to 31.");

				var has = ((rawVal >> bitIdx) & 1) != 0;
				resVal |= (uint)(has ? (1 << bitIdx) : 0);
			}

			var res = PrecisionRounder.Round((resVal * param.Scale) + param.Offset, param.Resolution, param.Increment);

			result = (TScaled?)Convert.ChangeType(res, typeof(TScaled));

			return true;
		}
	}
}
