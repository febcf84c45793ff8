using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;
using customizerDriversLib.Entry;

namespace Customizer.Converters;

/// <summary>
/// Colours a device status indicator: green when the device can be used, orange while it is
/// busy (in use, updating, in its bootloader), grey when it is not available.
/// </summary>
public class DeviceStatusIndicatorConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value switch
        {
            DeviceStatus.Ready or DeviceStatus.Opened or DeviceStatus.DeviceFound => Brushes.Green,
            DeviceStatus.InUse or DeviceStatus.Updating or DeviceStatus.Bootloader => Brushes.Orange,
            _ => Brushes.Gray
        };

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
