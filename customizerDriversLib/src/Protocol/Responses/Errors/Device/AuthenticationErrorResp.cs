/*
 * Error response for authentication, where the caller picks the ResponseError and always supplies
 * a command id. It stands alone rather than deriving from DeviceErrorResp and keeps no raw
 * message.
 */
using customizerDriversLib.Utility;

namespace customizerDriversLib.Protocol.Responses.Errors.Device
{
    public class AuthenticationErrorResp : IResponse
    {
        private readonly ResponseError _error;
        private readonly int _cmd;

        public AuthenticationErrorResp(int cmd, ResponseError error)
        {
            _cmd = cmd;
            _error = error;
        }

        public ResponseType RType
        {
            get
            {
                return ResponseType.CBOR;
            }
        }

        public int? CmdId
        {
            get
            {
                return _cmd;
            }
        }

        public ResponseError Error
        {
            get
            {
                return _error;
            }
        }

        public string Result
        {
            get
            {
                // The cmd field is always written because the id is a plain int: NotAuthenticated
                // with cmd 4 gives {"error": 6002, "cmd": 4}.
                return string.Format("{{\"error\": {0}, \"cmd\": {1}}}",
                                     _error.ToInt(),
                                     _cmd);
            }
        }

        public override string ToString()
        {
            // Prints the enum name of the error, not its number.
            return string.Format("{0} <error: {1}, cmd: {2}>",
                                 nameof(AuthenticationErrorResp),
                                 _error,
                                 _cmd);
        }
    }
}
