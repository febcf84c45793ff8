/*
 * Error response stating that the requested device does not exist; it keeps no state, ties no
 * command to the error, and its JSON holds only the error code.
 */
using customizerDriversLib.Protocol.Responses.Errors;

namespace customizerDriversLib.Protocol.Responses.Errors
{
    public class DeviceDoesNotExistErrorResp : IResponse
    {
        #region Properties
        public ResponseType RType
        {
            get
            {
                return ResponseType.error;
            }
        }

        /// <summary>
        /// Never used for this Response type.
        /// </summary>
        public int? CmdId
        {
            get
            {
                return null;
            }
        }

        public ResponseError Error
        {
            get
            {
                return ResponseError.DeviceDoesNotExist;
            }
        }

        public string Result
        {
            get
            {

                // Always {"error": 4004}; the doubled braces are literal braces in string.Format.
                return
                    string
                    .Format("{{\"error\": {0}}}",
                            Error.ToInt());
            }
        }
        #endregion
    }
}
