/*
 * Makes System.Text.Json write a byte array as a JSON array of numbers instead of its default
 * Base64 string, so {1, 255} becomes [1,255], and reads such arrays back.
 */
using System;
using System.Text.Json.Serialization;
using System.Text.Json;

namespace customizerDriversLib.Protocol.Responses
{
    public class ByteArrayJsonConverter : JsonConverter<byte[]>
    {
        public override byte[]? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // Reading goes through short[], so each element is parsed as a JSON number and then
            // narrowed to byte by a cast.
            var arr = JsonSerializer.Deserialize<short[]>(ref reader);
            byte[] retVal = new byte[arr.Length];

            for(int i= 0; i < arr.Length; i++)
            {
                retVal[i] = (byte)arr[i];
            }

            return retVal;
        }

        public override void Write(Utf8JsonWriter writer, byte[] value, JsonSerializerOptions options)
        {
            writer.WriteStartArray();
            foreach (var item in value)
            {
                writer.WriteNumberValue(item);
            }
            writer.WriteEndArray();
        }
    }
}
