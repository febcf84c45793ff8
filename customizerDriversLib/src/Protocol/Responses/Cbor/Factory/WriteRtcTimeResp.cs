/*
 * Wraps the acknowledgement for command 19. Create accepts any message unchecked, and Result
 * reports only the error code and command number as a hand-built JSON object of the form {"error":
 * <code>, "cmd": 19}.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using customizerDriversLib.Interop;
using customizerDriversLib.Protocol.Responses.Errors;

namespace customizerDriversLib.Protocol.Responses.Cbor.Factory
{
	public class WriteRtcTimeResp : CborResponse
	{
		private WriteRtcTimeResp(Dictionary<string,object> msg) : base(msg)
		{

		}

		[JsonIgnore]
		public override string Result => $"{{\"error\": {this.Error.ToInt()}, \"cmd\": {this.CmdId.Value}}}";

		[JsonPropertyName("cmd")]
		public int Cmd => this.CmdId.Value;

		[JsonIgnore]
		public override int? CmdId => 19;

		public override string ToString()
		{
			return "WriteRtcTimeResp <raw: " + Utility.StrUtil.CborObjTreeToString( Message ) + ">";
		}

		public static IResponse Create( Dictionary<string, object> data )
		{ 
			return new WriteRtcTimeResp( data );
		}
	}
}
