/*
 * Sends a fixed message that selects which header to read by a one-byte source value, and filters
 * replies by command id 8. The shown subclasses pass 0, 1 and 2.
 */
using customizerDriversLib.Protocol.Responses;
using customizerDriversLib.Tasks;
using System;
using System.Collections.Generic;

namespace customizerDriversLib.Entry.Commands
{
    public class ReadHeaderCmd : ICmd
    {

        private readonly byte[] _cbor;

        private IResponse? _msgResp;

        public ReadHeaderCmd(int source)
        {
            // The cast keeps only the low byte of source, which is placed last, after the constant
            // prefix.
            _cbor = new byte[] { 0xA2, 0x63, 0x63, 0x6D, 0x64, 0x08, 0x66, 0x73, 0x6F, 0x75, 0x72, 0x63, 0x65, (byte)source };
        }

        public DeviceMode Mode => DeviceMode.CBOR;
        
        public int CmdId => 8;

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
