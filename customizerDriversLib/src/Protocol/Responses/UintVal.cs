/*
 * Holds one database item with a uint value, which System.Text.Json writes as id and data;
 * ObjValue boxes the same uint and stays out of the JSON.
 */
using System.Text.Json.Serialization;

namespace customizerDriversLib.Protocol.Responses
{
    public class UintVal : IVal
    {
        private readonly int _name;
        private readonly uint _value;

        public UintVal(int name, uint value)
        {
            _name = name;
            _value = value;
        }

        [JsonPropertyName("id")]
        public int Name { get => _name; }

        [JsonIgnore]
        public object ObjValue { get => _value; }

        [JsonPropertyName("data")]
        public uint Value { get => _value; }
    }
}
