using customizerDriversLib.Protocol.Responses.Errors;
using customizerDriversLib.Utility;
using System.Collections.Generic;

namespace customizerDriversLib.Protocol.Responses.Errors
{
    /// <summary>
    /// A response used when device does not respond to ReadDatabaseReq properly.
    /// 
    /// Example:
    /// 
    /// A3 # map(3)
    ///    61 # text(1)
    ///       64 # "d"
    ///    A0 # map(0) # This should have the data item list.
    ///    62 # text(2)
    ///       74 # "_id"
    ///    18 30 # unsigned(48)
    ///    61 # text(1)
    ///       74 # "_c"
    ///    18 FC # unsigned(252)
    /// </summary>
    public class ReadDatabaseErrorResp : IResponse
    {
        private readonly Dictionary<string, object> _msg;

        #region IResponse
        public ReadDatabaseErrorResp(Dictionary<string, object> msg)
        {
            _msg = msg;
        }

        public ResponseType RType
        {
            get
            {
                return ResponseType.CBOR;
            }
        }

        public string Result
        {
            get
            {
                return string.Format("{{\"error\": {0}, \"cmd\": 0}}",
                                     Error.ToInt());
            }
        }

        /// <summary>
        /// The response's command identifier.
        /// </summary>
        public int? CmdId
        {
            get
            {
                return 0; // Because "Read Database" is a SYNC command; by definition it must answer.
            }
        }

        public ResponseError Error
        {
            get
            {
                return ResponseError.ReadDatabaseFormat;
            }
        }
        #endregion



        public override string ToString()
        {
            return string.Format("{0} <cmd = {1}, {2}>",
                                 nameof(ReadDatabaseErrorResp),
                                 CmdId.Value,
                                 StrUtil.CborObjTreeToString(_msg));
        }
    }
}
