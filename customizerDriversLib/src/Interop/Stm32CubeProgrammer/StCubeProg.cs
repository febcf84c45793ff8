/*
 * Programs a device in DFU mode through the STM32CubeProgrammer API and turns HEX files into image
 * sets. A caller lists devices, passes one device's USB index to Connect, then reads or writes
 * memory and ends with either Execute or Disconnect; both of these clear _connected. Connect,
 * ReadMemory, WriteMemory, Execute and ReadFile return true on failure, and any API status other
 * than Ok counts as a failure. ReadFile works on the file alone and needs no connection.
 */
using customizerDriversLib.Dfu;
using STM32CubeProgrammer;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace customizerDriversLib.Interop.Stm32CubeProgrammer
{
    /// <summary>
    /// DFU programming through STM32CubeProgrammer's API, and the reading of Intel HEX files.
    /// Methods returning bool return true on error.
    /// </summary>
    public class StCubeProg : IDfuDeviceConnection, IDfuHexReader
    {
        private bool _connected;

        public List<DfuDeviceListParameters> GetDfuDevices()
        {
            CubeProgrammerApi.GetDfuDeviceList(out var devices);
            return devices.Select(d => new DfuDeviceListParameters
            {
                usbindex = d.UsbIndex,
                bcdDevice = d.BcdDevice,
                productId = d.ProductId,
                serialNumber = d.SerialNumber
            }).ToList();
        }

        public bool IsConnected() => _connected;

        public bool Connect(string usbIndex, out GeneralInfoParameters deviceInfo)
        {
            deviceInfo = new GeneralInfoParameters();
            // The flag follows the bootloader connection alone. If the general-info read then
            // fails, the session still counts as open and deviceInfo keeps its empty strings and
            // zeros.
            _connected = CubeProgrammerApi.ConnectDfuBootloader(usbIndex) == CubeProgrammerApi.Ok;
            if (_connected && CubeProgrammerApi.GetDeviceGeneralInf(out var info) == CubeProgrammerApi.Ok && info != null)
            {
                deviceInfo = new GeneralInfoParameters
                {
                    deviceId = info.DeviceId,
                    flashSize = info.FlashSize,
                    bootloaderVersion = info.BootloaderVersion,
                    type = info.Type,
                    cpu = info.Cpu,
                    name = info.Name,
                    series = info.Series
                };
            }
            return !_connected;
        }

        public bool ReadMemory(int address, int size, out DfuImageData? data, IProgress<double>? progress = null)
        {
            data = null;
            // A null byte array is treated as a failure even when the API returns Ok.
            if (CubeProgrammerApi.ReadMemory((uint)address, size, out var bytes, p => progress?.Report(p)) != CubeProgrammerApi.Ok || bytes == null)
            {
                return true;
            }
            data = new DfuImageData(address, size, bytes);
            return false;
        }

        public bool WriteMemory(DfuImageData data, IProgress<double>? progress)
        {
            // Only the first Size bytes are sent, which trims any longer buffer the image carries.
            var bytes = data.Data!.Take(data.Size).ToArray();
            return CubeProgrammerApi.WriteMemory((uint)data.Address, bytes, p => progress?.Report(p)) != CubeProgrammerApi.Ok;
        }

        public bool Execute(int address)
        {
            var error = CubeProgrammerApi.Execute((uint)address) != CubeProgrammerApi.Ok;
            // A successful start ends the session, so IsConnected reports false without a call to
            // Disconnect; after a failure the connection state stays as it was.
            if (!error)
            {
                _connected = false;
            }
            return error;
        }

        public void Disconnect()
        {
            CubeProgrammerApi.Disconnect();
            _connected = false;
        }

        /// <summary>
        /// Reads an Intel HEX file (records 00 data, 01 end, 02 segment and 04 linear address; 03/05 start
        /// addresses are ignored) into contiguous memory regions, and splits them into the images of the specs.
        /// </summary>
        public bool ReadFile(string path, List<DfuImageSpec> specs, ref DfuImageSet? imageSet)
        {
            var regions = new List<DfuImageData>();
            try
            {
                var baseAddress = 0;
                var start = -1;
                var current = new List<byte>();
                foreach (var rawLine in File.ReadLines(path))
                {
                    var line = rawLine.Trim();
                    if (line.Length == 0)
                        continue;
                    if (line[0] != ':')
                        return true;

                    var record = Convert.FromHexString(line.AsSpan(1));
                    // The byte count plus five (count, two offset bytes, type, checksum) must
                    // equal the record length, and all bytes must sum to 0 modulo 256. For
                    // ":0100000001FE", 01+00+00+00+01+FE is 0x100, so the record passes.
                    if (record.Length < 5 || record.Length != record[0] + 5 || record.Aggregate(0, (sum, b) => sum + b) % 256 != 0)
                        return true;

                    var length = record[0];
                    var offset = (record[1] << 8) | record[2];
                    var data = record.AsSpan(4, length);
                    switch (record[3])
                    {
                        case 0x00:
                            var address = baseAddress + offset;
                            // Any record that does not continue the open region exactly stores
                            // that region and starts a new one. With start 0x08000000 and 16 bytes
                            // gathered, only a record at 0x08000010 is appended.
                            if (start < 0 || address != start + current.Count)
                            {
                                if (current.Count > 0)
                                    regions.Add(new DfuImageData(start, current.Count, current.ToArray()));
                                start = address;
                                current.Clear();
                            }
                            current.AddRange(data.ToArray());
                            break;
                        case 0x01:
                            break;
                        case 0x02:
                            // The value times 16, so 0x1000 gives base 0x10000.
                            baseAddress = ((data[0] << 8) | data[1]) << 4;
                            break;
                        case 0x04:
                            // The value becomes the upper 16 bits, so 0x0800 gives 0x08000000.
                            baseAddress = ((data[0] << 8) | data[1]) << 16;
                            break;
                    }
                    // The end record stops reading, and later lines are not checked.
                    if (record[3] == 0x01)
                        break;
                }
                // The region still open when reading stops is stored only here.
                if (current.Count > 0)
                    regions.Add(new DfuImageData(start, current.Count, current.ToArray()));
            }
            catch (Exception e) when (e is IOException || e is FormatException || e is UnauthorizedAccessException)
            {
                return true;
            }

            // DfuImageSet splits the regions into the specs' images; imageSet is left untouched on
            // every error return.
            imageSet = new DfuImageSet(regions, specs);
            return false;
        }
    }
}
