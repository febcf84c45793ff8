using customizerDriversLib.Protocol.Responses;

namespace customizerDriversLib.Entry.Commands.Ascii
{
    /// <summary>
    /// "DIAG:CBOR": switches the device from ASCII to CBOR mode. The device answers a line starting "CBOR".
    /// </summary>
    public class EnterCborAsciiCmd : AsciiCmd<EnterCborModeResp>
    {
        public EnterCborAsciiCmd() : base("\r\nDIAG:CBOR\r\n")
        {
        }
    }
}
