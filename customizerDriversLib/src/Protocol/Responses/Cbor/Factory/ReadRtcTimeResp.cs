/*
 * Parses and formats the response to command 3 from the top-level time, lhr and lmin fields of the
 * CBOR message. Create returns null unless all three keys exist with accepted integer types.
 * Result serializes cmd, time, lhr and lmin as JSON.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using customizerDriversLib.Interop;

namespace customizerDriversLib.Protocol.Responses.Cbor.Factory
{
	public class ReadRtcTimeResp : CborResponse
	{
		private readonly int _time;
		private readonly int _lhr;
		private readonly int _lmin;

		private ReadRtcTimeResp( int time, int lhr, int lmin, Dictionary<string, object> msg ) :
			base( msg )
		{
			this._time = time;
			this._lhr = lhr;
			this._lmin = lmin;
		}

		[JsonPropertyName("cmd")]
		[JsonPropertyOrder(1)]
		public int Cmd => this.CmdId.Value;

		[JsonPropertyName("time")]
		[JsonPropertyOrder(2)]
		public int Time => this._time;

		[JsonPropertyName("lhr")]
		[JsonPropertyOrder(3)]
		public int Lhr => this._lhr;

		[JsonPropertyName("lmin")]
		[JsonPropertyOrder(4)]
		public int Lmin => this._lmin;

		[JsonIgnore]
		public override int? CmdId => 3;

		[JsonIgnore]
		public override string Result => JsonSerializer.Serialize( this );

		public override string ToString()
		{
			return $"{nameof( ReadRtcTimeResp )} <time: {this._time}, lhr: {this._lhr}, lmin: {this._lmin}>";
		}

		public static IResponse Create( Dictionary<string, object> rawData )
		{
			ReadRtcTimeResp response = null;

			if ( rawData.TryGetValue( "time", out Object dataVar ) &&
				rawData.TryGetValue( "lhr", out Object lhrVar ) &&
				rawData.TryGetValue( "lmin", out Object lminVar ) )
			{
				// time may arrive as UInt32 or UInt64. It is widened to long here and then cast to
				// int when the response is constructed.
				if ( dataVar is UInt64 || dataVar is UInt32 )
				{
					long time = Convert.ToInt64( dataVar );

					// lmin is accepted only as UInt32; any other type makes Create return null.
					if ( lminVar is UInt32 )
					{
						UInt32 uLmin = (UInt32)lminVar;

						int lhr = 0;

						// Unlike lmin, lhr may also be a signed Int32, so a negative hour value
						// passes through unchanged.
						if ( lhrVar is UInt32 )
						{
							lhr = Convert.ToInt32( lhrVar );
						}
						else if ( lhrVar is Int32 )
						{
							int lhrInt = (Int32)lhrVar;
							lhr = lhrInt;
						}
						else
						{
							return null;
						}
						response = new ReadRtcTimeResp( (int)time, lhr, (int)uLmin, rawData );
					}
				}
			}
			return response;
		}
	}
}
