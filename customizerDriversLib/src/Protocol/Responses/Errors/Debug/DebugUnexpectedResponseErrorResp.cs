/*
 * Reports a CBOR message from the device that the software did not expect, keeping the command id
 * if one was known and the raw tree for ToString.
 */
using customizerDriversLib.Utility;

using System.Collections.Generic;

namespace customizerDriversLib.Protocol.Responses.Errors.Debug
{
    /// <summary>
    /// Our software unexpectedly received a message from device. DEBUG-ONLY Error.
    /// </summary>
    public class DebugUnexpectedResponseErrorResp : IResponse
    {
        private readonly int? _cmd;
        /// <summary>
        /// Raw decoded tree, used only in the ToString text.
        /// </summary>
        private readonly Dictionary<string, object> _msg;

        public DebugUnexpectedResponseErrorResp(int? cmd, Dictionary<string, object> msg)
        {
            _cmd = cmd;
            _msg = msg;
        }

        public ResponseType RType
        {
            get
            {
                return ResponseType.CBOR;
            }
        }

        public int? CmdId
        {
            get
            {
                return _cmd;
            }
        }
        public ResponseError Error
        {
            get
            {
                return ResponseError.DebugUnexpectedResponse;
            }
        }

        public string
            Result
        {
            get
            {
                // The cmd field appears only when a command id was given: cmd 12 gives {"error":
                // 9999, "cmd": 12}, and null gives {"error": 9999}.
                return
                    string
                    .Format("{{\"error\": {0}{1}}}",
                            Error.ToInt(),
                            _cmd.HasValue ? ", \"cmd\": " + _cmd.Value : "");
            }
        }

        public override string ToString()
        {
            // The log text shows the whole tree through StrUtil.CborObjTreeToString.
            return "DebugUnexpectedResponseErrorResp <raw: " +
                   StrUtil.CborObjTreeToString(_msg) +
                   ">";
        }
    }
}
