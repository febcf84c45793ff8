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
    /// "DIAG:CBOR": switches the device from ASCII to CBOR mode. The device answers a line starting "CBOR".
    /// </summary>
    public class EnterCborAsciiCmd : ICmd
    {
        private IResponse? _msgResp;

        public DeviceMode Mode => DeviceMode.ASCII;

        /// <summary>
        /// ASCII commands have no CBOR command id.
        /// </summary>
        public int CmdId => -1;

        public IEnumerable<(byte[], IObservable<IResponse>)> Execute(IObservable<IResponse> deviceObs)
        {
            yield return (Encoding.ASCII.GetBytes("\r\nDIAG:CBOR\r\n"), deviceObs.Where(r => r is EnterCborModeResp ||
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
