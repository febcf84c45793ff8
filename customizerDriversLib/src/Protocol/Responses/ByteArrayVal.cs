/*
 * Holds one database item whose data is a byte array and lets System.Text.Json write it as an id
 * and a hex string.
 */
using customizerDriversLib.Utility;

using System.Text.Json.Serialization;

namespace customizerDriversLib.Protocol.Responses
{
    /// <summary>
    /// JSON should be e.g. {"id":0,"data":"00010203"}
    /// </summary>
    public class ByteArrayVal : IVal
    {
        private readonly int _name;
        private readonly byte[] _value;

        public ByteArrayVal(int name, byte[] value)
        {
            _name = name;
            _value = value;
        }

        [JsonPropertyName("id")]
        public int Name { get => _name; }

        [JsonIgnore]
        public object ObjValue { get => _value; }

        [JsonIgnore]
        public byte[] Value { get => _value; }

        /// <summary>
        /// Recomputed on every read by StrUtil.ByteArrayToString, so the JSON carries text while
        /// Value and ObjValue, both ignored by the serializer, keep the raw array.
        /// </summary>
        [JsonPropertyName("data")]
        public string Hex { get => StrUtil.ByteArrayToString(_value); }
    }
}
