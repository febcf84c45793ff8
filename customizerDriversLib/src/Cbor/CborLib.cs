/*
 * Decodes a CBOR byte buffer whose top-level item is a map into a Dictionary<string, object>.
 * Nested maps become dictionaries, arrays become List<object>, text becomes string and byte
 * strings become byte[]. Every float width becomes double, and integers become int or long, or
 * uint or ulong, depending on sign and range. Process reads the outer map header and hands off to
 * GetMapItems, which reads key/value pairs through GetMapItem and GetItem; GetItem recurses back
 * into the map and array readers for nested containers. Only definite-length containers of these
 * kinds are handled, and map keys that are not text are renamed and recorded in an error flag and
 * counter that last for the life of the instance.
 */
using System;
using System.Collections.Generic;
using System.Formats.Cbor;

namespace customizerDriversLib.Cbor
{
    public class CborLib
    {
        /// <summary>
        /// Set the first time a non-text map key is met and never cleared, so one instance reports
        /// such keys from every buffer it has processed.
        /// </summary>
        private bool _formatError;
        /// <summary>
        /// Counts non-text keys across all calls and numbers the substitute keys so they stay
        /// unique; for example, the second bad key becomes key-is-not-a-string-2.
        /// </summary>
        private int _numOfFormatErrors;
        
        public bool Error => _formatError;
        
        public CborLib()
        {
            _formatError = false;
            _numOfFormatErrors = 0;
        }

        /// <summary>
        /// The buffer must start with a map. The count from ReadStartMap is null for an
        /// indefinite-length map, and GetMapItems rejects that case.
        /// </summary>
        public Dictionary<string, object> Process(ReadOnlyMemory<byte> data)
        {
            var reader = new CborReader(data);
            var numOfKeys = reader.ReadStartMap();

            return GetMapItems(reader, numOfKeys);
        }

        private object GetItem(CborReader reader)
        {
            object returnItem;
            switch (reader.PeekState())
            {
                case (CborReaderState.TextString):
                    returnItem = reader.ReadTextString();
                    break;
                // Negative integers that fit in Int32 are boxed as int and others as long; for
                // example, -5 comes back as int and -3000000000 as long.
                case (CborReaderState.NegativeInteger):
                    {
                        var longData = reader.ReadInt64();
                        if (longData >= int.MinValue)
                        {
                            returnItem = (int)longData;
                        }
                        else
                        {
                            returnItem = longData;
                        }
                    }
                    break;
                // Values up to UInt32.MaxValue are boxed as uint and larger ones as ulong, so 300
                // comes back as uint and 5000000000 as ulong. Positive numbers never come back as
                // int.
                case (CborReaderState.UnsignedInteger):
                    {
                        var longData = reader.ReadUInt64();
                        if (longData > uint.MaxValue)
                        {
                            returnItem = longData;
                        }
                        else
                        {
                            returnItem = (uint)longData;
                        }
                    }
                    break;
                case (CborReaderState.ByteString):
                    returnItem = reader.ReadByteString();
                    break;
                // All three float widths are widened to double, so callers deal with only one
                // floating type.
                case (CborReaderState.HalfPrecisionFloat):
                    returnItem = reader.ReadDouble();
                    break;
                case (CborReaderState.SinglePrecisionFloat):
                    returnItem = reader.ReadDouble();
                    break;
                case (CborReaderState.DoublePrecisionFloat):
                    returnItem = reader.ReadDouble();
                    break;
                // Nested containers are read in full, including their end marker, so on return the
                // reader is positioned at the next sibling item.
                case (CborReaderState.StartMap):
                    {
                        var numOfKeys = reader.ReadStartMap();
                        returnItem = GetMapItems(reader, numOfKeys);
                        reader.ReadEndMap();
                    }
                    break;
                case (CborReaderState.StartArray):
                    {
                        var numOfKeys = reader.ReadStartArray();
                        returnItem = GetArrayItems(reader, numOfKeys);
                        reader.ReadEndArray();
                    }
                    break;
                // Booleans, null, undefined, tags, simple values and big numbers all land here and
                // abort the whole decode.
                default:
                    throw new InvalidOperationException(
                        $"The CBOR type {reader.PeekState()} is unsupported.");
            }

            return returnItem;
        }

        private Dictionary<string, object> GetMapItems(CborReader reader, int? numOfKeys)
        {
            // A null count means an indefinite-length container; such containers are refused
            // instead of being read up to a break marker.
            if (numOfKeys == null)
            {
                throw new InvalidOperationException("Cbor indeterminate length not supported");
            }
            var items = new Dictionary<string, object>();
            for (int i = 0; i < numOfKeys; i++)
            {
                var item = GetMapItem(reader);
                // Dictionary.Add throws ArgumentException on a duplicate key, so a map with
                // repeated text keys cannot be decoded.
                items.Add(item.Key, item.Value);
            }
            return items;
        }

        private KeyValuePair<string, object> GetMapItem(CborReader reader)
        {
            // Keys go through the general item reader, so a numeric or container key is fully
            // consumed before the as-cast turns it into null.
            var key = GetItem(reader) as string;
            if (key == null)
            {
                _numOfFormatErrors++;
                _formatError = true;
                // The value is still read and stored under the substitute key, which keeps the
                // reader aligned with the key/value pairs.
                key = $"key-is-not-a-string-{_numOfFormatErrors}";
            }
            var item = GetItem(reader);
            return new KeyValuePair<string, object>(key, item);
        }

        private List<object> GetArrayItems(CborReader reader, int? numOfKeys)
        {
            if (numOfKeys == null)
            {
                throw new InvalidOperationException("Cbor indeterminate length not supported");
            }
            var items = new List<object>();
            for (int i = 0; i < numOfKeys; i++)
            {
                items.Add(GetItem(reader));
            }
            return items;
        }
    }
}
