using System;

namespace customizerDriversLib.Interop.Windows.Win32
{
    public static class DeviceInterfaceGuids
    {
        /// <summary>
        /// GUID_DEVINTERFACE_COMPORT: the device interface class of serial ports.
        /// </summary>
        public static readonly Guid ComPort = new Guid("86E0D1E0-8089-11D0-9CE4-08003E301F73");
    }
}
