/*
 * Lets IVal values serialize with their concrete type, so each one writes its own id and data
 * properties; reading throws NotSupportedException.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace customizerDriversLib.Protocol.Responses
{
    public class IValJsonConverter : JsonConverter<IVal>
    {
        public override IVal Read(
            ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) => throw new NotSupportedException();

        public override void Write(
            Utf8JsonWriter writer, IVal value, JsonSerializerOptions options)
        {
            if (value == null)
            {
                JsonSerializer.Serialize<IVal>(writer, value, options);
            }
            else
            {
                Type t = value.GetType();
                // Passing the runtime type, e.g. IntVal, selects that class's properties; this
                // converter matches only IVal itself, so the call does not loop back here.
                JsonSerializer.Serialize(writer, value, t, options);
            }
        }
    }
}
