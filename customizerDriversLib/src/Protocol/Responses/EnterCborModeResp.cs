/*
 * An ASCII reply recognised when the trimmed text starts with "CBOR". Create returns null for any
 * other text, so RespFactory moves on to the next parser.
 */
using System;

namespace customizerDriversLib.Protocol.Responses
{
    public class EnterCborModeResp : AsciiResponse
    {
        public static IResponse? Create(string rawData)
        {
            IResponse? resp = null;
            if (rawData.StartsWith("CBOR"))
            {
                resp = new EnterCborModeResp(rawData);
            }
            return resp;
        }

        public EnterCborModeResp(string msg) : base(msg) { }

        public override string ToString()
        {
            return "EnterCborModeResp : " + Message;
        }
    }
}
