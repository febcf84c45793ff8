/*
 * Sends a fixed message that carries a token to end elevated access. The message is encoded once
 * in the constructor, and every Execute yields those same bytes with replies filtered by command
 * id.
 */
using customizerDriversLib.Protocol.Responses;
using customizerDriversLib.Tasks;
using System;
using System.Collections.Generic;
using System.Formats.Cbor;
using System.Linq;

namespace customizerDriversLib.Entry.Commands
{
    public class EndElevatedAccessCmd : ICmd
    {
        private readonly byte[] _token;
        private readonly byte[] _cbor;
        private IResponse? _msgResp;

        public EndElevatedAccessCmd(byte[] token)
        {
            if (token == null)
                throw new ArgumentNullException(nameof(token));
            // Null and empty tokens are rejected here, so the encoded array always holds at least
            // one element.
            if (token.Length == 0) throw new ArgumentException("The token cannot be empty.", nameof(token));
            _token = token;
            var tokenWriter = new CborWriter(CborConformanceMode.Strict);
            // Each token byte is written as its own CBOR unsigned integer inside an array, not as
            // a byte string. For example, the token {5, 200} becomes a two-element array.
            tokenWriter.WriteStartArray(token.Length);
            foreach (var b in token)
            {
                tokenWriter.WriteUInt32(b);
            }
            tokenWriter.WriteEndArray();
            // The constant prefix bytes are sent exactly as written, with the encoded token array
            // appended directly after them.
            _cbor = new byte[] { 0xA2, 0x63, 0x63, 0x6D, 0x64, 0x18, 0xDD, 0x65, 0x74, 0x6F, 0x6B, 0x65, 0x6E }.Concat(tokenWriter.Encode()).ToArray();
        }


        public DeviceMode Mode => DeviceMode.CBOR;

        public int CmdId => (int)DevCmd.EndElevatedAccess;

        public IEnumerable<(byte[], IObservable<IResponse>)> Execute(IObservable<IResponse> deviceObs)
        {
            yield return (_cbor, CmdRespFilter.Create(deviceObs, CmdId));
        }

        public void SetResponse(IResponse response)
        {
            _msgResp = response ?? throw new ArgumentNullException(nameof(response));
        }

        public IResponse? GetResult()
        {
            return _msgResp;
        }
    }
}
