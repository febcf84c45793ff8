using System.Text.Json.Serialization;

namespace Generated
{
	public class DisplayTypeDropdownInput : ViewBase
	{
		/// <summary>
		/// Contains a key value to a items(value key pairs for drop down list).
		/// </summary>
		[JsonRequired]
		public string ValueMap { get; set; }

		public DisplayTypeDropdownInput() : base(ViewType.DropdownInput, ValueRangeType.MinMax) { }

		/// <summary>
		/// Formula: value * scale + offset.
		/// </summary>
		internal override bool Validate<TRaw, TScaled>(VersionData? data, Parameter? param, TRaw value, out TScaled? result) where TScaled : default
		{
			var caller = nameof(DisplayTypeDropdownInput);

			if (value is not uint)
			{
				DataLogger.Log(param!, DataLogType.Message, $"[{caller}] Received an unknown type: {value.GetType().FullName} for parameter {param!.Key}.");
				result = default;
				return false;
			}

			return base.Validate<TRaw, TScaled>(data, param, value, out result);
		}
	}
}
