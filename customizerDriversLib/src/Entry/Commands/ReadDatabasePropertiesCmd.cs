/*
 * Turns a JSON request into a CBOR command listing database item ids. The command id comes from
 * DevCmd, not from the JSON's "cmd" value.
 */
using customizerDriversLib.Protocol.Responses;
using System.Formats.Cbor;
using System.Text.Json;

namespace customizerDriversLib.Entry.Commands
{
    /// <summary>
    /// Reads the properties of database items: JSON {"cmd": 1, "ids": [..]}.
    /// </summary>
    public class ReadDatabasePropertiesCmd : CborMapCmd
    {
        private readonly string _json;

        public ReadDatabasePropertiesCmd(string json)
        {
            _json = json;
        }

        public override int CmdId => (int)DevCmd.ReadDatabaseProperties;

        protected override int FieldCount => 1;

        /// <summary>
        /// Parses the JSON on every encode and copies only "ids", for example {"ids":[3,7]} gives
        /// "ids": [3, 7]. A missing key, a non-array value or an id outside int32 throws here.
        /// </summary>
        protected override void WriteFields(CborWriter writer)
        {
            writer.WriteTextString("ids");
            var ids = JsonDocument.Parse(_json).RootElement.GetProperty("ids");
            writer.WriteStartArray(ids.GetArrayLength());
            foreach (var id in ids.EnumerateArray())
            {
                writer.WriteInt32(id.GetInt32());
            }
            writer.WriteEndArray();
        }
    }
}
