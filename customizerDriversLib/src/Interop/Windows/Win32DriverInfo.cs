/*
 * Describes one serial port found by the port search in the IDeviceInfo shape, with text values
 * wrapped as optional parameters. Firmware version, platform and manufacturer description are
 * never known here, and the product is taken from the USB product id.
 */
using customizerDriversLib.Entry;
using System;

namespace customizerDriversLib.Interop.Windows
{
    /// <summary>
    /// What the operating system tells about a device's serial port.
    /// </summary>
    public class Win32DriverInfo : IDeviceInfo
    {
        public Win32DriverInfo(string deviceInterfacePath, int? deviceId, string comPortName, int vid, int pid,
            Version? usbVersion, string? serialNumber, string? manufacturer, string? description, DeviceStatus status)
        {
            DeviceInterfacePath = deviceInterfacePath;
            DeviceId = deviceId;
            ComPortName = new StringParam(comPortName);
            // For example, description "Serial Device" and port "COM5" give "Serial Device
            // (COM5)", while a null description gives just "COM5".
            FriendlyName = new StringParam(description == null ? comPortName : $"{description} ({comPortName})");
            UsbVid = vid;
            UsbPid = pid;
            // The USB product id is the product's id.
            Product = pid;
            // A null version from the search gives a parameter whose HasValue is false, which
            // ToString shows as "none".
            UsbVersion = new RefParam<Version>(usbVersion);
            SerialNumber = new StringParam(serialNumber);
            ManufacturerName = new StringParam(manufacturer);
            DeviceDescription = new StringParam(description);
            Status = status;
        }

        public string DeviceInterfacePath { get; }

        public int? DeviceId { get; }
        public StringParam SerialNumber { get; }
        public StringParam FirmwareVersion => StringParam.NotAvailable();
        public int? Platform => null;
        public int? Product { get; }
        public StringParam FriendlyName { get; }
        public StringParam ComPortName { get; }
        public StringParam DeviceDescription { get; }
        public StringParam ManufacturerDescription => StringParam.NotAvailable();
        public StringParam ManufacturerName { get; }
        public RefParam<Version> UsbVersion { get; }
        public int? UsbVid { get; }
        public int? UsbPid { get; }
        public DeviceStatus? Status { get; }

        public override string ToString()
        {
            // UsbVid and UsbPid print as four hex digits, and the USB version prints through
            // RefParam.ToString.
            return $"{nameof(Win32DriverInfo)} <DeviceId: {DeviceId}, Port: {ComPortName}, VID: {UsbVid:X4}, PID: {UsbPid:X4}, USB: {UsbVersion}, Status: {Status}>";
        }
    }
}
