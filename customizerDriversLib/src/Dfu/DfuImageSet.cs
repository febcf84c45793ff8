/*
 * Groups the firmware images that make up one device update. The set is built either from
 * ready-made images or by cutting a flat list of data segments into images according to a list of
 * specs. In the cutting path, each input segment goes through an ImageDataSplitter that removes
 * each spec's address range in turn, and the pieces are collected per spec. Each spec's header is
 * then decoded from CBOR bytes at its header address, and whatever no spec claimed is kept as
 * UnusedData. A failure in that path sets the error flag and leaves Images, Specs and UnusedData
 * empty.
 */
using customizerDriversLib.Dfu.Image;
using customizerDriversLib.Protocol.Responses.Cbor.Headers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace customizerDriversLib.Dfu
{
    public class DfuImageSet
    {
        readonly List<DfuImage> _images;
        readonly List<DfuImageSpec> _specs;
        readonly List<DfuImageData> _remainder;
        readonly bool _isError;

        /// <summary>
        /// Copies the images as given. If any image is invalid, the set is flagged as an error and
        /// Specs is emptied, but Images still holds every image; this constructor never fills
        /// UnusedData.
        /// </summary>
        public DfuImageSet(ICollection<DfuImage> images)
        {
            if(images == null)
            {
                throw new ArgumentNullException(nameof(images));
            }
            if(images.Count == 0)
            {
                throw new ArgumentException("images cannot be empty", nameof(images));
            }
            _images = new List<DfuImage>(images);
            _remainder = new List<DfuImageData>();

            _specs = new List<DfuImageSpec>();
            foreach(var image in images)
            {
                if(image.IsValid)
                {
                    _specs.Add(image.Spec);
                }
                else
                {
                    _isError = true;
                    break;
                }
            }
            if(_isError)
            {
                _specs.Clear();
            }
        }

        /// <exception cref="ArgumentException">If there is not at least one spec.</exception>
        public DfuImageSet(List<DfuImageData>? data, List<DfuImageSpec> specs)
        {
            if(specs == null)
            {
                throw new ArgumentNullException(nameof(specs));
            }
            if(!specs.Any())
            {
                throw new ArgumentException("Must contain at least one spec.", nameof(specs));
            }

            // Starts in the error state, so a null data list yields an invalid, empty set without
            // further checks.
            _isError = true;
            var segmentsList = new List<List<DfuImageData>>(specs.Count);
            var headerList = new List<HeaderResp>(specs.Count);
            var remainderData = new List<DfuImageData>();
            if (data != null)
            {
                for (var s = 0; s < specs.Count; s++)
                {
                    segmentsList.Add(new List<DfuImageData>());
                }
                foreach (var seg in data)
                {
                    // Because the splitter removes each range it hands out, specs are served in
                    // list order. A later spec whose range overlaps an earlier one receives only
                    // the bytes the earlier spec did not take.
                    var splitter = new ImageDataSplitter(seg);
                    var imageSeg = 0;
                    foreach(var spec in specs)
                    {
                        var newData = new List<DfuImageData>();
                        newData.AddRange(splitter.Split(spec.StartAddress, spec.Size));
                        foreach(var sp in newData)
                        {
                            segmentsList[imageSeg].Add(sp);
                        }
                        imageSeg++;
                    }

                    // What is left of this segment after every spec has taken its range lies
                    // outside all images.
                    foreach (var segment in splitter.Remainder)
                    {
                        remainderData.Add(segment);
                    }
                }
                var allFound = true;
                foreach (var segment in segmentsList)
                {
                    // Every spec must receive at least one piece of data; a single image with no
                    // bytes invalidates the whole set.
                    if (!segment.Any())
                    {
                        allFound = false;
                        break;
                    }
                }
                for(var i = 0; allFound && i < specs.Count; ++i)
                {
                    // The header is looked up only in the pieces belonging to this spec, so the
                    // header range has to fall inside the spec's own address range.
                    var header = GetHeader(segmentsList[i], specs[i].HeaderAddress, specs[i].HeaderSize);
                    if (header == null)
                    {
                        allFound = false;
                    }
                    else
                    {
                        headerList.Add(header);
                    }
                }
                _isError = !allFound;
            }

            _images = new List<DfuImage>(specs.Count);
            _specs = new List<DfuImageSpec>();
            _remainder = new List<DfuImageData>();
            // Images are created in spec order, so Images[i] corresponds to Specs[i].
            if(!_isError)
            {
                for(var i = 0; i < specs.Count; ++i)
                {
                    _images.Add(new DfuImage(segmentsList[i], headerList[i], specs[i]));
                }
                _specs.AddRange(specs);
                _remainder = remainderData;
            }
        }

        public IReadOnlyList<DfuImage> Images => _images;
        public IReadOnlyList<DfuImageSpec> Specs => _specs;
        public IReadOnlyList<DfuImageData> UnusedData => _remainder;
        public bool IsValid => !_isError;

        /// <returns>Null when the type cannot be found.</returns>
        public DfuImage? Find(DfuImageType type)
        {
            // Returns the first image whose spec has the given type, so when two images share a
            // type the later one is never returned.
            DfuImage? found = null;
            foreach(var image in  _images)
            {
                if(image.Spec.Type == type)
                {
                    found = image;
                    break;
                }    
            }

            return found;
        }

        /// <summary>
        /// Gathers the pieces that overlap the header range and decodes only the first of them as a
        /// CBOR map before building the header object from it. An InvalidOperationException or
        /// CborContentException during decoding gives null, which the constructor treats as a
        /// missing header.
        /// </summary>
        HeaderResp? GetHeader(List<DfuImageData> dataToSearch, int address, int size)
        {
            HeaderResp? header = null;
            var segmentsList = ImageDataSplitter.SearchAndSplit(dataToSearch, address, size);
            if (segmentsList.Count != 0)
            {
                try
                {
                    var cbor = new Cbor.CborLib();
                    header = (HeaderResp)Protocol.Responses.Cbor.Headers.HeaderRespFactory.Create(cbor.Process(segmentsList[0].Data));
                }
                catch(Exception e) when (e is InvalidOperationException || e is System.Formats.Cbor.CborContentException)
                {
                    header = null;
                }
            }
            return header;
        }
    }
}
