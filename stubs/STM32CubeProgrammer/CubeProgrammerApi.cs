// Stand-in for ST's native STM32CubeProgrammer API (the DFU calls StCubeProg makes).
// Plain stand-in: it knows no DFU device, so the list is empty and every device call fails with NoDevice
// with NoDevice / NotConnected (a later device stand-in plays one).
using System;
using System.Collections.Generic;

namespace STM32CubeProgrammer
{
    /// <summary>
    /// One device in DFU mode as the API lists it.
    /// </summary>
    public class DfuDeviceInfo
    {
        public string UsbIndex { get; set; } = "";
        public int BcdDevice { get; set; }
        public int ProductId { get; set; }
        public string SerialNumber { get; set; } = "";
    }

    /// <summary>
    /// General information about the connected device.
    /// </summary>
    public class GeneralInf
    {
        public int DeviceId { get; set; }
        public int FlashSize { get; set; }
        public int BootloaderVersion { get; set; }
        public string Type { get; set; } = "";
        public string Cpu { get; set; } = "";
        public string Name { get; set; } = "";
        public string Series { get; set; } = "";
    }

    public static class CubeProgrammerApi
    {
        public const int Ok = 0;
        public const int NoDevice = -1;
        public const int NotConnected = -2;

        /// <returns>The number of devices listed (none here).</returns>
        public static int GetDfuDeviceList(out List<DfuDeviceInfo> devices)
        {
            devices = new List<DfuDeviceInfo>();
            return devices.Count;
        }

        public static int ConnectDfuBootloader(string usbIndex)
        {
            return NoDevice;
        }

        public static int GetDeviceGeneralInf(out GeneralInf? info)
        {
            info = null;
            return NotConnected;
        }

        public static int ReadMemory(uint address, int size, out byte[]? data, Action<double>? progress)
        {
            data = null;
            return NotConnected;
        }

        public static int WriteMemory(uint address, byte[] data, Action<double>? progress)
        {
            return NotConnected;
        }

        public static int Execute(uint address)
        {
            return NotConnected;
        }

        public static void Disconnect()
        {
        }
    }
}
