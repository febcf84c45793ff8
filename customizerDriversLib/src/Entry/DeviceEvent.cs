using customizerDriversLib.Protocol.Responses.Connections;

namespace customizerDriversLib.Entry
{    
    public readonly struct DeviceEvent
    {
        private readonly IDeviceInfo _deviceInfo;
        private readonly IConnectionResp _event;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceInfo">The device information</param>
        /// <param name="deviceEvent">The device event</param>
        public DeviceEvent(IDeviceInfo deviceInfo, IConnectionResp deviceEvent)
        {
            _deviceInfo = deviceInfo;
            _event = deviceEvent;
        }
        /// <summary>
        /// The device information
        /// </summary>
        public IDeviceInfo Info => _deviceInfo;
        /// <summary>
        /// The device event
        /// </summary>
        public IConnectionResp Event => _event;

        /// <summary>
        /// Return the device connection event as a human readable string.
        /// </summary>
        /// <returns>A formatted human readable string</returns>
        public override string ToString()
        {
            return $"{nameof(DeviceEvent)} <DeviceId: {Info}, Event: {_event}>";
        }
    }

}
