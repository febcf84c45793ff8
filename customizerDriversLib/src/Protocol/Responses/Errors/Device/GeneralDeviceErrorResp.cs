/*
 * Device error for a general failure, code -1, overriding the throwing Error and Result of the
 * base class.
 */
using System.Collections.Generic;

namespace customizerDriversLib.Protocol.Responses.Errors.Device
{
    public class GeneralDeviceErrorResp : DeviceErrorResp
    {
        public GeneralDeviceErrorResp(int? cmd, System.Collections.Generic.Dictionary<string, object> msg) : base(cmd, msg, -1)
        {
        }

        #region Properties
        public override ResponseError Error
        {
            get 
            {
                return ResponseError.GeneralDevice;
            }
        }

        public override string Result
        {
            get 
            {
                // Cmd 2 gives {"error": -1, "cmd": 2}; a null command id drops the cmd field,
                // leaving {"error": -1}.
                return string.Format("{{\"error\": {0}{1}}}",
                                     Error.ToInt(),
                                     CmdId.HasValue ? ", \"cmd\": " + CmdId.Value : "");
            }
        }
        #endregion
    }
}
