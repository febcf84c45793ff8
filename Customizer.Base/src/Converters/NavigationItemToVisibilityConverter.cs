using System;
using System.Globalization;
using Avalonia.Data.Converters;
using FluentAvalonia.UI.Controls;

namespace Customizer.Converters;

/// <summary>
/// True when the selected navigation item is the one whose Tag is the converter parameter.
/// </summary>
public class NavigationItemToVisibilityConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is FANavigationViewItem item && item.Tag as string == parameter as string;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
