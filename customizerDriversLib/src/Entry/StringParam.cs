/*
 * Wraps an optional string together with a flag for whether it was present, so an empty string
 * differs from an absent one. Equality and hashing use both the flag and the text, and ToString
 * shows "none" when the value is absent.
 */
using System;

namespace customizerDriversLib.Entry
{
    /// <summary>
    /// Structure which represents a Response String parameters.
    /// </summary>
    public readonly struct StringParam
    {
        private readonly bool _isAvailable;
        private readonly string? _value;
        
        /// <summary>
        /// Useful for indicating an optional string parameter in a response message was not present.
        /// </summary>
        public static StringParam NotAvailable()
        {
            return new StringParam(false, null);
        }

        /// <summary>
        /// For sepecifying a string parameter. 
        /// </summary>
        public StringParam(bool isAvailable, string? value)
        {
            // When the flag is false the supplied value is discarded, so (false, "x") equals
            // NotAvailable().
            _isAvailable = isAvailable;
            if (_isAvailable)
                _value = value;
            else _value = null;
        }

        public StringParam(string? value)
        {
            // Here availability follows null, whereas the two-argument constructor can make a
            // present value that is null.
            if (value == null)
            {
                _isAvailable = false;
                _value = null;
            }
            else
            {
                _isAvailable = true;
                _value = value;
            }
        }

        [Obsolete("IsAvailable is deprecated. Use HasValue instead.")]
        public bool IsAvaiable => _isAvailable;

        public bool HasValue => _isAvailable;

        public string? Value => _value;

        public override bool Equals(object? obj)
        {
            bool eq = false;
            if(obj is StringParam param)
            {
                // Strings are compared by content through ==. A default struct equals
                // NotAvailable() because both have false and null.
                if(_isAvailable == param._isAvailable &&
                   _value == param._value)
                {
                    eq = true;
                }
            }
            return eq;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(_isAvailable, _value);
        }

        public override string ToString()
        {
            if(_isAvailable)
            {
                // A present null value prints as an empty string, not as "none".
                return _value ?? "";
            }
            return "none";
        }
    }

}
