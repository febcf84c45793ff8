/*
 * Builds two pieces of UI in code: the visual tree for a scroll viewer's template and a control
 * theme that styles a list box as a breadcrumb bar. The template puts a two-by-two grid inside a
 * border. The content presenter fills the star-sized cell, the two scroll bars sit in the
 * auto-sized row and column, and a separator panel fills the corner. Each template part is named
 * and registered in the supplied scope under the same string. The breadcrumb theme builds on the
 * application's list box theme when one is found, and supplies its items panel and template
 * through factory methods.
 */
using System;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Input.GestureRecognizers;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Styling;
namespace CompiledAvaloniaXaml
{
    public partial class StylesMarkup
    {
        /// <summary>
        /// Returns the outer border as the template root. The templated control's Padding is bound
        /// onto the border, so that padding wraps the whole grid, scroll bars included.
        /// </summary>
        internal static Control BuildScrollViewerTemplate(TemplatedControl parent, INameScope scope)
        {
            var border = new Border();
            border.Bind(Decorator.PaddingProperty, new TemplateBinding(TemplatedControl.PaddingProperty));

            // Column 0 and row 0 take all remaining space. Column 1 and row 1 size to their
            // content, so a collapsed scroll bar leaves its track at zero width or height.
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions
                {
                    new ColumnDefinition(new GridLength(1, GridUnitType.Star)),
                    new ColumnDefinition(new GridLength(0, GridUnitType.Auto))
                },
                RowDefinitions = new RowDefinitions
                {
                    new RowDefinition(new GridLength(1, GridUnitType.Star)),
                    new RowDefinition(new GridLength(0, GridUnitType.Auto))
                }
            };
            border.Child = grid;

            var presenter = new ScrollContentPresenter();
            grid.Children.Add(presenter);
            presenter.Name = "PART_ContentPresenter";
            // The Name property and the scope key are set to the same string. Changing one without
            // the other breaks lookup of this part by name.
            scope.Register("PART_ContentPresenter", presenter);
            presenter.SetValue(Grid.RowProperty, 0, BindingPriority.Template);
            presenter.SetValue(Grid.ColumnProperty, 0, BindingPriority.Template);
            presenter.Bind(ContentPresenter.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty));
            presenter.Bind(ScrollContentPresenter.HorizontalSnapPointsTypeProperty, new TemplateBinding(ScrollViewer.HorizontalSnapPointsTypeProperty));
            presenter.Bind(ScrollContentPresenter.VerticalSnapPointsTypeProperty, new TemplateBinding(ScrollViewer.VerticalSnapPointsTypeProperty));
            presenter.Bind(ScrollContentPresenter.HorizontalSnapPointsAlignmentProperty, new TemplateBinding(ScrollViewer.HorizontalSnapPointsAlignmentProperty));
            presenter.Bind(ScrollContentPresenter.VerticalSnapPointsAlignmentProperty, new TemplateBinding(ScrollViewer.VerticalSnapPointsAlignmentProperty));
            // Padding is fixed at zero because the control's padding is already applied by the
            // border, so it is not added twice.
            presenter.SetValue(ContentPresenter.PaddingProperty, new Thickness(0, 0, 0, 0), BindingPriority.Template);
            // Binds the attached inertia flag onto the presenter itself, which lets the gesture
            // recognizer below observe it from the presenter.
            presenter.Bind(ScrollViewer.IsScrollInertiaEnabledProperty, new TemplateBinding(ScrollViewer.IsScrollInertiaEnabledProperty));

            // The recognizer mirrors the presenter's per-axis scroll ability and inertia flag.
            // Touch scrolling therefore follows whichever axes the presenter currently allows.
            var scrollGesture = new ScrollGestureRecognizer();
            scrollGesture.Bind(ScrollGestureRecognizer.CanHorizontallyScrollProperty, presenter.GetObservable(ScrollContentPresenter.CanHorizontallyScrollProperty));
            scrollGesture.Bind(ScrollGestureRecognizer.CanVerticallyScrollProperty, presenter.GetObservable(ScrollContentPresenter.CanVerticallyScrollProperty));
            scrollGesture.Bind(ScrollGestureRecognizer.IsScrollInertiaEnabledProperty, presenter.GetObservable(ScrollViewer.IsScrollInertiaEnabledProperty));
            presenter.GestureRecognizers.Add(scrollGesture);

            var horizontalScrollBar = new ScrollBar();
            grid.Children.Add(horizontalScrollBar);
            // The horizontal bar takes row 1, column 0: it spans only under the content, leaving
            // the corner cell free.
            horizontalScrollBar.SetValue(Grid.ColumnProperty, 0, BindingPriority.Template);
            horizontalScrollBar.Name = "PART_HorizontalScrollBar";
            scope.Register("PART_HorizontalScrollBar", horizontalScrollBar);
            horizontalScrollBar.SetValue(ScrollBar.OrientationProperty, Orientation.Horizontal, BindingPriority.Template);
            horizontalScrollBar.SetValue(Grid.RowProperty, 1, BindingPriority.Template);

            var verticalScrollBar = new ScrollBar();
            grid.Children.Add(verticalScrollBar);
            // The vertical bar takes row 0, column 1, beside the content and above the corner.
            verticalScrollBar.SetValue(Grid.RowProperty, 0, BindingPriority.Template);
            verticalScrollBar.Name = "PART_VerticalScrollBar";
            scope.Register("PART_VerticalScrollBar", verticalScrollBar);
            verticalScrollBar.SetValue(ScrollBar.OrientationProperty, Orientation.Vertical, BindingPriority.Template);
            verticalScrollBar.SetValue(Grid.ColumnProperty, 1, BindingPriority.Template);

            var separator = new Panel();
            grid.Children.Add(separator);
            separator.Name = "PART_ScrollBarsSeparator";
            scope.Register("PART_ScrollBarsSeparator", separator);
            separator.SetValue(Grid.RowProperty, 1, BindingPriority.Template);
            separator.SetValue(Grid.ColumnProperty, 1, BindingPriority.Template);
            // Reading the brush through a resource observable means the background updates
            // whenever that resource changes.
            separator.Bind(Panel.BackgroundProperty, separator.GetResourceObservable("ScrollViewerScrollBarsSeparatorBackground"));
            // The separator starts fully transparent. The transition makes any later change to its
            // opacity fade over 100 ms instead of jumping.
            separator.SetValue(Visual.OpacityProperty, 0.0, BindingPriority.Template);
            var transitions = new Transitions
            {
                new DoubleTransition
                {
                    Property = Visual.OpacityProperty,
                    Duration = TimeSpan.FromMilliseconds(100)
                }
            };
            separator.SetValue(Animatable.TransitionsProperty, transitions, BindingPriority.Template);

            return border;
        }

        internal static ControlTheme BuildBreadcrumbListBoxTheme()
        {
            // If there is no current application, or no list box theme resource, BasedOn is null
            // and this theme stands alone.
            var theme = new ControlTheme(typeof(ListBox))
            {
                BasedOn = (ControlTheme?)Application.Current?.FindResource(typeof(ListBox))
            };
            // Horizontal scrolling stays enabled and vertical scrolling is disabled, so crumbs
            // scroll sideways rather than growing the bar downward.
            theme.Add(new Setter(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Auto));
            theme.Add(new Setter(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled));
            theme.Add(new Setter(ListBox.SelectionModeProperty, SelectionMode.Single));
            theme.Add(new Setter(TemplatedControl.FontWeightProperty, FontWeight.SemiBold));
            theme.Add(new Setter(TemplatedControl.FontSizeProperty, 20.0));
            theme.Add(new Setter(TemplatedControl.PaddingProperty, new Thickness(15, 5, 15, 0)));
            // A dynamic resource is resolved at runtime and follows later changes to the item
            // theme.
            theme.Add(new Setter(ItemsControl.ItemContainerThemeProperty, new DynamicResourceExtension("BreadcrumbBarItemTheme")));
            // Continue lets Tab move through each crumb in turn before leaving the list.
            theme.Add(new Setter(KeyboardNavigation.TabNavigationProperty, KeyboardNavigationMode.Continue));
            theme.Add(new Setter(ItemsControl.ItemsPanelProperty, new FuncTemplate<Panel?>(BuildBreadcrumbItemsPanel)));
            theme.Add(new Setter(TemplatedControl.TemplateProperty, new FuncControlTemplate(BuildBreadcrumbListBoxTemplate)));
            return theme;
        }

        /// <summary>
        /// A new panel is returned on every call because each list box needs its own panel
        /// instance. With horizontal scrolling enabled, the presenter offers unbounded width, so
        /// this wrap panel keeps every crumb on one line.
        /// </summary>
        private static Panel? BuildBreadcrumbItemsPanel()
        {
            return new WrapPanel
            {
                Orientation = Orientation.Horizontal
            };
        }
    }
}
