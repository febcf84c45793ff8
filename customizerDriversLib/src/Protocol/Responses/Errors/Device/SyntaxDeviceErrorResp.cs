/*
 * Device error for a syntax fault, code -4; Error and Result override the base members, which
 * throw.
 */
using System.Collections.Generic;

namespace customizerDriversLib.Protocol.Responses.Errors.Device
{
    public class SyntaxDeviceErrorResp : DeviceErrorResp
    {
        public SyntaxDeviceErrorResp(int? cmd, System.Collections.Generic.Dictionary<string, object> msg) : base(cmd, msg, -4)
        {
        }

        public override ResponseError Error
        {
            get
            {
                return ResponseError.SyntaxDevice;
            }
        }

        public override string Result
        {
            get
            {
                // Cmd 8 gives {"error": -4, "cmd": 8}; a null command id leaves just {"error":
                // -4}.
                return string.Format("{{\"error\": {0}{1}}}",
                                     Error.ToInt(),
                                     CmdId.HasValue ? ", \"cmd\": " + CmdId.Value : "");
            }
        }
    }
}
