using customizerDriversLib.Protocol.Responses;
using customizerDriversLib.Tasks;
using System;
using System.Collections.Generic;

namespace customizerDriversLib.Entry.Commands
{
    /// <summary>
    /// A command to a device.
    /// </summary>
    public interface ICmd
    {
        /// <summary>
        /// The mode the device must be in for this command.
        /// </summary>
        DeviceMode Mode { get; }

        int CmdId { get; }

        /// <summary>
        /// The messages to send, each with the observable its reply comes on.
        /// </summary>
        IEnumerable<(byte[], IObservable<IResponse>)> Execute(IObservable<IResponse> deviceObs);

        void SetResponse(IResponse response);

        IResponse? GetResult();
    }
}
