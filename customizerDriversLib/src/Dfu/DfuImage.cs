/*
 * Holds one firmware image as a list of address-tagged data segments, together with its parsed
 * header and the layout spec it was cut from. The three-argument constructor marks the image valid
 * only when it has at least one segment and both a header and a spec; the obsolete paths mark it
 * valid from segments alone. Verify, Find and GetSize walk the segment list in stored order and
 * hand the byte-level work to DfuImageData.
 */
using customizerDriversLib.Protocol.Responses.Cbor.Headers;
using System;
using System.Collections.Generic;

namespace customizerDriversLib.Dfu
{
    public class DfuImage
    {
        readonly DfuImageSpec? _spec;
        readonly List<DfuImageData> _segs;
        readonly HeaderResp? _header;
        bool _isValid;

        public DfuImage()
        {
            _segs = new List<DfuImageData>();
            _isValid = false;
        }

        [Obsolete("Use the no or two arugment constructor.")]
        public DfuImage(ICollection<DfuImageData> segments)
        {
            _segs = new List<DfuImageData>(segments);
            if (_segs.Count > 0)
            {
                _isValid = true;
            }
        }

        /// <summary>
        /// A null segments collection leaves the list empty, which makes the image invalid.
        /// </summary>
        public DfuImage(ICollection<DfuImageData> segments, HeaderResp? header, DfuImageSpec? spec)
        {
            _spec = spec;
            _segs = new List<DfuImageData>();
            if (segments != null)
            {
                _segs.AddRange(segments);
            }
            _header = header;
            if(_segs.Count > 0 && _header != null && spec != null)
            {
                _isValid = true;
            }
        }

        public DfuImageSpec? Spec => _spec;
        public IReadOnlyCollection<DfuImageData> Data => _segs;
        public HeaderResp? Header => _header;
        public bool IsValid => _isValid;

        [Obsolete("This method will be removed. Use one of the constructors instead to add data.")]
        public void AddSeg(DfuImageData seg)
        {
            _segs.Add(seg);
            _isValid = true;
        }

        /// <summary>
        /// Two images match only when they have the same number of segments and each pair at the
        /// same index has equal address, size and bytes. Header and spec are not compared, and a
        /// null argument gives false.
        /// </summary>
        public bool Verify(DfuImage file)
        {
            var isGood = false;
            if (file != null &&
                file._segs.Count == _segs.Count)
            {
                isGood = true;
                for (int i = 0; i < _segs.Count; i++)
                {
                    if (!_segs[i].Verify(file._segs[i]))
                    {
                        isGood = false;
                        break;
                    }
                }
            }

            return isGood;
        }

        /// <summary>
        /// Returns a copy of the bytes only when one single segment covers the whole range. A range
        /// that spans two adjacent segments is reported as not found.
        /// </summary>
        public bool Find(int address, int size, out byte[] data)
        {
            bool isFound = false;
            data = null;
            foreach (var seg in _segs)
            {
                if(seg.Find(address, size, out data))
                {
                    isFound = true;
                    break;
                }
            }
            if(!isFound)
            {
                data = null;
            }
            return isFound;
        }

        /// <summary>
        /// Sums the segment lengths, so gaps between segments are not counted; segments of 100 and
        /// 50 bytes at addresses 0 and 1000 give 150.
        /// </summary>
        public int GetSize()
        {
            var size = 0;

            foreach (var seg in _segs)
            {
                size += seg.Size;
            }

            return size;
        }

        /// <summary>
        /// The new image keeps this image's header and spec, so it is valid whenever the list is
        /// non-empty and both of those were set.
        /// </summary>
        public DfuImage CreateNew(List<DfuImageData> data)
        {
            return new DfuImage(data, _header, _spec);
        }
    }
}
