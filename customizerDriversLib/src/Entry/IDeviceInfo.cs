using System;

namespace customizerDriversLib.Entry
{
    /// <summary>
    /// What is known about a device. A member without a value is not known (yet).
    /// </summary>
    public interface IDeviceInfo
    {
        int? DeviceId { get; }
        StringParam SerialNumber { get; }
        StringParam FirmwareVersion { get; }
        int? Platform { get; }
        int? Product { get; }
        StringParam FriendlyName { get; }
        StringParam ComPortName { get; }
        StringParam DeviceDescription { get; }
        StringParam ManufacturerDescription { get; }
        StringParam ManufacturerName { get; }
        RefParam<Version> UsbVersion { get; }
        int? UsbVid { get; }
        int? UsbPid { get; }
        DeviceStatus? Status { get; }
    }
}
