using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;

namespace Customizer.Converters;

/// <summary>
/// Gives the index of an item (second value) in the items of an ItemsControl, or in the
/// ItemsSource of another items host such as an ItemsRepeater (first value).
/// </summary>
public class GetIndexCollectionConverter : IMultiValueConverter
{
    public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
    {
        if (values.Count < 2)
            return -1;

        var items = values[0] switch
        {
            ItemsControl itemsControl => itemsControl.Items,
            IEnumerable enumerable => enumerable,
            AvaloniaObject host when AvaloniaPropertyRegistry.Instance.FindRegistered(host, "ItemsSource") is { } itemsSource
                => host.GetValue(itemsSource) as IEnumerable,
            _ => null
        };
        if (items is null)
            return -1;

        var index = 0;
        foreach (var item in items)
        {
            if (Equals(item, values[1]))
                return index;
            index++;
        }

        return -1;
    }
}
