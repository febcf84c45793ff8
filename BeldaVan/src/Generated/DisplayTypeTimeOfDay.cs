/*
 * Validates a raw uint as minutes since midnight and clamps it to the day's range. It then scales
 * and rounds the value through PrecisionRounder.
 */
using System;

namespace Generated
{
	public class DisplayTypeTimeOfDay : ViewBase
	{
		public const double MinMinutes = 0;
		/// <summary>
		/// 1439 is 23 * 60 + 59, the last minute of a day.
		/// </summary>
		public const double MaxMinutes = 1439;

		public DisplayTypeTimeOfDay() : base(ViewType.TimeOfDay, ValueRangeType.Reference) { }

		/// <summary>
		/// Formula: value * scale + offset.
		/// </summary>
		internal override bool Validate<TRaw, TScaled>(VersionData? data, Parameter? param, TRaw value, out TScaled? result) where TScaled : default
		{
			var caller = nameof(DisplayTypeTimeOfDay);

			if (value is not uint)
			{
				DataLogger.Log(param!, DataLogType.Message, $"[{caller}] Received an unknown type: {value.GetType().FullName} for parameter {param!.Key}.");
				result = default;
				return false;
			}

			var rawVal = (double)Convert.ChangeType(value, typeof(double));

			// Out-of-range values are clamped, not rejected: 1500 becomes 1439 and validation
			// still returns true.
			if (rawVal > MaxMinutes)
				rawVal = MaxMinutes;

			if (rawVal < 0)
				rawVal = 0;

			var res = PrecisionRounder.Round((rawVal * param.Scale) + param.Offset, param.Resolution, param.Increment);

			result = (TScaled?)Convert.ChangeType(res, typeof(TScaled));

			return true;
		}
	}
}
