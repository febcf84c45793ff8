/*
 * Builds two pieces of scroll-viewer and list styling in code: a scroll-viewer template made of a
 * Border around a two-by-two Grid, and a ListBox ControlTheme that lays items out in one
 * horizontal row with horizontal scrolling and single selection. Each Build method takes the
 * IServiceProvider of the loading context and returns a new object tree. The theme hands the
 * service provider to deferred factories, so the items panel and control template are created each
 * time the theme is applied, not when the theme is built.
 */
using System;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Input.GestureRecognizers;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media;
using Avalonia.Styling;

namespace CompiledAvaloniaXaml
{
    public partial class os
    {
        private partial class XamlClosure_100
        {
            private class XamlClosure_101
            {
                /// <summary>
                /// Each call creates a fresh Border, because every templated control needs its own
                /// visual tree.
                /// </summary>
                public static object? Build(IServiceProvider prov)
                {
                    // When the provider has no INameScope, the PART_ elements are still named but
                    // not registered, so a lookup of those parts through the scope will not find
                    // them.
                    var nameScope = prov?.GetService(typeof(INameScope)) as INameScope;

                    var border = new Border();
                    // The TemplateBinding copies the templated parent's Padding, so padding set on
                    // the control insets the whole grid.
                    AvaloniaObjectExtensions.Bind(border, Decorator.PaddingProperty, new TemplateBinding(TemplatedControl.PaddingProperty).ProvideValue(), null);

                    var grid = new Grid();
                    border.Child = grid;
                    // The star column and row take the space left over, and the auto column and
                    // row take the width or height of the scroll bars. For example, a 300-wide
                    // grid with a 12-wide vertical bar gives the content 288.
                    grid.ColumnDefinitions = new ColumnDefinitions()
                    {
                        Capacity = 2
                    };
                    grid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(1, GridUnitType.Star)));
                    grid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(0, GridUnitType.Auto)));
                    grid.RowDefinitions = new RowDefinitions()
                    {
                        Capacity = 2
                    };
                    grid.RowDefinitions.Add(new RowDefinition(new GridLength(1, GridUnitType.Star)));
                    grid.RowDefinitions.Add(new RowDefinition(new GridLength(0, GridUnitType.Auto)));

                    // The content sits in cell (0,0). Row 1 is for the horizontal bar, column 1 is
                    // for the vertical bar, and the corner cell (1,1) is for the separator.
                    var contentPresenter = new ScrollContentPresenter();
                    grid.Children.Add(contentPresenter);
                    contentPresenter.Name = "PART_ContentPresenter";
                    nameScope?.Register("PART_ContentPresenter", contentPresenter);
                    // Template priority ranks above style setters but below local values, so a
                    // local value set on a part still wins.
                    contentPresenter.SetValue(Grid.RowProperty, 0, BindingPriority.Template);
                    contentPresenter.SetValue(Grid.ColumnProperty, 0, BindingPriority.Template);
                    AvaloniaObjectExtensions.Bind(contentPresenter, ContentPresenter.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty).ProvideValue(), null);
                    AvaloniaObjectExtensions.Bind(contentPresenter, ScrollContentPresenter.HorizontalSnapPointsTypeProperty, new TemplateBinding(ScrollViewer.HorizontalSnapPointsTypeProperty).ProvideValue(), null);
                    AvaloniaObjectExtensions.Bind(contentPresenter, ScrollContentPresenter.VerticalSnapPointsTypeProperty, new TemplateBinding(ScrollViewer.VerticalSnapPointsTypeProperty).ProvideValue(), null);
                    AvaloniaObjectExtensions.Bind(contentPresenter, ScrollContentPresenter.HorizontalSnapPointsAlignmentProperty, new TemplateBinding(ScrollViewer.HorizontalSnapPointsAlignmentProperty).ProvideValue(), null);
                    AvaloniaObjectExtensions.Bind(contentPresenter, ScrollContentPresenter.VerticalSnapPointsAlignmentProperty, new TemplateBinding(ScrollViewer.VerticalSnapPointsAlignmentProperty).ProvideValue(), null);
                    // Padding is fixed at zero because the parent's padding is already applied to
                    // the Border.
                    contentPresenter.SetValue(ContentPresenter.PaddingProperty, new Thickness(0, 0, 0, 0), BindingPriority.Template);
                    AvaloniaObjectExtensions.Bind(contentPresenter, ScrollViewer.IsScrollInertiaEnabledProperty, new TemplateBinding(ScrollViewer.IsScrollInertiaEnabledProperty).ProvideValue(), null);

                    // The recognizer follows the presenter's CanHorizontallyScroll,
                    // CanVerticallyScroll and inertia values, so touch panning only scrolls along
                    // an axis the presenter can scroll.
                    var scrollGestureRecognizer = new ScrollGestureRecognizer();
                    scrollGestureRecognizer.Bind(ScrollGestureRecognizer.CanHorizontallyScrollProperty, contentPresenter.GetObservable(ScrollContentPresenter.CanHorizontallyScrollProperty));
                    scrollGestureRecognizer.Bind(ScrollGestureRecognizer.CanVerticallyScrollProperty, contentPresenter.GetObservable(ScrollContentPresenter.CanVerticallyScrollProperty));
                    scrollGestureRecognizer.Bind(ScrollGestureRecognizer.IsScrollInertiaEnabledProperty, contentPresenter.GetObservable(ScrollViewer.IsScrollInertiaEnabledProperty));
                    contentPresenter.GestureRecognizers.Add(scrollGestureRecognizer);

                    // The horizontal bar spans only column 0, which keeps it out of the corner
                    // cell.
                    var horizontalScrollBar = new ScrollBar();
                    grid.Children.Add(horizontalScrollBar);
                    horizontalScrollBar.SetValue(Grid.ColumnProperty, 0, BindingPriority.Template);
                    horizontalScrollBar.Name = "PART_HorizontalScrollBar";
                    nameScope?.Register("PART_HorizontalScrollBar", horizontalScrollBar);
                    horizontalScrollBar.SetValue(ScrollBar.OrientationProperty, Orientation.Horizontal, BindingPriority.Template);
                    horizontalScrollBar.SetValue(Grid.RowProperty, 1, BindingPriority.Template);

                    // The vertical bar is in column 1 and row 0, beside the content.
                    var verticalScrollBar = new ScrollBar();
                    grid.Children.Add(verticalScrollBar);
                    verticalScrollBar.SetValue(Grid.RowProperty, 0, BindingPriority.Template);
                    verticalScrollBar.Name = "PART_VerticalScrollBar";
                    nameScope?.Register("PART_VerticalScrollBar", verticalScrollBar);
                    verticalScrollBar.SetValue(ScrollBar.OrientationProperty, Orientation.Vertical, BindingPriority.Template);
                    verticalScrollBar.SetValue(Grid.ColumnProperty, 1, BindingPriority.Template);

                    var scrollBarsSeparator = new Panel();
                    grid.Children.Add(scrollBarsSeparator);
                    scrollBarsSeparator.Name = "PART_ScrollBarsSeparator";
                    nameScope?.Register("PART_ScrollBarsSeparator", scrollBarsSeparator);
                    scrollBarsSeparator.SetValue(Grid.RowProperty, 1, BindingPriority.Template);
                    scrollBarsSeparator.SetValue(Grid.ColumnProperty, 1, BindingPriority.Template);
                    // The background follows the resource, so it updates if the resource changes
                    // or cannot be found yet.
                    scrollBarsSeparator.Bind(Panel.BackgroundProperty, scrollBarsSeparator.GetResourceObservable("ScrollViewerScrollBarsSeparatorBackground"), BindingPriority.Template);
                    // The separator starts out invisible. Any later change to its opacity is
                    // animated by the transition below.
                    scrollBarsSeparator.SetValue(Visual.OpacityProperty, 0d, BindingPriority.Template);
                    // 1,000,000 ticks of 100 ns each is a 100 ms fade.
                    scrollBarsSeparator.SetValue(Animatable.TransitionsProperty, new Transitions()
                    {
                        new DoubleTransition() { Property = Visual.OpacityProperty, Duration = TimeSpan.FromTicks(1000000) }
                    }, BindingPriority.Template);

                    return border;
                }
            }
        }

        private partial class XamlClosure_102
        {
            /// <summary>
            /// Builds the ListBox theme. The setters are added in sequence, and the template
            /// setters carry factories rather than built controls.
            /// </summary>
            public static object? Build(IServiceProvider prov)
            {
                var theme = new ControlTheme()
                {
                    TargetType = typeof(ListBox)
                };
                // The static resource keyed by the ListBox type is resolved once, here, so this
                // theme only overrides the properties it sets below.
                theme.BasedOn = (ControlTheme?)new StaticResourceExtension(typeof(ListBox)).ProvideValue(prov);
                theme.Add(new Setter() { Property = ScrollViewer.HorizontalScrollBarVisibilityProperty, Value = ScrollBarVisibility.Auto });
                // With horizontal scrolling on, the items panel is measured with unbounded width,
                // so the horizontal WrapPanel never wraps and all items stay in a single row.
                // Disabling vertical scrolling limits the list to the viewport height.
                theme.Add(new Setter() { Property = ScrollViewer.VerticalScrollBarVisibilityProperty, Value = ScrollBarVisibility.Disabled });
                theme.Add(new Setter() { Property = ListBox.SelectionModeProperty, Value = SelectionMode.Single });
                theme.Add(new Setter() { Property = TemplatedControl.FontWeightProperty, Value = FontWeight.DemiBold });
                theme.Add(new Setter() { Property = TemplatedControl.FontSizeProperty, Value = 20d });
                // The padding is 15 left and right, 5 at the top and none at the bottom.
                theme.Add(new Setter() { Property = TemplatedControl.PaddingProperty, Value = new Thickness(15, 5, 15, 0) });
                // The item container theme is looked up dynamically, so it is resolved at run time
                // and picks up later changes to the resource.
                theme.Add(new Setter() { Property = ItemsControl.ItemContainerThemeProperty, Value = new DynamicResourceExtension("BreadcrumbBarItemTheme") });
                // Continue mode moves Tab through each item in turn before leaving the list.
                theme.Add(new Setter() { Property = KeyboardNavigation.TabNavigationProperty, Value = KeyboardNavigationMode.Continue });
                // The factory calls XamlClosure_103.Build each time a panel is needed, so every
                // ListBox gets its own panel.
                theme.Add(new Setter() { Property = ItemsControl.ItemsPanelProperty, Value = new ItemsPanelTemplate() { Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(XamlClosure_103.Build, prov) } });
                // The template content comes from XamlClosure_104.Build, invoked with the same
                // provider when the template is applied.
                theme.Add(new Setter() { Property = TemplatedControl.TemplateProperty, Value = new ControlTemplate() { Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(XamlClosure_104.Build, prov) } });
                return theme;
            }

            /// <summary>
            /// Produces the items panel: a new horizontal WrapPanel on each call.
            /// </summary>
            private class XamlClosure_103
            {
                public static object? Build(IServiceProvider prov)
                {
                    return new WrapPanel()
                    {
                        Orientation = Orientation.Horizontal
                    };
                }
            }
        }
    }
}
