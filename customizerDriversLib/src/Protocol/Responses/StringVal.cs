/*
 * Holds one database item with a string value, which System.Text.Json writes as id and data;
 * ObjValue returns the same string and stays out of the JSON.
 */
using System.Text.Json.Serialization;

namespace customizerDriversLib.Protocol.Responses
{
    public class StringVal : IVal
    {
        private readonly int _name;
        private readonly string _value;

        public StringVal(int name, string value)
        {
            _name = name;
            _value = value;
        }

        [JsonPropertyName("id")]
        public int Name { get => _name; }

        [JsonIgnore]
        public object ObjValue { get => _value; }

        [JsonPropertyName("data")]
        public string Value { get => _value; }
    }
}
