/*
 * Carries an exception thrown while a CBOR message tree from the device was being processed,
 * together with that tree. The JSON from Result holds only the error code, while ToString adds the
 * tree and the exception for logs.
 */
using customizerDriversLib.Utility;

using System;
using System.Collections.Generic;

namespace customizerDriversLib.Protocol.Responses.Errors.Debug
{
    public class DebugProcessCborTreeCrash : IResponse
    {
        /// <summary>
        /// Decoded CBOR map as received; only ToString reads it.
        /// </summary>
        private readonly Dictionary<string, object> _msg;
        private readonly Exception _e;

        public DebugProcessCborTreeCrash(Dictionary<string, object> msg, Exception e)
        {
            _msg = msg;
            _e = e;
        }

        /// <summary>
        /// Never used for this Response type.
        /// </summary>
        public int? CmdId
        {
            get
            {
                return null;
            }
        }

        public ResponseType
            RType
        {
            get
            {
                // Typed as CBOR rather than error, though Error still reports the crash.
                return ResponseType.CBOR;
            }
        }

        public Exception
            Exception
        {
            get
            {
                return _e;
            }
        }

        public ResponseError Error
        {
            get
            {
                return ResponseError.DebugCrashProccessingCborTree;
            }
        }

        public string Result
        {
            get
            {
                // Gives {"error": 9998}; the tree and the exception stay out of the JSON, and
                // CmdId is null, so no cmd field is added.
                return string.Format("{{\"error\": {0}}}",
                                     Error.ToInt());
            }
        }

        public override string ToString()
        {
            return string.Format("{0} <CBOR: {1}, e: {2}>",
                                 nameof(DebugProcessCborTreeCrash),
                                 StrUtil.CborObjTreeToString(_msg),
                                 _e);
        }
    }
}
