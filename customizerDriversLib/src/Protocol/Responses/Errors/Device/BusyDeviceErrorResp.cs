/*
 * Device error for a busy device, code -2; Error and Result override the base members, which
 * throw.
 */
using System.Collections.Generic;

namespace customizerDriversLib.Protocol.Responses.Errors.Device
{
    public class BusyDeviceErrorResp : DeviceErrorResp
    {
        public BusyDeviceErrorResp(int? cmd, System.Collections.Generic.Dictionary<string, object> msg) : base(cmd, msg, -2)
        {
        }

        public override ResponseError Error
        {
            get 
            {
                return ResponseError.BusyDevice;
            }
        }

        public override string Result
        {
            get 
            {
                // Cmd 9 gives {"error": -2, "cmd": 9}; a null command id leaves the cmd field out.
                return string.Format("{{\"error\": {0}{1}}}",
                                     Error.ToInt(),
                                     CmdId.HasValue ? ", \"cmd\": " + CmdId.Value : "");
            }
        }
    }
}
