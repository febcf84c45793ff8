/*
 * Error response for when no communication with the device is possible; it holds no state and ties
 * no command to the error.
 */
namespace customizerDriversLib.Protocol.Responses.Errors
{
    public class ComErrorResp : IResponse
    {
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
                return ResponseError.NoComms;
            }
        }

        public string Result
        {
            get
            {
                // Yields {"error": 7003}, the NoComms value, with no cmd field because CmdId is
                // always null; the doubled braces are literal braces.
                return
                    string
                    .Format("{{\"error\": {0}}}",
                            Error.ToInt());
            }
        }

        public override string ToString()
        {
            return "ComErrorResp";
        }
    }
}
