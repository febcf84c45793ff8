using customizerDriversLib.Interop.Stm32CubeProgrammer;
using System;
using System.Collections.Generic;

namespace customizerDriversLib.Dfu
{
    /// <summary>
    /// A connection to devices in DFU mode. Methods returning bool return true on error.
    /// </summary>
    public interface IDfuDeviceConnection
    {
        List<DfuDeviceListParameters> GetDfuDevices();

        bool IsConnected();

        bool Connect(string usbIndex, out GeneralInfoParameters deviceInfo);

        bool ReadMemory(int address, int size, out DfuImageData? data, IProgress<double>? progress = null);

        bool WriteMemory(DfuImageData data, IProgress<double>? progress);

        bool Execute(int address);

        void Disconnect();
    }
}
