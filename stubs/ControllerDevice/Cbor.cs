// Stands in for a controller's CBOR codec: the maps the controller receives and sends.
using System.Collections;
using System.Formats.Cbor;

namespace ControllerDevice;

/// <summary>
/// This stub handles only part of CBOR. It encodes just the value kinds listed below, it reads only
/// text-string map keys, and it measures only definite-length items.
/// </summary>
internal static class Cbor
{
    /// <summary>
    /// Encodes a map. Values: integers, float, string, byte[], a nested map (list of (key, value)) or an array (IList).
    /// </summary>
    public static byte[] Encode(List<(string, object)> map)
    {
        var writer = new CborWriter(CborConformanceMode.Lax);
        Write(writer, map);
        return writer.Encode();
    }

    private static void Write(CborWriter writer, object value)
    {
        switch (value)
        {
            case List<(string, object)> map:
                writer.WriteStartMap(map.Count);
                foreach (var (key, item) in map)
                {
                    writer.WriteTextString(key);
                    Write(writer, item);
                }
                writer.WriteEndMap();
                break;
            case Dictionary<string, object> dict:
                Write(writer, dict.Select(kv => (kv.Key, kv.Value)).ToList());
                break;
            case string s: writer.WriteTextString(s); break;
            case byte[] bytes: writer.WriteByteString(bytes); break;
            case float f: writer.WriteSingle(f); break;
            // A double is written as a four-byte single, so it loses precision, although CBOR can
            // carry an eight-byte double.
            case double d: writer.WriteSingle((float)d); break;
            case ulong u: writer.WriteUInt64(u); break;
            case uint u: writer.WriteUInt64(u); break;
            case long l: writer.WriteInt64(l); break;
            case int i: writer.WriteInt64(i); break;
            case IList list:
                writer.WriteStartArray(list.Count);
                foreach (var item in list)
                    Write(writer, item!);
                writer.WriteEndArray();
                break;
            default: throw new ArgumentException($"Cannot encode {value.GetType()}");
        }
    }

    /// <summary>Decodes one item: maps to Dictionary (text keys), arrays to List, integers to ulong/long, floats to double.</summary>
    public static object Read(CborReader reader)
    {
        switch (reader.PeekState())
        {
            case CborReaderState.StartMap:
                var map = new Dictionary<string, object>();
                reader.ReadStartMap();
                while (reader.PeekState() != CborReaderState.EndMap)
                {
                    // Map keys must be text strings here, and any other key makes ReadTextString
                    // throw, although CBOR allows keys of any type.
                    var key = reader.ReadTextString();
                    map[key] = Read(reader);
                }
                reader.ReadEndMap();
                return map;
            case CborReaderState.StartArray:
                var list = new List<object>();
                reader.ReadStartArray();
                while (reader.PeekState() != CborReaderState.EndArray)
                    list.Add(Read(reader));
                reader.ReadEndArray();
                return list;
            case CborReaderState.UnsignedInteger: return reader.ReadUInt64();
            case CborReaderState.NegativeInteger: return reader.ReadInt64();
            case CborReaderState.TextString: return reader.ReadTextString();
            case CborReaderState.ByteString: return reader.ReadByteString();
            case CborReaderState.HalfPrecisionFloat:
            case CborReaderState.SinglePrecisionFloat:
            case CborReaderState.DoublePrecisionFloat: return reader.ReadDouble();
            // Booleans, null, undefined, simple values and tagged items are valid CBOR, but
            // reading them throws in this stub.
            default: throw new InvalidOperationException($"Unsupported CBOR item {reader.PeekState()}");
        }
    }

    /// <summary>
    /// The end (exclusive) of the definite-length item at pos in buf: -1 when more bytes are needed, -2 when the bytes
    /// cannot start an item the controller reads.
    /// </summary>
    public static int ItemEnd(List<byte> buf, int pos)
    {
        if (pos >= buf.Count)
            return -1;
        var major = buf[pos] >> 5;
        var info = buf[pos] & 0x1F;
        pos++;
        ulong val;
        if (info < 24)
            val = (ulong)info;
        else if (info <= 27)
        {
            var len = 1 << (info - 24);
            if (pos + len > buf.Count)
                return -1;
            val = 0;
            for (var i = 0; i < len; i++)
                val = (val << 8) | buf[pos + i];
            pos += len;
        }
        else
            return -2;

        switch (major)
        {
            case 2:
            case 3:
                return (ulong)(buf.Count - pos) < val ? -1 : pos + (int)val;
            case 4:
            case 5:
                var items = major == 5 ? val * 2 : val;
                for (ulong i = 0; i < items; i++)
                {
                    pos = ItemEnd(buf, pos);
                    if (pos < 0)
                        return pos;
                }
                return pos;
            case 6:
                return ItemEnd(buf, pos);
            default:
                return pos;
        }
    }
}
