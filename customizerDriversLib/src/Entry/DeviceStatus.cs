/*
 * DeviceFound shares Ready's value 1; Opened is 5 and Closed is 6.
 */
namespace customizerDriversLib.Entry
{
    public enum DeviceStatus
    {
        UnAvailable,
        Ready,
        InUse,
        Updating,
        Bootloader,
        DeviceFound = Ready,
        Opened = Bootloader + 1,
        Closed
    }
}
