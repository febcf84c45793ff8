/*
 * Error response for a CBOR message from the device that was not recognised, keeping the command
 * id it arrived with and the raw tree. Result gives the JSON error with the command, and ToString
 * gives the log text with the tree.
 */
using customizerDriversLib.Utility;

using System.Collections.Generic;

namespace customizerDriversLib.Protocol.Responses.Errors
{
    public class UnknownCborErrorResp : IResponse
    {
        private readonly int _cmd;
        /// <summary>
        /// Raw decoded tree, read only by ToString.
        /// </summary>
        private readonly Dictionary<string, object> _msg;

        public UnknownCborErrorResp(int cmd, Dictionary<string, object> msg)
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

        public string Result
        {
            get
            {
                // The id is a plain int, so cmd is always present: cmd 48 gives {"error": 3003,
                // "cmd": 48}.
                return string.Format("{{\"error\": {0}, \"cmd\": {1}}}",
                                     Error.ToInt(),
                                     _cmd);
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
                return ResponseError.UnknownCborFromDevice;
            }
        }

        public override string ToString()
        {
            return string.Format("{0}: < cmd = {1}, {2}>",
                                 nameof(UnknownCborErrorResp),
                                 _cmd,
                                 StrUtil.CborObjTreeToString(_msg));
        }
    }
}
