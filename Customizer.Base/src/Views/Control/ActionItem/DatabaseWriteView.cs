/*
 * Builds, in code, the layout of one item row: a two-column grid with the item's name and optional
 * description on the left, and its value and optional value description on the right. Every text
 * block binds by property name, so the paths resolve against whatever data context the returned
 * grid receives. CreateBodyText makes each bound, themed text block, and BuildItemTemplate
 * arranges them and adds tooltips and visibility rules.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Customizer.ViewModels.Control.ActionItem;
using System;
#pragma warning disable IL2026
#pragma warning disable IL3050

namespace Customizer.Views.Control.ActionItem
{
    public partial class DatabaseWriteView : ViewBase<DatabaseWriteViewModel>
    {
       private static Grid BuildItemTemplate()
       {
           var grid = new Grid { HorizontalAlignment = HorizontalAlignment.Stretch };
           // The star column takes all the width the auto-sized value column leaves, so a long
           // name is cut with an ellipsis instead of pushing the value off the row.
           grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
           grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

           var namePanel = new StackPanel
           {
               HorizontalAlignment = HorizontalAlignment.Stretch,
               VerticalAlignment = VerticalAlignment.Bottom,
               Spacing = 2,
               Margin = new Thickness(5, 1, 5, 0)
           };
           Grid.SetColumn(namePanel, 0);
           grid.Children.Add(namePanel);

           var nameText = CreateBodyText("Name");
           nameText.TextAlignment = TextAlignment.Left;
           nameText.TextTrimming = TextTrimming.CharacterEllipsis;
           nameText.TextWrapping = TextWrapping.NoWrap;
           nameText.HorizontalAlignment = HorizontalAlignment.Stretch;
           nameText.VerticalAlignment = VerticalAlignment.Bottom;
           // The tooltip holds the full name, since the visible text may be cut off at the
           // ellipsis.
           nameText.Bind(ToolTip.TipProperty, new Binding("Name") { Mode = BindingMode.OneWay });
           namePanel.Children.Add(nameText);

           var descriptionText = CreateBodyText("Description");
           descriptionText.TextAlignment = TextAlignment.Left;
           descriptionText.TextTrimming = TextTrimming.CharacterEllipsis;
           descriptionText.TextWrapping = TextWrapping.NoWrap;
           descriptionText.HorizontalAlignment = HorizontalAlignment.Stretch;
           descriptionText.VerticalAlignment = VerticalAlignment.Bottom;
           descriptionText.Opacity = 0.6;
           descriptionText.Bind(ToolTip.TipProperty, new Binding("Description") { Mode = BindingMode.OneWay });
           // Hides the description line when it is null or empty, so a row with only a name keeps
           // no blank second line.
           descriptionText.Bind(Visual.IsVisibleProperty, new Binding("Description") { Converter = StringConverters.IsNotNullOrEmpty });
           namePanel.Children.Add(descriptionText);

           var valuePanel = new StackPanel
           {
               HorizontalAlignment = HorizontalAlignment.Right,
               VerticalAlignment = VerticalAlignment.Bottom,
               Spacing = 2,
               Margin = new Thickness(5, 1, 5, 0)
           };
           Grid.SetColumn(valuePanel, 1);
           grid.Children.Add(valuePanel);

           var valueText = CreateBodyText("Value");
           valueText.HorizontalAlignment = HorizontalAlignment.Right;
           valueText.VerticalAlignment = VerticalAlignment.Bottom;
           valuePanel.Children.Add(valueText);

           var valueDescriptionText = CreateBodyText("ValueDescription");
           valueDescriptionText.Opacity = 0.6;
           valueDescriptionText.HorizontalAlignment = HorizontalAlignment.Right;
           valueDescriptionText.VerticalAlignment = VerticalAlignment.Bottom;
           // Same rule as the description: with an empty value description, only the value shows
           // on the right.
           valueDescriptionText.Bind(Visual.IsVisibleProperty, new Binding("ValueDescription") { Converter = StringConverters.IsNotNullOrEmpty });
           valuePanel.Children.Add(valueDescriptionText);

           return grid;
       }

       private static TextBlock CreateBodyText(string path)
       {
           var textBlock = new TextBlock();
           // One-way, since these text blocks only display values and never write back to the
           // source.
           textBlock.Bind(TextBlock.TextProperty, new Binding(path) { Mode = BindingMode.OneWay });
           // As a dynamic resource, the theme comes from the BodyTextBlockStyle resource found
           // from the block's place in the tree and follows later changes to that resource.
           textBlock.Bind(StyledElement.ThemeProperty, new DynamicResourceExtension("BodyTextBlockStyle"));
           return textBlock;
       }
    }
}
