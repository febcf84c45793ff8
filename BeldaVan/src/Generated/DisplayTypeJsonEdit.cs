/*
 * Defines a JSON-editing view with two optional descriptors that default to null: a compare value,
 * and an input signal tied to a value map key. Its validation admits only strings before
 * delegating to ViewBase.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace Generated
{
	public class JsonEditSimpleCompareValue
	{
		[JsonRequired]
		public string NameKey { get; set; }
		public string? CommentKey { get; set; }
	}

	public class JsonEditSimpleInputSignal
	{
		[JsonRequired]
		public string NameKey { get; set; }
		public string? CommentKey { get; set; }
		/// <summary>
		/// Unlike the name and comment keys, this key names a value map, and deserialization fails
		/// if it is missing.
		/// </summary>
		[JsonRequired]
		public string ValueMap { get; set; }
	}

	public class DisplayTypeJsonEdit : ViewBase
	{
		[DefaultValue(null)]
		public JsonEditSimpleCompareValue? SimpleCompareValue { get; set; }

		[DefaultValue(null)]
		public JsonEditSimpleInputSignal? SimpleInputSignal { get; set; }

		public DisplayTypeJsonEdit() : base(ViewType.JsonEdit, ValueRangeType.None) { ClipToMaxLength = false; }

		/// <summary>
		/// Formula: value * scale + offset.
		/// </summary>
		internal override bool Validate<TRaw, TScaled>(VersionData? data, Parameter? param, TRaw value, out TScaled? result) where TScaled : default
		{
			var caller = nameof(DisplayTypeJsonEdit);

			// Non-string values are logged and rejected.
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
