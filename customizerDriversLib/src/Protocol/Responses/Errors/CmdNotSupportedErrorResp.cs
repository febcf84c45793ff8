/*
 * Reports that a command was refused because the USB version in use does not support it. The
 * command and the version are kept only for CmdId and for the log text that ToString builds, while
 * Result gives the JSON error.
 */
using customizerDriversLib.Entry.Commands;
using System;

namespace customizerDriversLib.Protocol.Responses.Errors
{
    public class CmdNotSupportedErrorResp : IResponse
    {
        private readonly ICmd _cmd;
        private readonly Version _usbVersion;

        public CmdNotSupportedErrorResp(ICmd command, Version usbVersion)
        {
            _cmd = command;
            _usbVersion = usbVersion;
        }

        public Version UsbVersion
        {
            get
            {
                return _usbVersion;
            }
        }

        public ResponseType RType
        {
            get
            {
                return ResponseType.error;
            }
        }

        public int? CmdId
        {
            get
            {
                return _cmd.CmdId;
            }
        }

        public ResponseError Error
        {
            get
            {
                return ResponseError.CommandNotSupported;
            }
        }

        public string
            Result
        {
            get
            {
                // For command id 7 this builds {"error": 2010, "cmd": 7}; when the id is 0 the cmd
                // field is left out, giving {"error": 2010}. The doubled braces are literal braces
                // in string.Format.
                return
                    string
                    .Format("{{\"error\": {0}{1}}}",
                            Error.ToInt(),
                            CmdId.Value == 0 ? "" : ", \"cmd\": " + CmdId.Value);
            }
        }

        public override string ToString()
        {
            return string.Format("{0} <Command {1} is not supported for USB version {2}.>",
                                 nameof(CmdNotSupportedErrorResp),
                                 _cmd,
                                 _usbVersion);
        }
    }
}
