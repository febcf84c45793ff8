/*
 * Cuts address-tagged data segments by address range. An instance keeps a remainder list that
 * starts as one segment. Each Split call takes out the part of every remainder segment that falls
 * inside the range, returns those parts and replaces the remainder with what is left, so
 * successive calls on one instance never hand out the same byte twice. GetSplitType classifies the
 * overlap, and GetValidData and GetRemainderData build the inside and outside pieces from that
 * same classification. SearchAndSplit applies one split per segment on throwaway instances and
 * keeps only the inside pieces.
 */
using customizerDriversLib.Dfu;
using System.Collections.Generic;
using System.Linq;

namespace customizerDriversLib.Dfu.Image
{
    public class ImageDataSplitter
    {
        /// <summary>
        /// Replaced with a new list on every Split, so a list obtained earlier from Remainder is
        /// not updated by later splits.
        /// </summary>
        List<DfuImageData> _remainder;

        /// <summary>
        /// A null segment gives an empty remainder, and every Split on it then returns nothing.
        /// </summary>
        public ImageDataSplitter(DfuImageData? data)
        {
            _remainder = new List<DfuImageData>();
            if (data != null)
            {
                _remainder.Add(data);
            }
        }

        /// <returns>Empty when not found.</returns>
        public static List<DfuImageData> SearchAndSplit(List<DfuImageData> data, int address, int size)
        {
            // Segments are searched independently and the results keep input order, so a range
            // spanning two segments yields one piece from each.
            var returnData = new List<DfuImageData>();
            foreach (var seg in data)
            {
                var splitter = new ImageDataSplitter(seg);
                returnData.AddRange(splitter.Split(address, size));
            }
            return returnData;
        }

        enum SplitType
        {
            all,
            none,
            first,
            middle,
            last
        }

        public List<DfuImageData> Split(int startAddress, int size)
        {
            var segs = new List<DfuImageData>();
            var remainderDataTemp = new List<DfuImageData>();
            foreach (var seg in _remainder)
            {
                var newData = GetValidData(seg, startAddress, size);
                if (newData != null)
                {
                    segs.Add(newData);
                }
                remainderDataTemp.AddRange(GetRemainderData(seg, startAddress, size));
            }
            _remainder = remainderDataTemp;

            return segs;
        }

        public List<DfuImageData> Remainder => _remainder;

        private SplitType GetSplitType(DfuImageData data, long startAddress, long size)
        {
            SplitType split;
            // The checks run in this order, so a range that covers the whole segment counts as all
            // before any partial case. The sums involving startAddress are computed as long.
            if (startAddress <= data.Address && startAddress + size >= (data.Address + data.Size))
            {
                split = SplitType.all;
            }
            else if (startAddress + size <= data.Address || startAddress >= (data.Address + data.Size))
            {
                split = SplitType.none;
            }
            else if (startAddress <= data.Address && (startAddress + size) < (data.Address + data.Size))
            {
                // For a segment at 100 of 50 bytes (100 to 150), a range at 90 of size 20 is first
                // and keeps 100 to 110.
                split = SplitType.first;
            }
            else if (startAddress > data.Address && (startAddress + size) >= (data.Address + data.Size))
            {
                // A range at 130 of size 40 starts inside the segment and reaches past 150, so it
                // is last and keeps 130 to 150.
                split = SplitType.last;
            }
            else
            {
                // A range at 120 of size 10 lies strictly inside the segment, so it is middle.
                split = SplitType.middle;
            }
            return split;
        }

        private DfuImageData? GetValidData(DfuImageData data, int startAddress, int size)
        {
            DfuImageData? dataToReturn = null;
            var type = GetSplitType(data, startAddress, size);
            switch (type)
            {
                case SplitType.all:
                    dataToReturn = data;
                    break;
                case SplitType.none:
                    dataToReturn = null;
                    break;
                case SplitType.first:
                    // Keeps the bytes from the segment start up to the range end; for a range at
                    // 90 of size 20 on the segment at 100, this is 90-100+20 = 10 bytes at 100.
                    dataToReturn = new DfuImageData(data.Address, startAddress - data.Address + size, data.Data.Take(startAddress - data.Address + size).ToArray());
                    break;
                case SplitType.last:
                    // The length is the segment end minus startAddress; for a range at 130 on the
                    // segment at 100 of 50 bytes, this is 100-130+50 = 20 bytes taken from array
                    // offset 30.
                    dataToReturn = new DfuImageData(startAddress, (data.Address) - startAddress + data.Size, data.Data.Skip(startAddress - data.Address).ToArray());
                    break;
                case SplitType.middle:
                    dataToReturn = new DfuImageData(startAddress, size, data.Data.Skip(startAddress - data.Address).Take(size).ToArray());
                    break;
            }
            return dataToReturn;
        }

        private List<DfuImageData> GetRemainderData(DfuImageData data, int startAddress, int size)
        {
            var returnData = new List<DfuImageData>();
            var type = GetSplitType(data, startAddress, size);
            switch (type)
            {
                // An untouched segment passes through unchanged. An all cut leaves nothing, since
                // no case adds anything for it.
                case SplitType.none:
                    returnData.Add(data);
                    break;
                case SplitType.first:
                    // This is the part after the range end; for a range at 90 of size 20, it is
                    // 50-(-10)-20 = 40 bytes starting at 110.
                    var newSize = data.Size - (startAddress - data.Address) - size;
                    returnData.Add(new DfuImageData(startAddress + size, newSize, data.Data.Skip(startAddress - data.Address + size).ToArray()));
                    break;
                case SplitType.last:
                    // This is the part before the range start; for a range at 130, it is 30 bytes
                    // at 100.
                    returnData.Add(new DfuImageData(data.Address, startAddress - data.Address, data.Data.Take(startAddress - data.Address).ToArray()));
                    break;
                case SplitType.middle:
                    // A middle cut leaves two pieces; for a range at 120 of size 10, they are 20
                    // bytes at 100 and 50-20-10 = 20 bytes at 130.
                    var newStart1 = startAddress - data.Address;
                    returnData.Add(new DfuImageData(data.Address, newStart1, data.Data.Take(newStart1).ToArray()));
                    var newSize1 = data.Size - (startAddress - data.Address) - size;
                    returnData.Add(new DfuImageData(startAddress + size, newSize1, data.Data.Skip(newStart1 + size).Take(newSize1).ToArray()));
                    break;
            }
            return returnData;
        }
    }
}
