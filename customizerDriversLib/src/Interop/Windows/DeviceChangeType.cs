/*
 * Whether a device path appeared or disappeared between two scans.
 */
namespace customizerDriversLib.Interop.Windows
{
    public enum DeviceChangeType
    {
        Added,
        Removed
    }
}
