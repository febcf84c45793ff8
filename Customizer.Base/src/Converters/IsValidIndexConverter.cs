using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace Customizer.Converters;

/// <summary>
/// True when the value is an index that points at an item (0 or more).
/// </summary>
public class IsValidIndexConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is int index && index >= 0;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
