namespace customizerDriversLib.Entry.Commands
{
    /// <summary>
    /// Command to read the device's recovery bootloader header.
    /// </summary>
    public class ReadRecoveryBootloaderCmd : ReadHeaderCmd
    {
        /// <summary>
        /// Constructs the command instance.
        /// </summary>
        public ReadRecoveryBootloaderCmd() :
            base(2)
        {

        }
    }
}
