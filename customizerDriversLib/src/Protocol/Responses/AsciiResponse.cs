/*
 * A plain-text device reply. The stored string is returned as both Result and Message, no command
 * id is attached, and Error always reports NoError.
 */
using customizerDriversLib.Protocol.Responses.Errors;

namespace customizerDriversLib.Protocol.Responses
{
    public class AsciiResponse : IResponse
    {
        private readonly string _msg;

        public ResponseType RType => ResponseType.ASCII;

        public string Result => _msg;

        public string Message => _msg;

        public int? CmdId => null;

        public ResponseError Error => ResponseError.NoError;

        public AsciiResponse(string msg)
        {
            _msg = msg;
        }

        public override string ToString()
        {
            return $"AsciiResponse <{_msg}>";
        }
    }
}
