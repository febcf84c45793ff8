/*
 * Converts a JSON list of item writes into the CBOR body of command 16. Each item's keys are kept
 * in their order, and a CBOR type is chosen for each value; the JSON's own "cmd" is ignored.
 */
using System.Formats.Cbor;
using System.Linq;
using System.Text.Json;

namespace customizerDriversLib.Entry.Commands
{
    /// <summary>
    /// Writes database items: JSON {"cmd": 16, "data": [{"id": N, "v": value, "t": N, "p": N}, ..]}.
    /// A value is a number, a string, or an array of bytes.
    /// </summary>
    public class WriteCmd : CborMapCmd
    {
        private readonly string _json;

        public WriteCmd(string json)
        {
            _json = json;
        }

        public override int CmdId => 16;

        protected override int FieldCount => 1;

        /// <summary>
        /// Only "data" is read, and each element must be a JSON object whose property count sizes
        /// its CBOR map. Duplicate keys within one object fail under the Strict conformance the
        /// base class's writer uses.
        /// </summary>
        protected override void WriteFields(CborWriter writer)
        {
            writer.WriteTextString("data");
            var items = JsonDocument.Parse(_json).RootElement.GetProperty("data");
            writer.WriteStartArray(items.GetArrayLength());
            foreach (var item in items.EnumerateArray())
            {
                var props = item.EnumerateObject().ToList();
                writer.WriteStartMap(props.Count);
                foreach (var prop in props)
                {
                    writer.WriteTextString(prop.Name);
                    WriteValue(writer, prop.Value);
                }
                writer.WriteEndMap();
            }
            writer.WriteEndArray();
        }

        private static void WriteValue(CborWriter writer, JsonElement value)
        {
            switch (value.ValueKind)
            {
                case JsonValueKind.String:
                    writer.WriteTextString(value.GetString()!);
                    break;
                // Every element must be an integer from 0 to 255, so [1, 255] becomes a two-byte
                // string, while 256 makes GetByte throw.
                case JsonValueKind.Array:
                    writer.WriteByteString(value.EnumerateArray().Select(b => b.GetByte()).ToArray());
                    break;
                // Integers that fit go as unsigned, else as signed, and anything else as a 32-bit
                // float: 5 gives uint 5, -3 gives int -3, 2.5 gives single 2.5. Booleans and null
                // are not numbers, so TryGetUInt64 throws for them.
                default:
                    if (value.TryGetUInt64(out var u))
                        writer.WriteUInt64(u);
                    else if (value.TryGetInt64(out var i))
                        writer.WriteInt64(i);
                    else
                        writer.WriteSingle(value.GetSingle());
                    break;
            }
        }
    }
}
