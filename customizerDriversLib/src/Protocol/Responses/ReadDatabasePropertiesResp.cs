/*
 * The reply to a database-properties read. Process takes the message's "data" list, turns each map
 * into a DataItemPropsVal and wraps the list in a response. Result serializes it as error, cmd,
 * data. Process returns null if "data" is missing, is not a list, or holds any bad entry;
 * RespFactory passes that null on, and its fallback then becomes a debug unexpected-response
 * error.
 */
using customizerDriversLib.Protocol.Responses.Errors;
using customizerDriversLib.Protocol.Responses.Vals;
using customizerDriversLib.Utility;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace customizerDriversLib.Protocol.Responses
{
    public class ReadDatabasePropertiesResp : CborResponse
    {
        private List<DataItemPropsVal> _data;

        [JsonPropertyName("cmd")]
        [JsonPropertyOrder(1)]
        public int Cmd => CmdId.Value;

        [JsonPropertyName("data")]
        [JsonPropertyOrder(2)]
        public List<DataItemPropsVal> Data { get => _data; private set => _data = value; }

        [JsonIgnore]
        public override int? CmdId => (int)DevCmd.ReadDatabaseProperties;

        private ReadDatabasePropertiesResp(List<DataItemPropsVal> Data, Dictionary<string, object> msg) : base(msg)
        {
            _data = Data;
        }

        [JsonIgnore]
        public override string Result => System.Text.Json.JsonSerializer.Serialize(this);

        public override string ToString()
        {
            return $"{nameof(ReadDatabasePropertiesResp)} <cmd: {CmdId.Value}, raw: {StrUtil.CborObjTreeToString(Message)}>";
        }



        /// <summary>
        /// Returns a response only when "data" is a List&lt;object&gt; and every entry parsed. An
        /// empty list gives a response with zero items rather than null.
        /// </summary>
        public static IResponse? Process(Dictionary<string, object> msg)
        {
            IResponse? resp = null;
            if (msg.TryGetValue("data", out var dataObj))
            {
                if (dataObj is List<object> dataList)
                {
                    var retVal = ProcessData(dataList);
                    if (retVal != null)
                        resp = new ReadDatabasePropertiesResp(retVal, msg);
                }
            }
            return resp;
        }

        /// <summary>
        /// All or nothing: the first entry that is not a map, or that has no "id", stops the loop
        /// and the whole result becomes null. Every other key is optional and stays null when
        /// absent.
        /// </summary>
        private static List<DataItemPropsVal>? ProcessData(List<object> rawData)
        {
            bool anyErr = false;
            List<DataItemPropsVal> retVal = new();

            foreach (var item in rawData)
            {
                if (item is not Dictionary<string, object> map)
                {
                    anyErr = true;
                    break;
                }

                if (!map.TryGetValue("id", out var idObj))
                {
                    anyErr = true;
                    break;
                }
                // Convert.ToInt32 accepts any boxed integer type the decoder produced for "id".
                int id = Convert.ToInt32(idObj);

                DatabaseItemValueType? valType = null;
                if (map.TryGetValue("v", out var vObj))
                {
                    valType = GetValueType(vObj);
                }

                double? minVal = null;
                if (map.TryGetValue("n", out var minObj))
                {
                    if (minObj is double value)
                    {
                        minVal = value;
                    }
                    else minVal = Convert.ToDouble(minObj);
                }

                double? maxVal = null;
                if (map.TryGetValue("x", out var maxObj))
                {
                    if (maxObj is double value)
                    {
                        maxVal = value;
                    }
                    else maxVal = Convert.ToDouble(maxObj);
                }

                int? len = null;
                if (map.TryGetValue("l", out var lenObj))
                {
                    len = Convert.ToInt32(lenObj);
                }

                int? props = null;
                if (map.TryGetValue("p", out var propsObj))
                {
                    props = Convert.ToInt32(propsObj);
                }

                int? tag = null;
                if (map.TryGetValue("t", out var tagObj))
                {
                    tag = Convert.ToInt32(tagObj);
                }

                retVal.Add(new DataItemPropsVal(id, valType, minVal, maxVal, len, props, tag));
            }

            // Entries added before an error are discarded, because the whole list is replaced by
            // null.
            return (!anyErr) ? retVal : null;
        }

        /// <summary>
        /// Maps the numeric value-type code to DatabaseItemValueType. For example, 2 gives Float
        /// and 4 gives CBOR; codes outside 0..4 give null.
        /// </summary>
        private static DatabaseItemValueType? GetValueType(object valObj)
        {
            DatabaseItemValueType? val = null;

            // Only a value boxed as Int32 or UInt32 is looked at. Other boxed types, such as long,
            // leave the type null.
            if (valObj is Int32 || valObj is UInt32)
            {
                var iVal = Convert.ToInt32(valObj);
                val = iVal switch
                {
                    0 => DatabaseItemValueType.UInt32,
                    1 => DatabaseItemValueType.UInt16,
                    2 => DatabaseItemValueType.Float,
                    3 => DatabaseItemValueType.String,
                    4 => DatabaseItemValueType.CBOR,
                    _ => null,
                };
            }

            return val;
        }
    }
}
