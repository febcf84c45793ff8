/*
 * Describes an action-editing view whose settings come from JSON: localization keys for named
 * sections, and for each integer action type its name, comment, property resources and optional
 * maps and allowed address types. Validate admits only string values and hands them to the
 * ViewBase check.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Generated
{
	public class ActionEditItem
	{
		/// <summary>
		/// JsonRequired makes System.Text.Json deserialization fail when this property is absent
		/// from the JSON. The same holds for each marked property below.
		/// </summary>
		[JsonRequired]
		public string NameKey { get; set; }
		public string? CommentKey { get; set; }
	}

	public class ActionEditTypeArgs
	{
		public ParameterType[]? AllowedAddressTypes { get; set; }
		public string? PriorityMap { get; set; }
		public string? MessageTypeMap { get; set; }
		public string? LedStateMap { get; set; }
		public string? SystemResponseMap { get; set; }
	}

	public class ActionEditSection
	{
		[JsonRequired]
		public string Key { get; set; }
		[JsonRequired]
		public string NameKey { get; set; }
		[JsonRequired]
		public string CommentKey { get; set; }
	}

	public class ActionEditType
	{
		[JsonRequired]
		public string NameKey { get; set; }
		public string? CommentKey { get; set; }
		public Dictionary<string, ActionEditItem>? PropResources { get; set; }
		public ActionEditTypeArgs? Args { get; set; }
	}

	public class DisplayTypeActionEdit : ViewBase
	{
		[JsonRequired]
		public string ActionTypeKey { get; set; }

		[JsonRequired]
		public string ActionTypeMap { get; set; }

		[JsonRequired]
		public ActionEditSection[] Sections { get; set; }

		/// <summary>
		/// Keyed by an integer action type; each entry carries that type's localization keys and
		/// optional arguments.
		/// </summary>
		[JsonRequired]
		public Dictionary<int, ActionEditType> ActionTypes { get; set; }

		public DisplayTypeActionEdit() : base(ViewType.ActionEdit, ValueRangeType.None) { ClipToMaxLength = false; }

		/// <summary>
		/// Formula: value * scale + offset.
		/// </summary>
		internal override bool Validate<TRaw, TScaled>(VersionData? data, Parameter? param, TRaw value, out TScaled? result) where TScaled : default
		{
			var caller = nameof(DisplayTypeActionEdit);

			// Any non-string raw value is logged and rejected with a default result, so base
			// validation only ever sees strings.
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
