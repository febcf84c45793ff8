/*
 * Kinds of connection change a response reports; every kind except Informational makes
 * DeviceAccess drop its grant.
 */
namespace customizerDriversLib.Protocol.Responses.Connections
{
    public enum ConnectionStatusType
    {
        Informational,
        Attached,
        AttachedNew,
        Detached,
        Terminate,
        CommsLost,
        Disconnected,
        Failed,
        Timeout
    }
}
