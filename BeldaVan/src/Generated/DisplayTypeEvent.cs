/*
 * Defines an event view with no value range. Its validation accepts only string raw values, logs
 * and rejects others, and defers everything else to ViewBase.
 */
namespace Generated
{
	public class DisplayTypeEvent : ViewBase
	{
		public DisplayTypeEvent() : base(ViewType.Event, ValueRangeType.None) { ClipToMaxLength = false; }

		/// <summary>
		/// Formula: value * scale + offset.
		/// </summary>
		internal override bool Validate<TRaw, TScaled>(VersionData? data, Parameter? param, TRaw value, out TScaled? result) where TScaled : default
		{
			var caller = nameof(DisplayTypeEvent);

			// Rejection returns false with a default result before base validation runs.
			if (value is not string)
			{
				DataLogger.Log(param!, DataLogType.Message, $"[{caller}] Received an unknown type: {value.GetType().FullName} for parameter {param!.Key}.");
				result = default;
				return false;
			}

			return base.Validate<TRaw, TScaled>(data, param, value, out result);
		}
	}
}
