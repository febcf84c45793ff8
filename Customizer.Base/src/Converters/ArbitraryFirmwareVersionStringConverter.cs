using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Customizer.Extensions;
using Generated;

namespace Customizer.Converters;

/// <summary>
/// Shows a firmware version with its patch range ("1.2.X") when no patch is given.
/// </summary>
public class ArbitraryFirmwareVersionStringConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is FirmwareVersion version ? version.ToStringWithPatchRange() : value?.ToString();

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
