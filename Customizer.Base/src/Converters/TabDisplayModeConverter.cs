using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Customizer.Interfaces;

namespace Customizer.Converters;

/// <summary>
/// True when the tab's display mode is the one given as converter parameter.
/// </summary>
public class TabDisplayModeConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is TabDisplayMode mode && parameter is TabDisplayMode shown && mode == shown;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
