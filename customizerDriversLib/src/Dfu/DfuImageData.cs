/*
 * Represents a run of bytes that starts at a device address, where Size is how many leading bytes
 * of the array belong to the run; the array may be longer. Verify compares two runs, and Find
 * copies a sub-range out by address.
 */
using System;

namespace customizerDriversLib.Dfu
{
    public class DfuImageData
    {
        readonly int _address;
        readonly int _size;
        readonly byte[]? _data;

        public DfuImageData(int address, int size, byte[] data)
        {
            // Only the first size bytes are used later, so a longer array is accepted but a
            // shorter one is refused.
            if(size > data.Length)
            {
                throw new ArgumentException("The data array is less than the size given.", nameof(data));
            }
            _address = address;
            _size = size;
            _data = data;
        }

        public int Address => _address;
        public int Size => _size;
        public byte[]? Data => _data;

        /// <summary>
        /// Bytes past Size are not compared, so two runs that differ only in trailing array bytes
        /// verify as equal.
        /// </summary>
        public bool Verify(DfuImageData? fileData)
        {
            var isValid = false;
            if (fileData != null && 
                fileData.Address == _address &&
                fileData.Size == _size)
            {
                isValid = true;
                for (int i = 0; i < _size; i++)
                {
                    if (fileData.Data[i] != _data[i]) 
                    {
                        isValid = false;
                        break;
                    }
                }
            }

            return isValid;
        }

        public bool Find(int address, int size, out byte[]? data)
        {
            bool isFound = false;
            data = null;
            // The requested range must lie entirely inside this run. For a run at 1000 of 256
            // bytes, a request at 1100 for 16 bytes copies from array offset 100, while a request
            // at 1250 for 16 bytes is not found.
            if(_address <= address && _address + _size >= address + size)
            {
                data = new byte[size];
                // copy the data from this data set to the data array that is seen outside of here.
                var localOffset = address - _address;
                Array.Copy(_data, localOffset, data, 0, size);
                isFound = true;
            }
            return isFound;
        }
    }
}
