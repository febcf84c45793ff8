/*
 * Wraps an optional reference value with its own availability flag, so a missing value and a
 * present one can be told apart and compared by value. The flag, not the value, decides HasValue.
 * An unavailable instance always holds null, and ToString prints "none" for it but an empty string
 * for an available null.
 */
using System;
using System.Collections.Generic;

namespace customizerDriversLib.Entry
{
    /// <summary>
    /// Structure which represents an optional reference-type response parameter (as StringParam does for strings).
    /// </summary>
    public readonly struct RefParam<T> where T : class
    {
        private readonly bool _isAvailable;
        private readonly T? _value;

        public static RefParam<T> NotAvailable()
        {
            return new RefParam<T>(false, null);
        }

        public RefParam(bool isAvailable, T? value)
        {
            _isAvailable = isAvailable;
            // Dropping the value when unavailable keeps Equals and GetHashCode from telling apart
            // two unavailable instances that were given different values.
            _value = isAvailable ? value : null;
        }

        public RefParam(T? value)
        {
            // Here availability follows the value, so null gives the same state as NotAvailable().
            _isAvailable = value != null;
            _value = value;
        }

        public bool HasValue => _isAvailable;

        public T? Value => _value;

        public override bool Equals(object? obj)
        {
            return obj is RefParam<T> param &&
                   _isAvailable == param._isAvailable &&
                   EqualityComparer<T?>.Default.Equals(_value, param._value);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(_isAvailable, _value);
        }

        public override string ToString()
        {
            return _isAvailable ? _value?.ToString() ?? "" : "none";
        }
    }
}
