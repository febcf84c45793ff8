/*
 * Holds one database item with an int value, which System.Text.Json writes as id and data;
 * ObjValue boxes the same int and stays out of the JSON.
 */
using System.Text.Json.Serialization;

namespace customizerDriversLib.Protocol.Responses
{
    public class IntVal : IVal
    {
        private readonly int _name;
        private readonly int _value;

        public IntVal(int name, int value)
        {
            _name = name;
            _value = value;
        }

        [JsonPropertyName("id")]
        public int Name { get => _name; }

        [JsonIgnore]
        public object ObjValue { get => _value; }

        [JsonPropertyName("data")]
        public int Value { get => _value; }
    }
}
