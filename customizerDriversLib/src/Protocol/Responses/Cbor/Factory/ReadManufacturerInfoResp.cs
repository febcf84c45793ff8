/*
 * Builds and formats the response to command 4, whose manufacturer details arrive as a CBOR
 * payload nested in the outer message's "data" byte string. Create decodes that inner payload with
 * CborLib, takes pid, config, job and sn when each is present with the expected type, and keeps
 * the outer raw message for the base class. Result serializes the public properties as JSON in
 * their declared order, leaving out any absent field. ToString builds a log line ending with the
 * raw CBOR tree.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using customizerDriversLib.Cbor;
using customizerDriversLib.Interop;
using customizerDriversLib.Utility;

namespace customizerDriversLib.Protocol.Responses.Cbor.Factory
{
	public class ReadManufacturerInfoResp : CborResponse
	{
		private readonly int? _pid;
		private readonly string _config;
		private readonly string _job;
		private readonly string _sn;

		/// <summary>
		/// Private, so instances come only from Create.
		/// </summary>
		private ReadManufacturerInfoResp( int? pid, string config, string job, string sn, Dictionary<string, object> msg ) :
			base( msg )
		{
			this._pid = pid;
			this._config = config;
			this._job = job;
			this._sn = sn;
		}

		[JsonPropertyName("cmd")]
		[JsonPropertyOrder(1)]
		public int Cmd => this.CmdId.Value;

		[JsonPropertyName("pid")]
		[JsonPropertyOrder(2)]
		[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
		public int? Pid => this._pid;

		[JsonPropertyName("config")]
		[JsonPropertyOrder(3)]
		[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
		public string Config => this._config;

		[JsonPropertyName("job")]
		[JsonPropertyOrder(4)]
		[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
		public string Job => this._job;
		
		[JsonPropertyName("sn")]
		[JsonPropertyOrder(5)]
		[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
		public string Sn => this._sn;

		[JsonIgnore]
		public override int? CmdId => 4;

		[JsonIgnore]
		public override string Result
		{
			get
			{
				return JsonSerializer.Serialize( this );
			}
		}

		public override string ToString()
		{
			// A separator is written only before the second and later fields that are present.
			bool addSep = false;
			string ret = $"{nameof( ReadManufacturerInfoResp )}: <";

			if ( this._pid != null )
			{
				ret += $"pid: {this._pid}";
				addSep = true;
			}

			if ( this._config != null )
			{
				if ( addSep )
				{
					ret += ", ";
				}
				ret += "config: " + this._config;
				addSep = true;
			}

			if ( this._job != null )
			{
				if ( addSep )
				{
					ret += ", ";
				}
				ret += "job: " + this._job;
				addSep = true;
			}

			if ( this._sn != null )
			{
				if ( addSep )
				{
					ret += ", ";
				}
				ret += "sn: " + this._sn;
				addSep = true;
			}

			// The raw tree is always appended with a leading separator, whichever fields were
			// present.
			ret += ", raw: " + StrUtil.CborObjTreeToString( base.Message );

			return ret;
		}

		public static IResponse Create( Dictionary<string, object> rawData )
		{
			ReadManufacturerInfoResp response = null;

			// Returns null when "data" is missing, is not a byte array, or cannot be decoded.
			if ( rawData.TryGetValue( "data", out Object dataVar ) )
			{
				if ( dataVar is byte[] payload )
				{
					Dictionary<string, Object> innerMessage = null;
					try
					{
						innerMessage = new CborLib().Process( payload );
					}
					catch ( Exception )
					{
						return null;
					}

					int? pid = null;
					if ( innerMessage.TryGetValue( "pid", out Object pidVal ) )
					{
						// pid is accepted only as UInt32; any other type leaves it null.
						// Convert.ToInt32 throws OverflowException for values above int.MaxValue.
						if ( pidVal is UInt32 pidUInt32 )
						{
							pid = Convert.ToInt32( pidUInt32 );
						}
					}

					string config = null;
					if ( innerMessage.TryGetValue( "config", out Object configVar ) )
					{
						// A non-string value becomes null through "as" instead of failing.
						config = configVar as String;
					}

					string job = null;
					if ( innerMessage.TryGetValue( "job", out Object jobVar ) )
					{
						job = jobVar as String;
					}

					string sn = null;
					if ( innerMessage.TryGetValue( "sn", out Object snVar ) )
					{
						sn = snVar as String;
					}

					// The outer rawData, not the decoded inner map, is stored as the message.
					response = new ReadManufacturerInfoResp( pid, config, job, sn, rawData );
				}
			}
			return response;
		}
	}
}
