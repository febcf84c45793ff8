/*
 * Holds the properties of one database item rather than its value: value type, min, max, access
 * level, priority and ttl, each of which may be null. System.Text.Json writes the id and whichever
 * of these are not null, while Value and ObjValue bundle all six into a tuple that is kept out of
 * the JSON.
 */
using customizerDriversLib.Protocol.Responses.Vals;

using System;
using System.Text.Json.Serialization;

namespace customizerDriversLib.Protocol.Responses.Vals
{
    /// <summary>
    /// JSON should be e.g.{"id": 0, "data": {"v": 3, "n": 0, "x": 1000, "l": 1, "t": -1, "p": 2}}
    /// 
    /// With:
    /// {"v": Datatype, "n": min, "x": max,"l": accessLevel,"p": priority,"t":ttl?}
    /// </summary>
    public class DataItemPropsVal : IVal
    {
        private readonly int _name;
        private readonly DatabaseItemValueType? _valueType;
        private readonly double? _min;
        private readonly double? _max;
        private readonly int? _accessLevel;
        private readonly int? _priority;
        private readonly int? _ttl;

        /// <summary>
        /// The single-letter parameters match the JSON keys in the summary; any of them may be
        /// null, and none are checked.
        /// </summary>
        public DataItemPropsVal(int name, DatabaseItemValueType? v, double? n, double? x, int? l, int? p, int? t)
        {
            _name = name;

            _valueType = v;
            _min = n;
            _max = x;
            _accessLevel = l;
            _priority = p;
            _ttl = t;
        }

        [JsonPropertyName("id")]
        public int Name { get => _name; }

        /// <summary>
        /// WhenWritingDefault drops a null here because null is the default of a nullable type, but
        /// a set value, even 0, is still written.
        /// </summary>
        [JsonPropertyName("v")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public DatabaseItemValueType? ValueType
        {
            get => _valueType;
        }

        [JsonPropertyName("n")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public double? Min { get => _min; }

        [JsonPropertyName("x")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public double? Max { get => _max; }

        [JsonPropertyName("l")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public int? AccessLevel { get => _accessLevel; }

        [JsonPropertyName("p")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public int? Priority { get => _priority; }

        [JsonPropertyName("t")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public int? Ttl { get => _ttl; }

        /// <summary>
        /// Boxes the tuple, so ObjValue hands callers a ValueTuple of six nullables rather than a
        /// single value.
        /// </summary>
        [JsonIgnore]
        public object ObjValue { get => Value; }

        [JsonIgnore]
        public (DatabaseItemValueType?,
                double?,
                double?,
                int?,
                int?, 
                int?)
            Value
        {
            get => (_valueType, _min, _max, _accessLevel, _priority, _ttl);
        }
    }
}
