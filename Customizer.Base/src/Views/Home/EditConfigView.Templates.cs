/*
 * Builds, in code, the icons, converters and entry layout used by EditConfigView. Colored icons
 * and the caption take their brushes from resource observables, so they update when theme
 * resources change. The entry panel binds its text blocks to paths on whatever data context it
 * receives.
 */
using System;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Styling;
using Customizer.Converters;
using Customizer.ViewModels.Home;
using FluentAvalonia.UI.Controls;

namespace Customizer.Views.Home;
using Control = Avalonia.Controls.Control;

public partial class EditConfigView : ViewBase<EditConfigViewModel>
{
    private static FAIconSource CreateIcon(FASymbol symbol)
    {
        return new FASymbolIconSource { Symbol = symbol };
    }

    private FAIconSource CreateColoredIcon(FASymbol symbol, string brushKey)
    {
        var icon = new FASymbolIconSource { Symbol = symbol };
        // Binding to the resource observable rather than reading the brush once keeps the
        // foreground in step with theme switches.
        icon.Bind(FAIconSource.ForegroundProperty, this.GetResourceObservable(brushKey));
        return icon;
    }

    private FAIconSource[] CreateIcons()
    {
        // Four uncolored icons come first, then four tinted by theme brushes. The last two share
        // the critical brush and differ only in symbol.
        return new[]
        {
            CreateIcon((FASymbol)0xE76C),
            CreateIcon((FASymbol)0xE112),
            CreateIcon((FASymbol)0xE105),
            CreateIcon((FASymbol)0xE110),
            CreateColoredIcon((FASymbol)0xE73E, "SystemFillColorSuccessBrush"),
            CreateColoredIcon((FASymbol)0xF80A2, "SystemFillColorAttentionBrush"),
            CreateColoredIcon((FASymbol)0xE107, "SystemFillColorCriticalBrush"),
            CreateColoredIcon((FASymbol)0xE171, "SystemFillColorCriticalBrush"),
        };
    }

    private static IMultiValueConverter CreateIndexConverter()
    {
        return new GetIndexCollectionConverter();
    }

    private static IValueConverter CreateStatusIndicatorConverter()
    {
        return new DeviceStatusIndicatorConverter();
    }

    private Control BuildFirmwareVersionText()
    {
        var text = new TextBlock();
        // With no path, the binding uses the data context itself as its source. If the key is
        // missing or is not a converter, the as cast gives null and the binding runs without a
        // converter.
        var binding = new Binding
        {
            Converter = this.FindResource("FirmwareVersionXStringConverter") as IValueConverter
        };
        text.Bind(TextBlock.TextProperty, binding);
        return text;
    }

    private Control BuildEntryPanel()
    {
        var panel = new Panel();

        var stack = new StackPanel
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Center
        };
        panel.Children.Add(stack);

        var title = new TextBlock();
        title.Bind(TextBlock.TextProperty, new Binding("Content"));
        stack.Children.Add(title);

        var caption = new TextBlock();
        caption.Bind(TextBlock.TextProperty, new Binding("MenuContent"));
        caption.Theme = this.FindResource("CaptionTextBlockStyle") as ControlTheme;
        caption.Bind(TextBlock.ForegroundProperty, this.GetResourceObservable("AccentTextFillColorPrimaryBrush"));
        caption.FontStyle = FontStyle.Italic;
        // Visibility is bound to the length of MenuContent rather than to the text itself.
        caption.Bind(Visual.IsVisibleProperty, new Binding("MenuContent.Length"));
        stack.Children.Add(caption);

        return panel;
    }
}
