/*
 * The CBOR reply to a DFU-entry command. CmdId is fixed rather than read from the message, and
 * Result is hand-built JSON holding only the integer error code and that command.
 */
using customizerDriversLib.Protocol.Responses.Errors;
using customizerDriversLib.Utility;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.Text.Json;

namespace customizerDriversLib.Protocol.Responses
{
    public class EnterDfuResp : CborResponse
    {
        [JsonConstructor]
        public EnterDfuResp(Dictionary<string, object> msg) : base(msg) { }

        public override string Result => $"{{\"error\": {Error.ToInt()}, \"cmd\": {CmdId.Value}}}";

        /// <summary>
        /// Unlike its sibling classes, this property sets no JsonPropertyOrder.
        /// </summary>
        [JsonPropertyName("cmd")]
        public int Cmd => CmdId.Value;

        public override int? CmdId => (int)DevCmd.EnterDfu;

        public override string ToString()
        {
            return $"EnterDfuResp <raw: {StrUtil.CborObjTreeToString(Message)}>";
        }
    }
}
