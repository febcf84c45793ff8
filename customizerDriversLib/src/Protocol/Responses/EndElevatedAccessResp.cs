/*
 * Reply that ends elevated access. It implements IResponse directly rather than through
 * CborResponse and keeps the raw dictionary only for ToString.
 */
using customizerDriversLib.Protocol.Responses.Errors;
using customizerDriversLib.Utility;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace customizerDriversLib.Protocol.Responses
{
    public class EndElevatedAccessResp : IResponse
    {
        private readonly Dictionary<string, object> _rawData;

        public EndElevatedAccessResp(Dictionary<string, object> rawData)
        {
            _rawData = rawData;
        }

        public ResponseType RType => ResponseType.CBOR;

        public int? CmdId => (int)DevCmd.EndElevatedAccess;

        public ResponseError Error => ResponseError.NoError;

        /// <summary>
        /// Hand-built JSON holding just the integer form of the error and the fixed command id.
        /// </summary>
        public string Result => $"{{\"error\": {Error.ToInt()}, \"cmd\": {CmdId.Value}}}";

        public override string ToString()
        {
            return $"EndElevatedAccessResp <raw: {StrUtil.CborObjTreeToString(_rawData)}>";
        }
    }
}
