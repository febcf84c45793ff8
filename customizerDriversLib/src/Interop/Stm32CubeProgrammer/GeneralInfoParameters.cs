namespace customizerDriversLib.Interop.Stm32CubeProgrammer
{
    /// <summary>
    /// General information about the connected DFU device from STM32CubeProgrammer.
    /// </summary>
    public class GeneralInfoParameters
    {
        public int deviceId;
        public int flashSize;
        public int bootloaderVersion;
        public string type = "";
        public string cpu = "";
        public string name = "";
        public string series = "";
    }
}
