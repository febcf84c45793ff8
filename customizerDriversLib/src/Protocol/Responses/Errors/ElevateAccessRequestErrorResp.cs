/*
 * Error response for an elevate-access request reply whose format was rejected, keeping the raw
 * CBOR tree for ToString. CmdId is fixed to that reply's DevCmd value, so Result always includes
 * the cmd field.
 */
using customizerDriversLib.Utility;

using System.Collections.Generic;

namespace customizerDriversLib.Protocol.Responses.Errors
{
    public class ElevateAccessRequestErrorResp : IResponse
    {
        private readonly Dictionary<string, object> _msg;

        public ElevateAccessRequestErrorResp(Dictionary<string, object> msg)
        {
            _msg = msg;
        }

        public ResponseType RType => ResponseType.CBOR;

        public int? CmdId => (int)DevCmd.ElevateAccessRequestResp; // 0xD0

        public ResponseError Error => ResponseError.ElevateAccessRequestFormat;

        public string
            Result
        {
            get
            {
                // An interpolated string whose doubled braces are literals; it gives {"error":
                // 208, "cmd": N}, with N being the DevCmd value.
                return $"{{\"error\": {Error.ToInt()}, \"cmd\": {CmdId.Value}}}";
            }
        }

        public override string ToString()
        {
            return string.Format("{0} <cmd = {1}, {2}>",
                                 nameof(ElevateAccessRequestErrorResp),
                                 CmdId.Value,
                                 StrUtil.CborObjTreeToString(_msg));
        }
    }
}
