using System;

namespace customizerDriversLib.Interop.Windows
{
    /// <summary>
    /// Picks the devices of one device interface class whose path names the wanted USB ids.
    /// </summary>
    public interface IUsbDeviceFinderWin
    {
        Guid ClassGuid { get; }

        bool Match(string deviceInterfacePath);
    }
}
