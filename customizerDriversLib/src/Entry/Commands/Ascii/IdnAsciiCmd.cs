using customizerDriversLib.Protocol.Responses;

namespace customizerDriversLib.Entry.Commands.Ascii
{
    /// <summary>
    /// The SCPI identification query "*IDN?". It also returns the device to ASCII mode.
    /// </summary>
    public class IdnAsciiCmd : AsciiCmd<IdnAsciiResp>
    {
        public IdnAsciiCmd() : base("*IDN?\r\n")
        {
        }
    }
}
