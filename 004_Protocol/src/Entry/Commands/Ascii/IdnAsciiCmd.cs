using customizerDriversLib.Protocol.Responses;
using customizerDriversLib.Protocol.Responses.Connections;
using customizerDriversLib.Tasks;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Text;

namespace customizerDriversLib.Entry.Commands.Ascii
{
    /// <summary>
    /// The SCPI identification query "*IDN?". It also returns the device to ASCII mode.
    /// </summary>
    public class IdnAsciiCmd : ICmd
    {
        private IResponse? _msgResp;

        public DeviceMode Mode => DeviceMode.ASCII;

        /// <summary>
        /// ASCII commands have no CBOR command id.
        /// </summary>
        public int CmdId => -1;

        public IEnumerable<(byte[], IObservable<IResponse>)> Execute(IObservable<IResponse> deviceObs)
        {
            yield return (Encoding.ASCII.GetBytes("*IDN?\r\n"), deviceObs.Where(r => r is IdnAsciiResp ||
                r is IConnectionResp { ConnectionStatus: ConnectionStatusType.Terminate or ConnectionStatusType.Detached }));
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
