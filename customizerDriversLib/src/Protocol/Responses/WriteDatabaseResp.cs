using customizerDriversLib.Protocol.Responses.Errors;
using customizerDriversLib.Utility;

using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace customizerDriversLib.Protocol.Responses
{
    /// <summary>
    /// const responseSetDatabase & RESPONSE_SET_DATABASE = "e";
    /// </summary>
    public class WriteDatabaseResp : CborResponse
    {
        [JsonConstructor]
        public WriteDatabaseResp(Dictionary<string, object> msg):base(msg)
        {

        }


        /// <summary>
        /// Returns a JSON representation of the response for GUI or other external APIs to display the results.
        /// </summary>
        [JsonIgnore]
        public override string Result
        {
            get
            {
                return
                    string
                    .Format("{{\"error\": {0}, \"cmd\": {1}}}",
                            Error.ToInt(),
                            CmdId.Value);
            }
        }

        [JsonPropertyName("cmd")]
        public int Cmd
        {
            get { return (int)CmdId; }
        }

        [JsonIgnore]
        public override int? CmdId
        {
            get
            {
                return 16; // Because write to database is an asynchronous command it must answer.
            }
        }

        public override string ToString()
        {
             return "WriteDatabaseResp <raw: " +
                      StrUtil.CborObjTreeToString(Message) + ">";
        }
    }
}
