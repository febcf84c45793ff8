// Stand-in for ST's native STM32CubeProgrammer API (the DFU calls StCubeProg makes).
// Plain stand-in: the devices in DFU mode are the controller stand-ins (stubs/ControllerDevice) that have entered
// it: each leaves <serial>.dfu (a JSON description) and <serial>.flash (its flash) in the DFU folder
// ($STM32_DFU_DIR, else <temp>/stm32-dfu). Memory is read and written in that flash file; Execute starts the
// application by removing the description, and the controller comes back on its serial port.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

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
        public const int OutOfRange = -3;

        /// <summary>The description a controller in DFU mode leaves in the DFU folder.</summary>
        private sealed class DfuDescription
        {
            public string UsbIndex { get; set; } = "";
            public int ProductId { get; set; }
            public int BcdDevice { get; set; }
            public string SerialNumber { get; set; } = "";
            public int FlashBase { get; set; }
            public string FlashFile { get; set; } = "";
        }

        private static string? _connected;

        private static string Folder => Environment.GetEnvironmentVariable("STM32_DFU_DIR") is { Length: > 0 } dir
            ? dir
            : Path.Combine(Path.GetTempPath(), "stm32-dfu");

        private static List<(string Path, DfuDescription Device)> Devices()
        {
            if (!Directory.Exists(Folder))
                return new List<(string, DfuDescription)>();
            var found = new List<(string, DfuDescription)>();
            foreach (var file in Directory.GetFiles(Folder, "*.dfu"))
            {
                try
                {
                    found.Add((file, JsonSerializer.Deserialize<DfuDescription>(File.ReadAllText(file))!));
                }
                catch (Exception e) when (e is IOException || e is JsonException)
                {
                    // Gone or being written: not listed this time.
                }
            }
            return found;
        }

        private static DfuDescription? Connected(out string flash)
        {
            flash = "";
            var device = _connected != null && File.Exists(_connected)
                ? JsonSerializer.Deserialize<DfuDescription>(File.ReadAllText(_connected))
                : null;
            if (device != null)
                flash = Path.Combine(Folder, device.FlashFile);
            return device;
        }

        /// <returns>The number of devices listed.</returns>
        public static int GetDfuDeviceList(out List<DfuDeviceInfo> devices)
        {
            devices = Devices().Select(d => new DfuDeviceInfo
            {
                UsbIndex = d.Device.UsbIndex,
                BcdDevice = d.Device.BcdDevice,
                ProductId = d.Device.ProductId,
                SerialNumber = d.Device.SerialNumber
            }).ToList();
            return devices.Count;
        }

        public static int ConnectDfuBootloader(string usbIndex)
        {
            _connected = Devices().Where(d => d.Device.UsbIndex == usbIndex).Select(d => d.Path).FirstOrDefault();
            return _connected == null ? NoDevice : Ok;
        }

        public static int GetDeviceGeneralInf(out GeneralInf? info)
        {
            info = null;
            var device = Connected(out var flash);
            if (device == null)
                return NotConnected;
            info = new GeneralInf { FlashSize = (int)(new FileInfo(flash).Length / 1024), Type = "MCU", Name = "STM32 (DFU)" };
            return Ok;
        }

        public static int ReadMemory(uint address, int size, out byte[]? data, Action<double>? progress)
        {
            data = null;
            var device = Connected(out var flash);
            if (device == null)
                return NotConnected;
            using var file = File.OpenRead(flash);
            var offset = (long)address - device.FlashBase;
            if (offset < 0 || offset + size > file.Length)
                return OutOfRange;
            data = new byte[size];
            file.Position = offset;
            file.ReadExactly(data);
            progress?.Invoke(100);
            return Ok;
        }

        public static int WriteMemory(uint address, byte[] data, Action<double>? progress)
        {
            var device = Connected(out var flash);
            if (device == null)
                return NotConnected;
            using var file = File.OpenWrite(flash);
            var offset = (long)address - device.FlashBase;
            if (offset < 0 || offset + data.Length > file.Length)
                return OutOfRange;
            file.Position = offset;
            file.Write(data);
            progress?.Invoke(100);
            return Ok;
        }

        /// <summary>Starts the application: the device leaves DFU mode.</summary>
        public static int Execute(uint address)
        {
            if (Connected(out _) == null)
                return NotConnected;
            File.Delete(_connected!);
            _connected = null;
            return Ok;
        }

        public static void Disconnect()
        {
            _connected = null;
        }
    }
}
