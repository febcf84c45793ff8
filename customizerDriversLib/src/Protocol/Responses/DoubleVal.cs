/*
 * Holds one database item with a double value, which System.Text.Json writes as id and data;
 * ObjValue boxes the same double and stays out of the JSON.
 */
using System.Text.Json.Serialization;

namespace customizerDriversLib.Protocol.Responses
{
    public class DoubleVal : IVal
    {
        private readonly int _name;
        private readonly double _value;

        public DoubleVal(int name, double value)
        {
            _name = name;
            _value = value;
        }

        [JsonPropertyName("id")]
        public int Name { get => _name; }

        [JsonIgnore]
        public object ObjValue { get => _value; }

        [JsonPropertyName("data")]
        public double Value { get => _value; }
    }
}
