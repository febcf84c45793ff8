using Avalonia.Data.Converters;
using Avalonia.Media;

namespace Customizer.Models;

/// <summary>
/// Converters used by the BreadcrumbItem theme.
/// </summary>
public static class BreadbrumbItemsConverters
{
    /// <summary>
    /// Mirrors the chevron (ScaleX -1) when the flow direction is right to left.
    /// </summary>
    public static readonly IValueConverter ChevronFlipConverter =
        new FuncValueConverter<FlowDirection, double>(direction => direction == FlowDirection.RightToLeft ? -1d : 1d);
}
