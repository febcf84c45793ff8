using System.Collections.Generic;

namespace customizerDriversLib.Dfu
{
    public interface IDfuHexReader
    {
        /// <summary>
        /// Reads an Intel HEX file into the images the specs describe.
        /// </summary>
        /// <returns>True on error (file unreadable or not Intel HEX).</returns>
        bool ReadFile(string path, List<DfuImageSpec> specs, ref DfuImageSet? imageSet);
    }
}
