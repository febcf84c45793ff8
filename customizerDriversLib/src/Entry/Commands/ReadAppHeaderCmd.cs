namespace customizerDriversLib.Entry.Commands
{
    /// <summary>
    /// Command to read the device application header.
    /// </summary>
    public class ReadAppHeaderCmd : ReadHeaderCmd
    {
        /// <summary>
        /// Constructs the command to get the application header.
        /// </summary>
        public ReadAppHeaderCmd() :
            base(0)
        {

        }
    }
}
