/*
 * Builds the visual tree of a tab header for a TabViewItem and returns its root. The root is a
 * Border around a three-column Grid holding a bottom line, two small corner paths, a
 * selected-background path on a Canvas, a separator, and an inner Border whose own three-column
 * Grid holds an icon, the header presenter and a close button. Named parts are registered in the
 * INameScope taken from the service provider. Property values are either set at Template priority
 * or bound through three helpers: dynamic resource lookups, template bindings, and compiled paths
 * through TemplatedParent.
 */
#pragma warning disable CA1708, CA1713, CA2007, VSTHRD202
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using Avalonia.Media;
using Avalonia.Styling;
using FluentAvalonia.UI.Controls;

namespace CompiledAvaloniaXaml
{
    public partial class os
    {
        private partial class XamlClosure_108
        {
            private partial class XamlClosure_109
            {
                /// <summary>
                /// Creates a fresh element tree on every call. Nothing is cached, so each templated
                /// control gets its own parts. The service provider supplies both the name scope
                /// and the static resources read below.
                /// </summary>
                public static object Build(IServiceProvider serviceProvider)
                {
                    // A null provider, or one without a name scope, leaves nameScope null.
                    // Register then still sets each element's Name but records nothing in a scope.
                    var nameScope = serviceProvider?.GetService(typeof(INameScope)) as INameScope;

                    // Sets Name before registering so the element and the scope agree on the same
                    // key. Registering an element only in the scope would leave its Name empty.
                    void Register(string name, StyledElement element)
                    {
                        element.Name = name;
                        nameScope?.Register(name, element);
                    }

                    var layoutRootBorder = new Border();
                    Register("LayoutRootBorder", layoutRootBorder);
                    // A template binding, so the root's Padding follows the templated control's
                    // Padding after the template is applied.
                    BindTemplate(layoutRootBorder, Decorator.PaddingProperty, TemplatedControl.PaddingProperty);

                    var layoutRoot = new Grid();
                    layoutRootBorder.Child = layoutRoot;
                    Register("LayoutRoot", layoutRoot);
                    // Auto, Star, Auto: the outer columns take only what their content asks for,
                    // and the middle column takes the rest. For example, at a width of 120 with
                    // both outer columns measuring 0, column 1 gets all 120.
                    AddColumn(layoutRoot, new GridLength(0, GridUnitType.Auto));
                    AddColumn(layoutRoot, new GridLength(1, GridUnitType.Star));
                    AddColumn(layoutRoot, new GridLength(0, GridUnitType.Auto));

                    // Children added earlier are drawn under later ones when ZIndex is equal. This
                    // line is added first, so everything after it paints on top.
                    var bottomBorderLine = new Border();
                    layoutRoot.Children.Add(bottomBorderLine);
                    Register("BottomBorderLine", bottomBorderLine);
                    BindResource(bottomBorderLine, Border.BackgroundProperty, "TabViewBorderBrush");
                    // Template priority sits below local values and style triggers. Those can
                    // still override these settings, for example to show the parts hidden below.
                    bottomBorderLine.SetValue(Layoutable.HeightProperty, 1d, BindingPriority.Template);
                    // Spanning all three columns runs the line under the whole tab, including the
                    // corner areas.
                    bottomBorderLine.SetValue(Grid.ColumnSpanProperty, 3, BindingPriority.Template);
                    bottomBorderLine.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Bottom, BindingPriority.Template);

                    // No Grid.Column is set, so this falls into column 0 by default.
                    var leftRadiusRenderArc = new Path();
                    layoutRoot.Children.Add(leftRadiusRenderArc);
                    Register("LeftRadiusRenderArc", leftRadiusRenderArc);
                    BindResource(leftRadiusRenderArc, Shape.FillProperty, "TabViewBorderBrush");
                    leftRadiusRenderArc.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Bottom, BindingPriority.Template);
                    // Starts hidden. An invisible element takes no layout space, so column 0 stays
                    // zero wide until this is shown.
                    leftRadiusRenderArc.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);
                    // The -4 left margin cancels the 4 width in measurement, so the desired width
                    // is 0. The arc is placed 4 units to the left of the grid's edge instead of
                    // widening column 0.
                    leftRadiusRenderArc.SetValue(Layoutable.MarginProperty, new Thickness(-4, 0, 0, 0), BindingPriority.Template);
                    leftRadiusRenderArc.SetValue(Layoutable.HeightProperty, 4d, BindingPriority.Template);
                    leftRadiusRenderArc.SetValue(Layoutable.WidthProperty, 4d, BindingPriority.Template);
                    leftRadiusRenderArc.SetValue(Path.DataProperty, Geometry.Parse("M4 0C4 1.19469 3.47624 2.26706 2.64582 3H0C1.65685 3 3 1.65685 3 0H4Z"), BindingPriority.Template);

                    var rightRadiusRenderArc = new Path();
                    layoutRoot.Children.Add(rightRadiusRenderArc);
                    Register("RightRadiusRenderArc", rightRadiusRenderArc);
                    // The right arc mirrors the left one: column 2, with a -4 right margin pushing
                    // it past the grid's right edge.
                    rightRadiusRenderArc.SetValue(Grid.ColumnProperty, 2, BindingPriority.Template);
                    rightRadiusRenderArc.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);
                    BindResource(rightRadiusRenderArc, Shape.FillProperty, "TabViewBorderBrush");
                    rightRadiusRenderArc.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Bottom, BindingPriority.Template);
                    rightRadiusRenderArc.SetValue(Layoutable.MarginProperty, new Thickness(0, 0, -4, 0), BindingPriority.Template);
                    rightRadiusRenderArc.SetValue(Layoutable.HeightProperty, 4d, BindingPriority.Template);
                    rightRadiusRenderArc.SetValue(Layoutable.WidthProperty, 4d, BindingPriority.Template);
                    rightRadiusRenderArc.SetValue(Path.DataProperty, Geometry.Parse("M0 0C0 1.19469 0.523755 2.26706 1.35418 3H4C2.34315 3 1 1.65685 1 0H0Z"), BindingPriority.Template);

                    // The Canvas spans every column, so the path inside it can cover the whole
                    // header area. Because it is added after the line and arcs, it paints over
                    // them.
                    var selectedBackgroundCanvas = new Canvas();
                    layoutRoot.Children.Add(selectedBackgroundCanvas);
                    selectedBackgroundCanvas.SetValue(Grid.ColumnProperty, 0, BindingPriority.Template);
                    selectedBackgroundCanvas.SetValue(Grid.ColumnSpanProperty, 3, BindingPriority.Template);

                    var selectedBackgroundPath = new Path();
                    selectedBackgroundCanvas.Children.Add(selectedBackgroundPath);
                    Register("SelectedBackgroundPath", selectedBackgroundPath);
                    selectedBackgroundPath.SetValue(Grid.ColumnSpanProperty, 3, BindingPriority.Template);
                    BindResource(selectedBackgroundPath, Shape.FillProperty, "TabViewItemHeaderBackgroundSelected");
                    selectedBackgroundPath.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Bottom, BindingPriority.Template);
                    selectedBackgroundPath.SetValue(Layoutable.MarginProperty, new Thickness(-4, 0, -4, 0), BindingPriority.Template);
                    selectedBackgroundPath.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);
                    // The path's shape is not fixed here. It follows
                    // TemplatedParent.TabViewTemplateSettings.TabGeometry, so it changes whenever
                    // the control updates that geometry.
                    AvaloniaObjectExtensions.Bind(selectedBackgroundPath, Path.DataProperty,
                        TemplatedParentBinding(TabViewItem.TabViewTemplateSettingsProperty, TabViewItemTemplateSettings.TabGeometryProperty));

                    var tabSeparator = new Border();
                    layoutRoot.Children.Add(tabSeparator);
                    Register("TabSeparator", tabSeparator);
                    // A 1-unit-wide Border aligned right in the middle column forms a vertical
                    // separator at the tab's right edge. Both its brush and its margin come from
                    // resources.
                    tabSeparator.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Right, BindingPriority.Template);
                    tabSeparator.SetValue(Layoutable.WidthProperty, 1d, BindingPriority.Template);
                    tabSeparator.SetValue(Grid.ColumnProperty, 1, BindingPriority.Template);
                    BindResource(tabSeparator, Border.BackgroundProperty, "TabViewItemSeparator");
                    BindResource(tabSeparator, Layoutable.MarginProperty, "TabViewItemSeparatorMargin");

                    var tabContainerBorder = new Border();
                    layoutRoot.Children.Add(tabContainerBorder);
                    Register("TabContainerBorder", tabContainerBorder);
                    tabContainerBorder.SetValue(Grid.ColumnProperty, 1, BindingPriority.Template);
                    // The container takes Background, BorderBrush and BorderThickness from the
                    // templated control, so setting those on the tab restyles this Border rather
                    // than the root.
                    BindTemplate(tabContainerBorder, Border.BackgroundProperty, TemplatedControl.BackgroundProperty);
                    BindTemplate(tabContainerBorder, Border.BorderBrushProperty, TemplatedControl.BorderBrushProperty);
                    BindTemplate(tabContainerBorder, Border.BorderThicknessProperty, TemplatedControl.BorderThicknessProperty);
                    // Marks this Border, not the whole template, as the element the focus visual
                    // is drawn around.
                    tabContainerBorder.SetValue(TemplatedControl.IsTemplateFocusTargetProperty, true, BindingPriority.Template);
                    BindResource(tabContainerBorder, Decorator.PaddingProperty, "TabViewItemHeaderPadding");
                    var cornerRadiusBinding = TemplatedParentBinding(TemplatedControl.CornerRadiusProperty);
                    // The templated parent's CornerRadius passes through a converter before
                    // reaching this Border. The converter is looked up once here as a static
                    // resource. The cast throws if that resource is non-null but not an
                    // IValueConverter.
                    cornerRadiusBinding.Converter = (IValueConverter)new StaticResourceExtension("TopCornerRadiusFilterConverter").ProvideValue(serviceProvider);
                    AvaloniaObjectExtensions.Bind(tabContainerBorder, Border.CornerRadiusProperty, cornerRadiusBinding);

                    var tabContainer = new Grid();
                    tabContainerBorder.Child = tabContainer;
                    Register("TabContainer", tabContainer);
                    // Same Auto, Star, Auto layout as the outer grid: icon on the left, header in
                    // the stretching middle, close button on the right.
                    AddColumn(tabContainer, new GridLength(0, GridUnitType.Auto));
                    AddColumn(tabContainer, new GridLength(1, GridUnitType.Star));
                    AddColumn(tabContainer, new GridLength(0, GridUnitType.Auto));

                    // A stretched Rectangle in column 0 with no fill or size set here. It only
                    // fills the cell it is given.
                    var iconColumn = new Rectangle();
                    tabContainer.Children.Add(iconColumn);
                    iconColumn.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch, BindingPriority.Template);
                    iconColumn.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Stretch, BindingPriority.Template);
                    Register("IconColumn", iconColumn);

                    // The Viewbox scales the icon down to fit within the icon-size resource in
                    // both directions. It starts hidden, so column 0 measures zero until it is
                    // shown.
                    var iconBox = new Viewbox();
                    tabContainer.Children.Add(iconBox);
                    iconBox.SetValue(Grid.ColumnProperty, 0, BindingPriority.Template);
                    Register("IconBox", iconBox);
                    BindResource(iconBox, Layoutable.MaxWidthProperty, "TabViewItemHeaderIconSize");
                    BindResource(iconBox, Layoutable.MaxHeightProperty, "TabViewItemHeaderIconSize");
                    BindResource(iconBox, Layoutable.MarginProperty, "TabViewItemHeaderIconMargin");
                    iconBox.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);

                    var iconControl = new ContentControl();
                    iconBox.Child = iconControl;
                    Register("IconControl", iconControl);
                    // The icon content comes from TabViewTemplateSettings.IconElement on the
                    // templated parent, not directly from a property of the item.
                    AvaloniaObjectExtensions.Bind(iconControl, ContentControl.ContentProperty,
                        TemplatedParentBinding(TabViewItem.TabViewTemplateSettingsProperty, TabViewItemTemplateSettings.IconElementProperty));
                    // Keeps Tab key navigation from stopping on the icon.
                    iconControl.SetValue(KeyboardNavigation.IsTabStopProperty, false, BindingPriority.Template);
                    BindResource(iconControl, TemplatedControl.ForegroundProperty, "TabViewItemIconForeground");

                    var contentPresenter = new ContentPresenter();
                    tabContainer.Children.Add(contentPresenter);
                    Register("ContentPresenter", contentPresenter);
                    contentPresenter.SetValue(Grid.ColumnProperty, 1, BindingPriority.Template);
                    BindTemplate(contentPresenter, Layoutable.HorizontalAlignmentProperty, ContentControl.HorizontalContentAlignmentProperty);
                    BindTemplate(contentPresenter, Layoutable.VerticalAlignmentProperty, ContentControl.VerticalContentAlignmentProperty);
                    // Shows the item's Header and HeaderTemplate rather than its Content.
                    // Alignment follows the item's content-alignment properties.
                    BindTemplate(contentPresenter, ContentPresenter.ContentProperty, TabViewItem.HeaderProperty);
                    BindTemplate(contentPresenter, ContentPresenter.ContentTemplateProperty, TabViewItem.HeaderTemplateProperty);
                    BindTemplate(contentPresenter, ContentPresenter.FontWeightProperty, TemplatedControl.FontWeightProperty);
                    // Font size and foreground come from resources, while font weight comes from
                    // the templated control. Only the weight can be changed per item through a
                    // template binding.
                    BindResource(contentPresenter, ContentPresenter.FontSizeProperty, "TabViewItemHeaderFontSize");
                    BindResource(contentPresenter, ContentPresenter.ForegroundProperty, "TabViewItemHeaderForeground");

                    var closeButton = new Button();
                    tabContainer.Children.Add(closeButton);
                    Register("CloseButton", closeButton);
                    closeButton.SetValue(Grid.ColumnProperty, 2, BindingPriority.Template);
                    BindResource(closeButton, Layoutable.MarginProperty, "TabViewItemHeaderCloseMargin");
                    // The button's content is a fixed one-character string. How it renders depends
                    // on the font supplied by the button's theme.
                    closeButton.SetValue(ContentControl.ContentProperty, (object)"\uE711", BindingPriority.Template);
                    var closeButtonTheme = new StaticResourceExtension("TabViewCloseButtonStyle").ProvideValue(serviceProvider);
                    // The theme is a static resource read once. If the resource is not a
                    // ControlTheme, the as cast yields null and a null theme is set.
                    closeButton.SetValue(StyledElement.ThemeProperty, closeButtonTheme as ControlTheme, BindingPriority.Template);
                    // The close button is skipped by Tab navigation, so keyboard focus moves
                    // between tabs rather than into their buttons.
                    closeButton.SetValue(KeyboardNavigation.IsTabStopProperty, false, BindingPriority.Template);

                    // The caller receives the root Border. The other parts are reachable only
                    // through it or through the names registered above.
                    return layoutRootBorder;
                }

                /// <summary>
                /// Builds a new ColumnDefinition per call, so each grid gets its own definitions.
                /// The width is set at Template priority, like the element values above.
                /// </summary>
                private static void AddColumn(Grid grid, GridLength width)
                {
                    var column = new ColumnDefinition();
                    column.SetValue(ColumnDefinition.WidthProperty, width, BindingPriority.Template);
                    grid.ColumnDefinitions.Add(column);
                }

                /// <summary>
                /// A dynamic resource binding looks the key up from the target's place in the
                /// resource tree. The value can follow resource changes, such as a theme switch,
                /// after the tree is built.
                /// </summary>
                private static void BindResource(AvaloniaObject target, AvaloniaProperty property, string key)
                {
                    AvaloniaObjectExtensions.Bind(target, property, new DynamicResourceExtension(key));
                }

                /// <summary>
                /// Binds target.property to source on the templated parent. It has no parent to
                /// read from until the template is applied to a control.
                /// </summary>
                private static void BindTemplate(AvaloniaObject target, AvaloniaProperty property, AvaloniaProperty source)
                {
                    AvaloniaObjectExtensions.Bind(target, property, new TemplateBinding(source));
                }

                /// <summary>
                /// Builds a compiled path that starts at the element itself and moves to its
                /// TemplatedParent. It then steps through each given property in order.
                /// </summary>
                private static CompiledBindingExtension TemplatedParentBinding(params AvaloniaProperty[] path)
                {
                    // Every binding from this helper starts at Self.TemplatedParent. An empty path
                    // array therefore binds to the templated parent itself.
                    var builder = new CompiledBindingPathBuilder().Self()
                        .Property(StyledElement.TemplatedParentProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor);
                    // Each property is read from the previous step's value. For example,
                    // (TabViewTemplateSettingsProperty, TabGeometryProperty) yields
                    // Self.TemplatedParent.TabViewTemplateSettings.TabGeometry.
                    foreach (var property in path)
                    {
                        builder = builder.Property(property, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor);
                    }
                    return new CompiledBindingExtension(builder.Build());
                }
            }
        }
    }
}
