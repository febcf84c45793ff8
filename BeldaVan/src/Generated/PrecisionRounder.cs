/*
 * Snaps a value to the nearest multiple of an increment, with ties away from zero, then rounds to
 * a given number of decimal places. It works in decimal to limit binary floating-point error.
 */
using System;
using System.Numerics;

namespace Generated
{
	public static class PrecisionRounder
	{
		public static double Round(double value, int resolution, double increment)
				=> Round(Convert.ToDecimal(value), resolution, Convert.ToDecimal(increment));

		public static double Round(decimal value, int resolution, decimal increment)
		{
			if (increment == decimal.Zero)
				throw new InvalidOperationException("Increment cannot be zero.");

			var incrementsInValue = decimal.Round(value / increment, MidpointRounding.AwayFromZero);
			var res = incrementsInValue * increment;

			if (resolution > 0)
			{
				var multNum = Convert.ToDecimal(Math.Pow(10, resolution));
				// Math.Round on decimal rounds halves to even. Example: 2.37 with increment 0.25
				// gives 2.25, and resolution 1 then gives 2.2.
				res = Math.Round(res * multNum) / multNum;
			}
			else
			{
				res = Math.Round(res);
			}

			return Convert.ToDouble(res);
		}
	}
}
