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
    /// An ASCII-mode command: one line sent, answered by a reply of type <typeparamref name="TResp"/>
    /// (or ended by the device going away).
    /// </summary>
    public abstract class AsciiCmd<TResp> : ICmd where TResp : IResponse
    {
        private readonly string _line;
        private IResponse? _msgResp;

        protected AsciiCmd(string line)
        {
            _line = line;
        }

        public DeviceMode Mode => DeviceMode.ASCII;

        /// <summary>
        /// ASCII commands have no CBOR command id.
        /// </summary>
        public int CmdId => -1;

        public IEnumerable<(byte[], IObservable<IResponse>)> Execute(IObservable<IResponse> deviceObs)
        {
            yield return (Encoding.ASCII.GetBytes(_line), deviceObs.Where(r => r is TResp ||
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
