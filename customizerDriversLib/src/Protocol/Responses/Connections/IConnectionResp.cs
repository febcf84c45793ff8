using customizerDriversLib.Entry;

namespace customizerDriversLib.Protocol.Responses.Connections
{
    /// <summary>
    /// A response that reports a change of (or information about) a device connection.
    /// </summary>
    public interface IConnectionResp : IResponse
    {
        ConnectionStatusType ConnectionStatus { get; }

        IDeviceInfo DeviceInfo { get; }
    }
}
