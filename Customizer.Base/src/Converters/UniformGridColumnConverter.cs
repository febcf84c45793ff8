using System;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;

namespace Customizer.Converters;

/// <summary>
/// Gives the number of columns of a UniformGrid from the width of its host (Bounds):
/// as many items of ItemMinWidth as fit, between MinCol and MaxCol.
/// </summary>
public class UniformGridColumnConverter : IValueConverter
{
    public int MinCol { get; set; } = 1;

    public int MaxCol { get; set; } = 1;

    public double ItemMinWidth { get; set; } = 1;

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var width = value switch
        {
            Rect bounds => bounds.Width,
            Size size => size.Width,
            double d => d,
            _ => 0d
        };

        var columns = ItemMinWidth > 0 ? (int)(width / ItemMinWidth) : MaxCol;
        return Math.Max(MinCol, Math.Min(MaxCol, columns));
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
