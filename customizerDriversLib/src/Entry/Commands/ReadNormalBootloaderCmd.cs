namespace customizerDriversLib.Entry.Commands
{
    /// <summary>
    /// Cmd to read the normal bootloader
    /// </summary>
    public class ReadNormalBootloaderCmd : ReadHeaderCmd
    {
        /// <summary>
        /// Constructs the instance of the cmd
        /// </summary>
        public ReadNormalBootloaderCmd() :
            base(1)
        {

        }
    }
}
