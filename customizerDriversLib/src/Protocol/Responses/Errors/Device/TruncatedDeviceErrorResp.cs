/*
 * Device error for a truncated message, code -3, overriding the throwing Error and Result of the
 * base class.
 */
using System.Collections.Generic;

namespace customizerDriversLib.Protocol.Responses.Errors.Device
{
    public class TruncatedDeviceErrorResp : DeviceErrorResp
    {
        public TruncatedDeviceErrorResp(int? cmd, System.Collections.Generic.Dictionary<string, object> msg) : base(cmd, msg, -3)
        {
        }

        public override ResponseError Error
        {
            get
            {
                return ResponseError.TrucatedDevice;
            }
        }

        public override string Result
        {
            get
            {
                // Cmd 1 gives {"error": -3, "cmd": 1}; a null command id leaves out the cmd field
                // entirely.
                return string.Format("{{\"error\": {0}{1}}}",
                                     Error.ToInt(),
                                     CmdId.HasValue ? ", \"cmd\": " + CmdId.Value : "");
            }
        }
    }
}
