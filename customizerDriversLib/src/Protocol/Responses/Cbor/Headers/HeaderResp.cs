/*
 * Holds the device header reply for command 8. Manufacturer, platform and firmware version are
 * fixed at construction, and optional build details are filled in afterwards by the static Create,
 * which copies each known key only when its value has the expected type. The class also serves as
 * IDeviceInfo and IConnectionResp: it returns itself as DeviceInfo, reports Informational status,
 * and marks every device detail it lacks as null or not available. Result serializes the
 * JSON-visible properties in declared order with relaxed escaping, which leaves HTML-sensitive and
 * non-ASCII characters unescaped.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using customizerDriversLib.Entry;
using customizerDriversLib.Protocol.Responses.Connections;
using customizerDriversLib.Utility;

namespace customizerDriversLib.Protocol.Responses.Cbor.Headers
{
	public class HeaderResp : CborResponse, IDeviceInfo, IConnectionResp
	{
		private readonly string _manufacturer;
		private readonly int _platform;
		private readonly string _firmwareVersion;
		/// <summary>
		/// These fields stay null or zero unless Create finds a matching key with the right type.
		/// </summary>
		private string _app;
		private byte[] _gitHash;
		private int? _compileTime;
		private string _gitBranch;
		private int _gitStatus;
		private string _userName;
		private string _computerName;
		private string _gccVersion;

		public HeaderResp(string manufacturer, int platform, string version, Dictionary<string, object> msg) :
			base(msg)
		{
			this._manufacturer = manufacturer;
			this._platform = platform;
			this._firmwareVersion = version;
		}

		[JsonPropertyName("cmd")]
		[JsonPropertyOrder(1)]
		public int Cmd => this.CmdId.Value;

		[JsonIgnore]
		public override int? CmdId => 8;

		[JsonPropertyName("manufacturer")]
		[JsonPropertyOrder(2)]
		public string Manufacturer => this._manufacturer;

		[JsonPropertyName("platform")]
		[JsonPropertyOrder(3)]
		public int PlatformId => this._platform;

		[JsonPropertyName("version")]
		[JsonPropertyOrder(4)]
		public string FirmwareVersion => this._firmwareVersion;

		[JsonPropertyName("app")]
		[JsonPropertyOrder(5)]
		[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
		public string App
		{
			get => this._app;
			// Private setters mean only code inside this class, in practice Create, can fill these
			// values after construction.
			private set => this._app = value;
		}

		[JsonPropertyName("gitHash")]
		[JsonPropertyOrder(6)]
		[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
		public byte[] GitHash
		{
			get => this._gitHash;
			private set => this._gitHash = value;
		}

		[JsonPropertyName("compileTime")]
		[JsonPropertyOrder(7)]
		[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
		public int? CompileTime
		{
			get => this._compileTime;
			private set => this._compileTime = value;
		}

		[JsonPropertyName("gitBranch")]
		[JsonPropertyOrder(8)]
		[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
		public string GitBranch
		{
			get => this._gitBranch;
			private set => this._gitBranch = value;
		}

		/// <summary>
		/// Being a plain int with WhenWritingDefault, GitStatus is left out of the JSON whenever it
		/// is 0.
		/// </summary>
		[JsonPropertyName("gitStatus")]
		[JsonPropertyOrder(9)]
		[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
		public int GitStatus
		{
			get => this._gitStatus;
			private set => this._gitStatus = value;
		}

		[JsonPropertyName("userName")]
		[JsonPropertyOrder(10)]
		[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
		public string UserName
		{
			get => this._userName;
			private set => this._userName = value;
		}

		[JsonPropertyName("computerName")]
		[JsonPropertyOrder(11)]
		[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
		public string ComputerName
		{
			get => this._computerName;
			private set => this._computerName = value;
		}

		[JsonPropertyName("gccVersion")]
		[JsonPropertyOrder(12)]
		[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
		public string GccVersion
		{
			get => this._gccVersion;
			private set => this._gccVersion = value;
		}

		[JsonIgnore]
		public override string Result
		{
			get
			{
				// Options are built anew on every read of Result.
				JsonSerializerOptions options = new JsonSerializerOptions
				{
					Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
				};
				return JsonSerializer.Serialize( this, options );
			}
		}

		public override string ToString()
		{
			return $"{GetType().Name}: <manufacturer: {_manufacturer}, platform: {_platform}, firmwareVersion: {_firmwareVersion}, raw: {base.ToString()}>";
		}

		/// <summary>
		/// Mutates an already constructed response and returns nothing; missing or mistyped keys
		/// are skipped silently. Several dictionary keys differ from the JSON names: "git branch",
		/// "git status", "USERNAME", "COMPUTERNAME" and "gccVer".
		/// </summary>
		public static void Create( HeaderResp response, Dictionary<string, object> dataDict )
		{

			if ( dataDict.TryGetValue( "app", out Object appVal ) )
			{
				if ( appVal is String str4 )
				{
					response.App = str4;
				}
			}

			if ( dataDict.TryGetValue( "gitHash", out Object gitHashVar ) )
			{
				if ( gitHashVar is byte[] bArr )
				{
					response.GitHash = bArr;
				}
			}

			if ( dataDict.TryGetValue( "compileTime", out Object compileTimeVal ) )
			{
				// Going through long and then an unchecked cast keeps all 32 bits, so a uint above
				// int.MaxValue wraps negative. For example, 0x80000000 becomes -2147483648.
				if ( compileTimeVal is int or uint )
				{
					response.CompileTime = unchecked( (int)Convert.ToInt64( compileTimeVal ) );
				}
			}

			if ( dataDict.TryGetValue( "git branch", out Object gitBranchVal ) )
			{
				if ( gitBranchVal is string str )
				{
					response.GitBranch = str;
				}
			}

			if ( dataDict.TryGetValue( "git status", out Object gitStatusVal ) )
			{
				// Here Convert.ToInt32 is used directly, so a uint above int.MaxValue throws
				// OverflowException instead of wrapping.
				if ( gitStatusVal is int or uint )
				{
					response.GitStatus = Convert.ToInt32( gitStatusVal );
				}
			}

			if ( dataDict.TryGetValue( "USERNAME", out Object userNameVal ) )
			{
				if ( userNameVal is string str2 )
				{
					response.UserName = str2;
				}
			}

			if ( dataDict.TryGetValue( "COMPUTERNAME", out Object compNameVal ) )
			{
				if ( compNameVal is string str3 )
				{
					response.ComputerName = str3;
				}
			}

			if ( dataDict.TryGetValue( "gccVer", out Object gccVersionVal ) )
			{
				if ( gccVersionVal is string str4 )
				{
					response.GccVersion = str4;
				}
			}
		}

		#region IDeviceInfo

		/// <summary>
		/// The header carries no device ID, serial number, USB IDs or descriptions, so these
		/// members report null or NotAvailable.
		/// </summary>
		[JsonIgnore]
		public int? DeviceId => null;

		[JsonIgnore]
		public StringParam SerialNumber => StringParam.NotAvailable();

		/// <summary>
		/// The explicit interface member wraps the same version in a StringParam, while the public
		/// FirmwareVersion stays a plain string for JSON.
		/// </summary>
		[JsonIgnore]
		StringParam IDeviceInfo.FirmwareVersion => new StringParam( this._firmwareVersion );

		[JsonIgnore]
		public int? Platform => this._platform;

		[JsonIgnore]
		public int? Product => null;

		[JsonIgnore]
		public StringParam FriendlyName => StringParam.NotAvailable();

		[JsonIgnore]
		public StringParam ComPortName => StringParam.NotAvailable();

		[JsonIgnore]
		public StringParam DeviceDescription => StringParam.NotAvailable();

		[JsonIgnore]
		public StringParam ManufacturerDescription => StringParam.NotAvailable();

		[JsonIgnore]
		public StringParam ManufacturerName => StringParam.NotAvailable();

		[JsonIgnore]
		public RefParam<Version> UsbVersion => RefParam<Version>.NotAvailable();

		[JsonIgnore]
		int? IDeviceInfo.UsbVid => null;

		[JsonIgnore]
		int? IDeviceInfo.UsbPid => null;

		[JsonIgnore]
		public DeviceStatus? Status => null;

		[JsonIgnore]
		public ConnectionStatusType ConnectionStatus => ConnectionStatusType.Informational;

		/// <summary>
		/// The response supplies its own device information.
		/// </summary>
		[JsonIgnore]
		public IDeviceInfo DeviceInfo => this;

		#endregion
	}
}
