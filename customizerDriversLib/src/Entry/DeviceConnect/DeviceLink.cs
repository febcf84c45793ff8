/*
 * Binds a device id, access level and password so callers can send commands without repeating
 * them. Each command goes to DriverMain.ExecuteCommand, which looks the device up on every call.
 * It returns DeviceDoesNotExistErrorResp when the id is unknown and DeviceNotPresentErrorResp when
 * the device is unavailable.
 */
using customizerDriversLib.Entry.Commands;
using customizerDriversLib.Protocol.Responses;
using System.Threading.Tasks;

namespace customizerDriversLib.Entry.DeviceConnect
{
    /// <summary>
    /// Link to a single device which forwards commands to the driver.
    /// </summary>
    public class DeviceLink : IDeviceLink
    {
        private readonly DriverMain _driver;
        private readonly int _deviceId;
        private readonly int? _accessLevel;
        private readonly int _password;

        public DeviceLink(int deviceId, int? accessLevel, int password, DriverMain driver)
        {
            _deviceId = deviceId;
            _accessLevel = accessLevel;
            _password = password;
            _driver = driver;
        }

        public int Id => _deviceId;

        public int? AccessLevel => _accessLevel;

        public Task<IResponse> ExecuteCommand(ICmd command)
        {
            return _driver.ExecuteCommand(_deviceId, _accessLevel, _password, command);
        }
    }
}
