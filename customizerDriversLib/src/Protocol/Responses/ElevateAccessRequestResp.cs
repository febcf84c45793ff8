/*
 * The successful reply to an elevate-access request, holding the id and data bytes that
 * RespFactory extracted. Result serializes it as JSON in the order error, cmd, id, data, with data
 * written as a number array.
 */
using customizerDriversLib.Utility;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace customizerDriversLib.Protocol.Responses
{
    public class ElevateAccessRequestResp : CborResponse
    {
        private int _id;
        private byte[] _data;

        [JsonPropertyName("cmd")]
        [JsonPropertyOrder(1)]
        public int Cmd => CmdId.Value;

        [JsonPropertyName("id")]
        [JsonPropertyOrder(2)]
        public int Id { get => _id; private set => _id = value; }

        [JsonPropertyName("data")]
        [JsonConverter(typeof(ByteArrayJsonConverter))]
        [JsonPropertyOrder(3)]
        public byte[] Data { get => _data; private set => _data = value; }

        /// <summary>
        /// Pinned to this command, so Cmd never depends on the raw "cmd" key.
        /// </summary>
        [JsonIgnore]
        public override int? CmdId => (int)DevCmd.ElevateAccessRequestResp;

        [JsonConstructor]
        public ElevateAccessRequestResp(int id, byte[] data, Dictionary<string, object> msg) : base(msg)
        {
            _id = id;
            _data = data;
        }

        [JsonIgnore]
        public override string Result => System.Text.Json.JsonSerializer.Serialize(this);

        public override string ToString()
        {
            // Unlike Result, ToString leaves the data bytes out and shows the raw message tree
            // instead.
            return $"ElevateAccessRequestResp <cmd: {CmdId.Value}, ID: {_id}, raw: {StrUtil.CborObjTreeToString(Message)}>";
        }
    }
}
