namespace customizerDriversLib.Interop.Stm32CubeProgrammer
{
    /// <summary>
    /// A device in DFU mode as STM32CubeProgrammer lists it.
    /// </summary>
    public class DfuDeviceListParameters
    {
        public string usbindex = "";
        public int bcdDevice;
        public int productId;
        public string serialNumber = "";
    }
}
