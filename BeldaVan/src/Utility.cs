/*
 * Converts JSON text to CBOR, encoded as a hex string, and back, walking the item tree recursively
 * with one reader or writer passed through each call. Maps, arrays, text, integers, floats,
 * booleans and null carry over. Integer map keys in CBOR become text property names in JSON and
 * come back as text keys.
 */
using System.Formats.Cbor;
using System.Globalization;
using System.Text.Json;

namespace BeldaVan;

/// <summary>JSON text &lt;-&gt; CBOR as a hex string.</summary>
public static class Utility
{
    public static string ConvertCborToJson(this string hex)
    {
        var reader = new CborReader(Convert.FromHexString(hex.Trim()));
        using var stream = new MemoryStream();
        // The writer is disposed, which flushes its output, before the stream is read below;
        // reading inside the block could miss buffered bytes.
        using (var writer = new Utf8JsonWriter(stream))
        {
            ReadItem(reader, writer);
        }

        // Only one top-level item is accepted, and anything left after it is an error.
        if (reader.BytesRemaining != 0) throw new FormatException("Trailing bytes after the CBOR item.");
        return System.Text.Encoding.UTF8.GetString(stream.ToArray());
    }

    private static void ReadItem(CborReader reader, Utf8JsonWriter writer)
    {
        switch (reader.PeekState())
        {
            case CborReaderState.StartMap:
                reader.ReadStartMap();
                writer.WriteStartObject();
                while (reader.PeekState() != CborReaderState.EndMap)
                {
                    // Keys must be text or integers; an integer key such as 7 is written as the
                    // property name "7".
                    writer.WritePropertyName(reader.PeekState() == CborReaderState.TextString
                        ? reader.ReadTextString()
                        : reader.ReadInt64().ToString(CultureInfo.InvariantCulture));
                    ReadItem(reader, writer);
                }
                reader.ReadEndMap();
                writer.WriteEndObject();
                break;
            case CborReaderState.StartArray:
                reader.ReadStartArray();
                writer.WriteStartArray();
                while (reader.PeekState() != CborReaderState.EndArray) ReadItem(reader, writer);
                reader.ReadEndArray();
                writer.WriteEndArray();
                break;
            case CborReaderState.TextString: writer.WriteStringValue(reader.ReadTextString()); break;
            case CborReaderState.UnsignedInteger: writer.WriteNumberValue(reader.ReadUInt64()); break;
            // ReadInt64 throws for negative integers below long.MinValue, which CBOR can encode.
            case CborReaderState.NegativeInteger: writer.WriteNumberValue(reader.ReadInt64()); break;
            case CborReaderState.HalfPrecisionFloat:
            case CborReaderState.SinglePrecisionFloat:
            // Half and single precision values are widened to double.
            case CborReaderState.DoublePrecisionFloat: writer.WriteNumberValue(reader.ReadDouble()); break;
            case CborReaderState.Boolean: writer.WriteBooleanValue(reader.ReadBoolean()); break;
            case CborReaderState.Null: reader.ReadNull(); writer.WriteNullValue(); break;
            // Byte strings, tags, undefined and other simple values land here and are rejected.
            default: throw new FormatException($"Unsupported CBOR item: {reader.PeekState()}");
        }
    }

    public static string ConvertJsonToCbor(string json, out int size)
    {
        var writer = new CborWriter();
        using (var doc = JsonDocument.Parse(json))
        {
            WriteItem(doc.RootElement, writer);
        }

        var bytes = writer.Encode();
        // size is the encoded byte count, which is half the length of the returned hex string.
        size = bytes.Length;
        return Convert.ToHexString(bytes);
    }

    private static void WriteItem(JsonElement element, CborWriter writer)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                // A null length starts an indefinite-length map, so the property count need not be
                // known in advance.
                writer.WriteStartMap(null);
                foreach (var p in element.EnumerateObject())
                {
                    writer.WriteTextString(p.Name);
                    WriteItem(p.Value, writer);
                }
                writer.WriteEndMap();
                break;
            case JsonValueKind.Array:
                writer.WriteStartArray(null);
                foreach (var item in element.EnumerateArray()) WriteItem(item, writer);
                writer.WriteEndArray();
                break;
            case JsonValueKind.String: writer.WriteTextString(element.GetString()!); break;
            case JsonValueKind.Number:
                // Non-negative integers become unsigned CBOR integers and negative ones signed
                // integers. Anything else, such as 1.5 or an integer beyond 64 bits, is written as
                // a double.
                if (element.TryGetUInt64(out var u)) writer.WriteUInt64(u);
                else if (element.TryGetInt64(out var l)) writer.WriteInt64(l);
                else writer.WriteDouble(element.GetDouble());
                break;
            case JsonValueKind.True: writer.WriteBoolean(true); break;
            case JsonValueKind.False: writer.WriteBoolean(false); break;
            default: writer.WriteNull(); break;
        }
    }
}
