/*
 * Builds in code a control theme for FluentAvalonia's SettingsExpander. Build collects setters for
 * background, border, padding, corner radius, minimum height, items panel, header template and
 * control template, plus one nested style for the :empty state. The control template, made by
 * BuildTemplate for each templated instance, is an Expander whose header is a SettingsExpanderItem
 * and whose content is an ItemsPresenter. Template bindings pass the owner's properties through to
 * those parts.
 */
using System;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using FluentAvalonia.UI.Controls;

namespace CompiledAvaloniaXaml
{
    public partial class os
    {
        private class SettingsExpanderTheme
        {
            /// <summary>
            /// Each call makes a new ControlTheme. The service provider is not read.
            /// </summary>
            public static object Build(IServiceProvider serviceProvider)
            {
                var theme = new ControlTheme
                {
                    TargetType = typeof(SettingsExpander)
                };

                // A dynamic resource is looked up at runtime, so the background follows resource
                // or theme changes after the theme is built.
                theme.Add(new Setter(TemplatedControl.BackgroundProperty, new DynamicResourceExtension("ExpanderBackground")));
                // Border brush is a fixed immutable brush, and the thickness below is zero on
                // every side.
                theme.Add(new Setter(TemplatedControl.BorderBrushProperty, new ImmutableSolidColorBrush(16777215u)));
                theme.Add(new Setter(TemplatedControl.BorderThicknessProperty, new Avalonia.Thickness(0d, 0d, 0d, 0d)));
                theme.Add(new Setter(TemplatedControl.PaddingProperty, new DynamicResourceExtension("SettingsExpanderItemPadding")));

                // Binds one-way to CornerRadius on the nearest FABorder visual ancestor (level 0),
                // so the expander takes its rounding from the border that hosts it.
                var cornerRadiusBinding = new CompiledBindingExtension
                {
                    Path = new CompiledBindingPathBuilder()
                        .VisualAncestor(typeof(FABorder), 0)
                        .Property(FABorder.CornerRadiusProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor)
                        .Build(),
                    Mode = BindingMode.OneWay
                };
                theme.Add(new Setter(TemplatedControl.CornerRadiusProperty, cornerRadiusBinding));

                theme.Add(new Setter(Layoutable.MinHeightProperty, new DynamicResourceExtension("SettingsExpanderItemMinHeight")));

                // A new zero-spacing StackPanel is created for each use, so nested items stack
                // flush with no gap.
                theme.Add(new Setter(ItemsControl.ItemsPanelProperty,
                    new FuncTemplate<Panel>(() => new StackPanel { Spacing = 0d })));

                // For string headers, the empty Binding() points both the text and the tooltip at
                // the data context, which is the header string. A header trimmed with an ellipsis
                // still shows in full on hover.
                theme.Add(new Setter(HeaderedItemsControl.HeaderTemplateProperty,
                    new FuncDataTemplate<string>((header, scope) => new TextBlock
                    {
                        TextTrimming = TextTrimming.CharacterEllipsis,
                        [!ToolTip.TipProperty] = new Binding(),
                        [!TextBlock.TextProperty] = new Binding()
                    })));

                theme.Add(new Setter(TemplatedControl.TemplateProperty,
                    new FuncControlTemplate<SettingsExpander>(BuildTemplate)));

                // Nesting() stands for the SettingsExpander itself. While it has the :empty
                // pseudo-class, a template ItemsPresenter named "ItemsHost" is hidden.
                var emptyItemsStyle = new Style(x => x.Nesting().Class(":empty").Template().OfType<ItemsPresenter>().Name("ItemsHost"));
                emptyItemsStyle.Add(new Setter(Avalonia.Visual.IsVisibleProperty, false));
                theme.Add(emptyItemsStyle);

                return theme;
            }

            /// <summary>
            /// Runs once per templated SettingsExpander and returns the root of its visual tree.
            /// </summary>
            private static Control BuildTemplate(SettingsExpander owner, INameScope scope)
            {
                var expander = new Expander
                {
                    Name = "Expander"
                };
                // Registering the part lets code look up the "Expander" part by name in the
                // template scope.
                scope.Register("Expander", expander);

                // The lookup goes up from the owner. If the key is missing or the value is not a
                // ControlTheme, the as cast gives null and the Expander keeps its default theme.
                expander.Theme = owner.FindResource("NestedSettingsExpanderExpanderStyle") as ControlTheme;
                // TwoWay keeps SettingsExpander.IsExpanded and the inner Expander in step in both
                // directions, so a click on the header updates the owner.
                expander[!Expander.IsExpandedProperty] = new TemplateBinding(SettingsExpander.IsExpandedProperty) { Mode = BindingMode.TwoWay };
                expander[!TemplatedControl.CornerRadiusProperty] = new TemplateBinding(TemplatedControl.CornerRadiusProperty);
                expander[!Layoutable.MinHeightProperty] = new TemplateBinding(Layoutable.MinHeightProperty);
                expander[!TemplatedControl.BorderBrushProperty] = new TemplateBinding(TemplatedControl.BorderBrushProperty);
                expander[!TemplatedControl.BorderThicknessProperty] = new TemplateBinding(TemplatedControl.BorderThicknessProperty);

                // The header row is a SettingsExpanderItem that shows the owner's Header,
                // Description, icons and Footer.
                var contentHost = new SettingsExpanderItem();
                expander.Header = contentHost;
                contentHost[!ContentControl.ContentProperty] = new TemplateBinding(HeaderedItemsControl.HeaderProperty);
                contentHost[!ContentControl.ContentTemplateProperty] = new TemplateBinding(HeaderedItemsControl.HeaderTemplateProperty);
                contentHost[!SettingsExpanderItem.DescriptionProperty] = new TemplateBinding(SettingsExpander.DescriptionProperty);
                contentHost[!SettingsExpanderItem.IsClickEnabledProperty] = new TemplateBinding(SettingsExpander.IsClickEnabledProperty);
                contentHost[!SettingsExpanderItem.IconSourceProperty] = new TemplateBinding(SettingsExpander.IconSourceProperty);
                contentHost[!SettingsExpanderItem.ActionIconSourceProperty] = new TemplateBinding(SettingsExpander.ActionIconSourceProperty);
                contentHost[!SettingsExpanderItem.FooterProperty] = new TemplateBinding(SettingsExpander.FooterProperty);
                contentHost[!SettingsExpanderItem.FooterTemplateProperty] = new TemplateBinding(SettingsExpander.FooterTemplateProperty);
                // Padding comes straight from the resource rather than from the owner's Padding,
                // so a Padding set on the SettingsExpander does not reach this row.
                contentHost[!TemplatedControl.PaddingProperty] = new DynamicResourceExtension("SettingsExpanderItemPadding");
                contentHost.Background = new ImmutableSolidColorBrush(16777215u);
                contentHost.Name = "ContentHost";
                scope.Register("ContentHost", contentHost);

                // The nested items are rendered here, in the panel taken from the owner's
                // ItemsPanel.
                var itemsPresenter = new ItemsPresenter();
                expander.Content = itemsPresenter;
                itemsPresenter[!ItemsPresenter.ItemsPanelProperty] = new TemplateBinding(ItemsControl.ItemsPanelProperty);

                return expander;
            }
        }
    }
}
