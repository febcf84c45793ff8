/*
 * Builds, in code, the visual tree for a templated control: a Border named LayoutRoot wraps a
 * two-column Grid, whose auto-sized first column holds a Border containing a 16 by 16 Viewbox
 * around a single-glyph TextBlock. Several values come from the templated parent through
 * TemplateBinding, so they only resolve once the tree is applied as a control's template. Each
 * named element is registered in one NameScope, which is attached to the root just before it is
 * returned.
 */
using System;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media.Transformation;

namespace CompiledAvaloniaXaml
{
    public partial class IconHostStyles
    {
        private partial class StylesBuilderScope
        {
            private class StylesBuilder
            {
                /// <summary>
                /// Each call creates a fresh tree and name scope, so no element is shared between
                /// two controls using this template.
                /// </summary>
                public static object Build(IServiceProvider serviceProvider)
                {
                    var nameScope = new NameScope();

                    var layoutRoot = new Border();
                    layoutRoot.Name = "LayoutRoot";
                    nameScope.Register("LayoutRoot", layoutRoot);
                    _ = layoutRoot.Bind(Border.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty));
                    // The control's Padding becomes the root's Margin, which insets the whole
                    // painted background, not just the content.
                    _ = layoutRoot.Bind(Layoutable.MarginProperty, new TemplateBinding(TemplatedControl.PaddingProperty));
                    // The root's height follows the control's MinHeight rather than the height of
                    // its content.
                    _ = layoutRoot.Bind(Layoutable.HeightProperty, new TemplateBinding(Layoutable.MinHeightProperty));
                    layoutRoot.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch, BindingPriority.Template);
                    // Resolved from resources at runtime and updated if the ControlCornerRadius
                    // resource changes.
                    _ = layoutRoot.Bind(Border.CornerRadiusProperty, new DynamicResourceExtension("ControlCornerRadius"));

                    var contentRoot = new Grid();
                    layoutRoot.Child = contentRoot;
                    contentRoot.Name = "ContentRoot";
                    nameScope.Register("ContentRoot", contentRoot);
                    // Column 0 sizes to the icon cell and column 1 takes all remaining width; the
                    // icon cell sets no column, so it lands in column 0.
                    contentRoot.ColumnDefinitions = new ColumnDefinitions
                    {
                        new ColumnDefinition(new GridLength(0D, GridUnitType.Auto)),
                        new ColumnDefinition(new GridLength(1D, GridUnitType.Star))
                    };

                    var iconBorder = new Border();
                    contentRoot.Children.Add(iconBorder);
                    // The icon cell's width equals the control's MinWidth.
                    _ = iconBorder.Bind(Layoutable.WidthProperty, new TemplateBinding(Layoutable.MinWidthProperty));

                    var iconHost = new Viewbox();
                    iconBorder.Child = iconHost;
                    iconHost.Name = "IconHost";
                    nameScope.Register("IconHost", iconHost);
                    // The Viewbox scales the TextBlock to fit this 16 by 16 box, so the bound
                    // FontSize does not change the drawn size directly.
                    iconHost.SetValue(Layoutable.WidthProperty, 16D, BindingPriority.Template);
                    iconHost.SetValue(Layoutable.HeightProperty, 16D, BindingPriority.Template);
                    iconHost.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center, BindingPriority.Template);
                    _ = iconHost.Bind(Layoutable.VerticalAlignmentProperty, new TemplateBinding(ContentControl.VerticalContentAlignmentProperty));

                    var icon = new TextBlock();
                    iconHost.Child = icon;
                    icon.Name = "Icon";
                    nameScope.Register("Icon", icon);
                    icon.SetValue(TextBlock.TextProperty, "\uE700", BindingPriority.Template);
                    _ = icon.Bind(TextBlock.FontSizeProperty, new TemplateBinding(TemplatedControl.FontSizeProperty));
                    // An explicit "none" transform gives the transition a defined starting value
                    // to animate from.
                    icon.SetValue(Visual.RenderTransformProperty, TransformOperations.Parse("none"), BindingPriority.Template);
                    icon.SetValue(Animatable.TransitionsProperty, new Transitions
                    {
                        new TransformOperationsTransition
                        {
                            // 830000 ticks at 100 ns each is 83 ms.
                            Duration = TimeSpan.FromTicks(830000L),
                            Property = Visual.RenderTransformProperty
                        }
                    }, BindingPriority.Template);

                    // Attaching the scope to the root lets name lookups on the returned tree find
                    // the four registered elements.
                    NameScope.SetNameScope(layoutRoot, nameScope);
                    return layoutRoot;
                }
            }
        }
    }
}
