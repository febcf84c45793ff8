/*
 * Error response for a device that is not present, with no state and no command id, so its JSON
 * carries only the error code.
 */
namespace customizerDriversLib.Protocol.Responses.Errors
{
    public class DeviceNotPresentErrorResp : IResponse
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
        /// Never required for this Response type.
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
                return ResponseError.DeviceNotPresent;
            }
        }

        public string Result
        {
            get
            {
                // Yields {"error": 5001}; since CmdId is null, no cmd field is added.
                return
                    string
                    .Format("{{\"error\": {0}}}",
                            Error.ToInt());
            }
        }
        #endregion
    }
}
