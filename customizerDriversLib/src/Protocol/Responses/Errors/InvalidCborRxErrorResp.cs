/*
 * Error response for CBOR from the device that was judged invalid, holding the raw tree only for
 * the log text of ToString. CmdId is null, so the JSON never names a command.
 */
using customizerDriversLib.Utility;

using System.Collections.Generic;

namespace customizerDriversLib.Protocol.Responses.Errors
{
    public class InvalidCborRxErrorResp : IResponse
    {
        private readonly Dictionary<string, object> _msg;

        public InvalidCborRxErrorResp(Dictionary<string, object> msg)
        {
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
                // Yields {"error": 3001}; the raw tree is not part of the JSON.
                return string.Format("{{\"error\": {0}}}",
                                     Error.ToInt());
            }
        }

        /// <summary>
        /// Never required for this Response type.
        /// </summary>
        public int? CmdId
        {
            get
            {
                return null;
            }
        }

        public ResponseError Error
        {
            get
            {
                return ResponseError.InvalidCborFromDevice;
            }
        }

        public override string ToString()
        {
            // The raw tree is rendered by StrUtil.CborObjTreeToString for logging.
            return "InvalidCborRxErrorResp<raw: " + StrUtil.CborObjTreeToString(_msg) + ">";
        }
    }
}
