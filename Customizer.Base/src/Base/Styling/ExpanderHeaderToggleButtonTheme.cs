/*
 * Builds an Avalonia control theme for a ToggleButton used as a collapsible header. Create sets
 * flat default property values, attaches BuildTemplate as the template, and adds nested styles
 * that restyle the template's "Root" border and "ExpandCollapseChevron" icon by pseudo-class.
 * Those styles find the parts through the names BuildTemplate registers in the name scope, so the
 * names in both methods must match. Hover and press visuals apply only while the :allowClick class
 * is also present, :checked rotates the chevron, and any state without :empty shows it.
 */
using System;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Media.Transformation;
using Avalonia.Styling;
using FluentAvalonia.UI.Controls;

namespace Customizer.Base.Styling
{
    /// <summary>
    /// Control theme for the toggle button that forms the header of an expandable settings row.
    /// </summary>
    public static class ExpanderHeaderToggleButtonTheme
    {
        /// <summary>
        /// Returns a new theme on every call; nothing is cached or shared between callers.
        /// </summary>
        public static ControlTheme Create()
        {
            var theme = new ControlTheme(typeof(ToggleButton));

            theme.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, new DynamicResourceExtension("ExpanderHeaderBackground")));
            theme.Setters.Add(new Setter(TemplatedControl.BorderBrushProperty, new DynamicResourceExtension("ExpanderHeaderBorderBrush")));
            // Zero border, padding and corner radius reach the Root border through template
            // bindings, so the header draws flat unless a style or local value on the button
            // changes them.
            theme.Setters.Add(new Setter(TemplatedControl.BorderThicknessProperty, new Avalonia.Thickness(0)));
            theme.Setters.Add(new Setter(TemplatedControl.PaddingProperty, new Avalonia.Thickness(0)));
            theme.Setters.Add(new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Left));
            theme.Setters.Add(new Setter(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center));
            theme.Setters.Add(new Setter(TemplatedControl.CornerRadiusProperty, new Avalonia.CornerRadius(0)));
            theme.Setters.Add(new Setter(TemplatedControl.TemplateProperty, new FuncControlTemplate<ToggleButton>(BuildTemplate)));

            // Has no setters of its own; the hover and press styles are nested under it, so their
            // selectors combine with :allowClick and give feedback only when that class is present
            // as well.
            var allowClick = new Style(x => x.Nesting().Class(":allowClick"));

            // Targets the Border that BuildTemplate registers as Root; renaming it on either side
            // makes this style match nothing, with no error.
            var pointerOver = new Style(x => x.Nesting().Class(":pointerover").Template().OfType<Border>().Name("Root"));
            pointerOver.Setters.Add(new Setter(Border.BackgroundProperty, new DynamicResourceExtension("ControlFillColorSecondaryBrush")));
            pointerOver.Setters.Add(new Setter(Border.BorderBrushProperty, new DynamicResourceExtension("ControlStrokeColorDefaultBrush")));
            allowClick.Children.Add(pointerOver);

            var pressed = new Style(x => x.Nesting().Class(":pressed").Template().OfType<Border>().Name("Root"));
            pressed.Setters.Add(new Setter(Border.BackgroundProperty, new DynamicResourceExtension("ControlFillColorTertiaryBrush")));
            pressed.Setters.Add(new Setter(Border.BorderBrushProperty, new DynamicResourceExtension("ControlStrokeColorDefaultBrush")));
            // Set on the Root border, the inherited text foreground flows down to text shown by
            // the content presenter.
            pressed.Setters.Add(new Setter(TextElement.ForegroundProperty, new DynamicResourceExtension("TextFillColorSecondaryBrush")));
            allowClick.Children.Add(pressed);

            theme.Children.Add(allowClick);

            // Declared after the allowClick group, so where both set Root's brushes at once, these
            // disabled values take precedence.
            var disabled = new Style(x => x.Nesting().Class(":disabled").Template().OfType<Border>().Name("Root"));
            disabled.Setters.Add(new Setter(Border.BackgroundProperty, new ImmutableSolidColorBrush(Colors.Transparent)));
            disabled.Setters.Add(new Setter(Border.BorderBrushProperty, new ImmutableSolidColorBrush(Colors.Transparent)));
            disabled.Setters.Add(new Setter(TextElement.ForegroundProperty, new DynamicResourceExtension("TextFillColorDisabledBrush")));
            theme.Children.Add(disabled);

            var isChecked = new Style(x => x.Nesting().Class(":checked"));
            var checkedChevron = new Style(x => x.Nesting().Template().OfType<FASymbolIcon>().Name("ExpandCollapseChevron"));
            // Turns the ChevronDown glyph half a turn so it points up while checked; the
            // template's "none" transform is the unrotated state restored when unchecked.
            checkedChevron.Setters.Add(new Setter(Avalonia.Visual.RenderTransformProperty, TransformOperations.Parse("rotate(180deg)")));
            isChecked.Children.Add(checkedChevron);
            theme.Children.Add(isChecked);

            // The chevron starts hidden in the template, and this style shows it whenever the
            // button does not carry the :empty class.
            var notEmpty = new Style(x => x.Nesting().Not(y => y.Class(":empty")).Template().OfType<FASymbolIcon>().Name("ExpandCollapseChevron"));
            notEmpty.Setters.Add(new Setter(Avalonia.Visual.IsVisibleProperty, true));
            theme.Children.Add(notEmpty);

            return theme;
        }

        /// <summary>
        /// Builds one instance of the tree: a Root border wrapping a grid whose star column holds
        /// the content and whose auto-sized column holds the chevron.
        /// </summary>
        private static Control BuildTemplate(ToggleButton control, INameScope scope)
        {
            var border = new Border
            {
                Name = "Root"
            };
            // Registering the border in the scope, not only naming it, is what lets the theme's
            // template selectors resolve it.
            scope.Register("Root", border);

            // Each template binding forwards the ToggleButton's own value, so theme setters and
            // local values on the button both reach the border.
            border.Bind(Border.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty));
            border.Bind(Border.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty));
            border.Bind(Border.BorderThicknessProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty));
            border.Bind(Border.CornerRadiusProperty, new TemplateBinding(TemplatedControl.CornerRadiusProperty));
            border.Bind(Decorator.PaddingProperty, new TemplateBinding(TemplatedControl.PaddingProperty));
            // Background and border brush changes fade over 83 ms, so hover, press and disable
            // states blend rather than jump; other properties change instantly.
            border.Transitions = new Transitions
            {
                new BrushTransition { Duration = TimeSpan.FromMilliseconds(83), Property = Border.BackgroundProperty },
                new BrushTransition { Duration = TimeSpan.FromMilliseconds(83), Property = Border.BorderBrushProperty }
            };

            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("*,Auto")
            };
            border.Child = grid;

            var presenter = new ContentPresenter();
            presenter.Bind(ContentPresenter.ContentProperty, new TemplateBinding(ContentControl.ContentProperty));
            grid.Children.Add(presenter);

            // Hidden here on purpose; only the style in Create that excludes :empty makes it
            // visible.
            var chevron = new FASymbolIcon
            {
                Name = "ExpandCollapseChevron",
                Symbol = FASymbol.ChevronDown,
                FontSize = 18,
                RenderTransform = TransformOperations.Parse("none"),
                IsVisible = false
            };
            scope.Register("ExpandCollapseChevron", chevron);
            // Foreground and margin follow resources by key, so a theme or resource change updates
            // them without rebuilding the template.
            chevron.Bind(FAIconElement.ForegroundProperty, new DynamicResourceExtension("ExpanderChevronForeground"));
            chevron.Bind(Layoutable.MarginProperty, new DynamicResourceExtension("SettingsExpanderExpandCollapseChevronMargin"));
            Grid.SetColumn(chevron, 1);
            grid.Children.Add(chevron);

            // The border is the template root, so it is what the ToggleButton hosts as its visual
            // child.
            return border;
        }
    }
}
