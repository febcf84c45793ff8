/*
 * Response for command 151 that keeps the raw message and reports only its error code and command
 * number as a small JSON object.
 */
using System.Collections.Generic;
using customizerDriversLib.Protocol.Responses.Errors;

namespace customizerDriversLib.Protocol.Responses.Cbor
{
	public class UnsecureResp : CborResponse
	{
		public UnsecureResp(Dictionary<string, object> msg) : base(msg)
		{

		}
		public override int? CmdId => 151;

		public override string Result => $"{{\"error\": {Error.ToInt()}, \"cmd\": {this.CmdId.Value}}}";
	}
}
