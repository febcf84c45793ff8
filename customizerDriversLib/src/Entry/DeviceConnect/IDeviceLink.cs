/*
 * Exposes one device's id, its access level (which may be null) and a call that runs a command and
 * awaits its reply.
 */
using customizerDriversLib.Entry.Commands;
using customizerDriversLib.Protocol.Responses;
using System.Threading.Tasks;

namespace customizerDriversLib.Entry.DeviceConnect
{
    /// <summary>
    /// Link to a single device.
    /// </summary>
    public interface IDeviceLink
    {
        int Id { get; }

        int? AccessLevel { get; }

        Task<IResponse> ExecuteCommand(ICmd command);
    }
}
