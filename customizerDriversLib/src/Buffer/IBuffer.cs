using customizerDriversLib.Protocol.Responses;
using customizerDriversLib.Protocol.Responses.Connections;
using System.Reactive.Subjects;
using System.Threading.Tasks;

namespace customizerDriversLib.Buffer
{
    /// <summary>
    /// A byte channel to one device.
    /// </summary>
    public interface IBuffer
    {
        /// <summary>
        /// RawData: the bytes received; CommsData: connection and comms-error responses.
        /// </summary>
        (IConnectableObservable<byte[]> RawData, IConnectableObservable<IResponse> CommsData) GetConnections();

        void Connect();

        void ConnectionUpdate(IConnectionResp resp);

        Task WriteAsync(byte[] data);
    }
}
