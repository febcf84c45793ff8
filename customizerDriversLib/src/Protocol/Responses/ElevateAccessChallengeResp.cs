/*
 * The successful reply to an elevate-access challenge, holding the id, t and token values that
 * RespFactory extracted. Result serializes the object as JSON in the order error, cmd, id, t,
 * token, with the token written as a number array. JsonIgnore keeps the raw message out of that
 * output.
 */
using customizerDriversLib.Utility;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace customizerDriversLib.Protocol.Responses
{
    public class ElevateAccessChallengeResp : CborResponse
    {
        private readonly int _id;
        private readonly int _t;
        private readonly byte[] _token;

        [JsonPropertyName("cmd")]
        [JsonPropertyOrder(1)]
        public int Cmd => CmdId.Value;

        [JsonPropertyName("id")]
        [JsonPropertyOrder(2)]
        public int Id => _id;

        [JsonPropertyName("t")]
        [JsonPropertyOrder(3)]
        public int T => _t;


        [JsonPropertyName("token")]
        [JsonConverter(typeof(ByteArrayJsonConverter))]
        [JsonPropertyOrder(4)]
        public byte[] Token => _token;


        /// <summary>
        /// Fixed rather than read from the message, so Cmd and Result report this command whatever
        /// the raw "cmd" entry holds.
        /// </summary>
        [JsonIgnore]
        public override int? CmdId => (int)DevCmd.ElevateAccessChallengeResp;


        [JsonConstructor]
        public ElevateAccessChallengeResp(int id, int t, byte[] key, Dictionary<string, object> msg) : base(msg)
        {
            _id = id;
            _t = t;
            _token = key;
        }

        [JsonIgnore]
        public override string Result => System.Text.Json.JsonSerializer.Serialize(this);

        public override string ToString()
        {
            // Only the token length is printed here, not the token bytes.
            return $"ElevateAccessChallengeResp <cmd: {CmdId.Value}, ID: {_id}, t: {_t}, token-length: {_token.Length}, raw: {StrUtil.CborObjTreeToString(Message)}>";
        }
    }
}
