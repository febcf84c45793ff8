/*
 * Immutable description of where one image lives in device memory: its start and length, where its
 * CBOR header sits, and which image type it is.
 */
namespace customizerDriversLib.Dfu
{
    public class DfuImageSpec
    {
        readonly int _startAddress;
        readonly int _size;
        /// <summary>
        /// DfuImageSet searches for the header only among the bytes cut for this spec, so the
        /// header range needs to overlap the range from StartAddress to StartAddress plus Size.
        /// </summary>
        readonly int _headerAddress;
        readonly int _headerSize;
        readonly DfuImageType _type;

        public DfuImageSpec(int startAddress, int size, int headerAddress, int headerSize, DfuImageType type)
        {
            _startAddress = startAddress;
            _size = size;
            _headerAddress = headerAddress;
            _headerSize = headerSize;
            _type = type;
        }

        public int StartAddress => _startAddress;
        public int Size => _size;
        public int HeaderAddress => _headerAddress;
        public int HeaderSize => _headerSize;
        public DfuImageType Type => _type;
    }
}
