/*
 * Device error for a command the device has not implemented, code -7, with Error and Result
 * replacing the throwing base members.
 */
namespace customizerDriversLib.Protocol.Responses.Errors.Device
{
    public class CmdNotImplDeviceErrorResp : DeviceErrorResp
    {
        public CmdNotImplDeviceErrorResp(int? cmd, System.Collections.Generic.Dictionary<string, object> msg) : base(cmd, msg, -7)
        {
        }

        public override ResponseError Error
        {
            get 
            {
                return ResponseError.CommandNotImplementedDevice;
            }
        }


        public override string Result
        {
            get 
            {
                // Cmd 21 gives {"error": -7, "cmd": 21}; without a command id only the error field
                // is written.
                return string.Format("{{\"error\": {0}{1}}}",
                                     Error.ToInt(),
                                     CmdId.HasValue ? ", \"cmd\": " + CmdId.Value : "");
            }
        }
    }
}
