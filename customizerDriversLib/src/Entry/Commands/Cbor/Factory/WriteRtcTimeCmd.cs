/*
 * Encodes the device clock command as one CBOR map. Its three fields follow the cmd key and, when
 * access requires one, the token that CborMapCmd writes.
 */
using System.Formats.Cbor;

namespace customizerDriversLib.Entry.Commands.Cbor.Factory
{
    /// <summary>
    /// Sets the device clock: {cmd: 19, time: unix seconds, lhr: local offset hours, lmin: local offset minutes}.
    /// </summary>
    public class WriteRtcTimeCmd : CborMapCmd
    {
        private readonly long _unixTime;
        private readonly int _hour;
        private readonly int _minute;

        public WriteRtcTimeCmd(long unixTime, int hour, int minute)
        {
            _unixTime = unixTime;
            _hour = hour;
            _minute = minute;
        }

        public override int CmdId => 19;

        /// <summary>
        /// Must match the three pairs WriteFields writes, because CborMapCmd sizes the map from it.
        /// Without a token the map holds 4 pairs; with one it holds 5.
        /// </summary>
        protected override int FieldCount => 3;

        protected override void WriteFields(CborWriter writer)
        {
            writer.WriteTextString("time");
            writer.WriteInt64(_unixTime);
            writer.WriteTextString("lhr");
            writer.WriteInt32(_hour);
            writer.WriteTextString("lmin");
            writer.WriteInt32(_minute);
        }
    }
}
