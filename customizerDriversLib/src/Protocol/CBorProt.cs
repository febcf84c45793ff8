using customizerDriversLib.Buffer;
using customizerDriversLib.Cbor;
using customizerDriversLib.Protocol.Responses;
using customizerDriversLib.Protocol.Responses.Errors;
using customizerDriversLib.Protocol.Responses.Errors.Debug;
using customizerDriversLib.Tasks;
using System;
using System.Collections.Generic;
using System.Formats.Cbor;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace customizerDriversLib.Protocol
{
    /// <summary>
    /// Frames the bytes received from a device into ASCII lines and CBOR maps and turns each into an IResponse.
    /// </summary>
    public class CBorProt
    {
        // A frame answers one command (ten parameters or one matrix at most); a longer declared length is noise.
        private const ulong MaxFrame = 0x8000;

        private readonly IObservable<DeviceMode> _modeObs;
        private readonly List<byte> _pending;
        private DeviceMode _mode;

        public CBorProt(IObservable<DeviceMode> modeObs)
        {
            _modeObs = modeObs;
            _pending = new List<byte>();
            _mode = DeviceMode.ASCII;
        }

        /// <summary>
        /// Starts framing the buffer's data. The observable is hot: it merges the responses with the buffer's comms data.
        /// </summary>
        public IObservable<IResponse> Start(IBuffer buffer)
        {
            var (rawData, commsData) = buffer.GetConnections();
            _modeObs.Subscribe(m => { lock (_pending) { _mode = m; } });

            var responses = rawData.SelectMany(Frame).Merge(commsData).Publish();
            responses.Connect();
            return responses;
        }

        private IEnumerable<IResponse> Frame(byte[] data)
        {
            var found = new List<IResponse>();
            lock (_pending)
            {
                _pending.AddRange(data);
                while (_pending.Count > 0)
                {
                    var first = _pending[0];
                    if (first is >= 0xA0 and <= 0xBF)
                    {
                        // A CBOR map. Its first byte is never the first byte of UTF-8 text, so a map is
                        // found in either mode (a reply to a command sent just before a mode change).
                        var end = ItemEnd(_pending, 0);
                        if (end == -1)
                            break;
                        if (end == -2)
                        {
                            _pending.RemoveAt(0);
                            continue;
                        }
                        var frame = _pending.GetRange(0, end).ToArray();
                        _pending.RemoveRange(0, end);
                        found.Add(CreateCborResponse(frame));
                    }
                    else if (first is (byte)'\r' or (byte)'\n' ||
                             (_mode == DeviceMode.CBOR && (first < 0x20 || first > 0x7E)))
                    {
                        // Line ends between frames; in CBOR mode also noise that cannot start the
                        // ASCII reply to the mode switch.
                        _pending.RemoveAt(0);
                    }
                    else
                    {
                        var lineEnd = _pending.IndexOf((byte)'\n');
                        if (lineEnd == -1)
                            break;
                        var line = _pending.GetRange(0, lineEnd).ToArray();
                        _pending.RemoveRange(0, lineEnd + 1);
                        var resp = RespFactory.CreateAsciiResponse(line);
                        if (resp != null)
                            found.Add(resp);
                    }
                }
            }
            return found;
        }

        private static IResponse CreateCborResponse(byte[] frame)
        {
            Dictionary<string, object>? tree = null;
            try
            {
                tree = new CborLib().Process(frame);
                return RespFactory.CreateCborResponse(tree);
            }
            catch (Exception e) when (e is InvalidOperationException || e is CborContentException ||
                                      e is InvalidCastException || e is FormatException || e is OverflowException)
            {
                return tree == null
                    ? new InvalidCborRxErrorResp(new Dictionary<string, object> { ["raw"] = frame })
                    : new DebugProcessCborTreeCrash(tree, e);
            }
        }

        /// <summary>
        /// The end (exclusive) of the CBOR item starting at pos: -1 when more bytes are needed, -2 when the
        /// item uses a form the protocol does not (indefinite lengths, reserved values) or declares more than a frame holds.
        /// </summary>
        private static int ItemEnd(List<byte> buf, int pos)
        {
            if (pos >= buf.Count)
                return -1;
            var major = buf[pos] >> 5;
            var info = buf[pos] & 0x1F;
            pos++;
            ulong val;
            if (info < 24)
            {
                val = (ulong)info;
            }
            else if (info <= 27)
            {
                var len = 1 << (info - 24);
                if (pos + len > buf.Count)
                    return -1;
                val = 0;
                for (var i = 0; i < len; i++)
                    val = (val << 8) | buf[pos + i];
                pos += len;
            }
            else
            {
                return -2;
            }

            if (major is >= 2 and <= 5 && val > MaxFrame)
                return -2;

            switch (major)
            {
                case 2:
                case 3:
                    return (ulong)(buf.Count - pos) < val ? -1 : pos + (int)val;
                case 4:
                case 5:
                    var items = major == 5 ? val * 2 : val;
                    for (ulong i = 0; i < items; i++)
                    {
                        pos = ItemEnd(buf, pos);
                        if (pos < 0)
                            return pos;
                    }
                    return pos;
                case 6:
                    return ItemEnd(buf, pos);
                default:
                    return pos;
            }
        }
    }
}
