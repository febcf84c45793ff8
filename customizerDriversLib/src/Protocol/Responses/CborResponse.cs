/*
 * Base class for CBOR replies that keeps the decoded message dictionary and supplies the shared
 * IResponse members: a CBOR type, a command id read from the "cmd" key, and a NoError error
 * serialized first under "error". Result throws unless a subclass overrides it, and subclasses
 * often pin CmdId to a fixed command.
 */
using customizerDriversLib.Protocol.Responses.Errors;
using customizerDriversLib.Utility;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace customizerDriversLib.Protocol.Responses
{
    public abstract class CborResponse : IResponse
    {
        private readonly Dictionary<string, object> _msg;

        public CborResponse(Dictionary<string, object> msg)
        {
            _msg = msg;
        }

        [JsonIgnore]
        public ResponseType RType => ResponseType.CBOR;

        public virtual string Result => throw new NotImplementedException();

        [JsonIgnore]
        public Dictionary<string, object> Message => _msg;

        [JsonIgnore]
        public virtual int? CmdId
        {
            get
            {
                // Convert.ToInt32 accepts whichever boxed integer type the decoder produced for
                // "cmd". A missing key gives null.
                if (_msg.TryGetValue("cmd", out var obj)) return Convert.ToInt32(obj);
                return null;
            }
        }

        [JsonPropertyName("error")]
        [JsonPropertyOrder(0)]
        public ResponseError Error => ResponseError.NoError;

        public override string ToString()
        {
            return $"{GetType().Name}: <raw: {StrUtil.CborObjTreeToString(_msg)}>";
        }
    }
}
