/*
 * Device error for access denied, passing code -6 to the base class; it overrides Error and Result
 * because the base versions throw.
 */
namespace customizerDriversLib.Protocol.Responses.Errors.Device
{
    public class AccessDeviceErrorResp : DeviceErrorResp
    {
        public AccessDeviceErrorResp(int? cmd, System.Collections.Generic.Dictionary<string, object> msg) : base(cmd, msg, -6)
        {
        }

        public override ResponseError Error
        {
            get
            {
                return ResponseError.AccessDeniedDevice;
            }
        }

        public override string Result
        {
            get
            {
                // With cmd 3 this gives {"error": -6, "cmd": 3}; with no command id the cmd field
                // is dropped.
                return string.Format("{{\"error\": {0}{1}}}",
                                     Error.ToInt(),
                                     CmdId.HasValue ? ", \"cmd\": " + CmdId.Value : "");
            }
        }
    }
}
