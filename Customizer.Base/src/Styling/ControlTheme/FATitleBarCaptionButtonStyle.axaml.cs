/*
 * Builds an Avalonia control theme for a Button that serves as a title-bar caption button, taking
 * its colours from dynamic resources. The template comes from BuildTemplate, and the nested styles
 * animate or recolour template parts found by name and type. Build must run before the theme is
 * applied, and the selector and binding helpers keep those repeated selectors and bounds bindings
 * in one place.
 */
using System;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using FAIconElement = FluentAvalonia.UI.Controls.FAIconElement;
using FontIcon = FluentAvalonia.UI.Controls.FontIcon;

namespace Customizer2Ralsanix
{
    public static partial class FATitleBarCaptionButtonStyle
    {
        public static ControlTheme Build()
        {
            // Each call returns a new theme object, so themes built by separate calls share no
            // setters or styles.
            var theme = new ControlTheme(typeof(Button));

            theme.Setters.Add(new Setter(TemplatedControl.BackgroundProperty,
                new DynamicResourceExtension("FATitle_SysCaptionBackground")));
            // A null brush means no border brush is drawn, even if a default style supplied one.
            theme.Setters.Add(new Setter(TemplatedControl.BorderBrushProperty, null));
            theme.Setters.Add(new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0)));
            theme.Setters.Add(new Setter(Layoutable.WidthProperty, 46d));
            theme.Setters.Add(new Setter(TemplatedControl.ForegroundProperty,
                new DynamicResourceExtension("FATitle_SysCaptionForeground")));
            theme.Setters.Add(new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Stretch));
            // The font is looked up once, when Build runs, not as a dynamic resource, so later
            // resource changes are not picked up; with no current application the setter value is
            // null.
            theme.Setters.Add(new Setter(TemplatedControl.FontFamilyProperty,
                Application.Current?.FindResource("SymbolThemeFontFamily")));
            theme.Setters.Add(new Setter(TemplatedControl.FontSizeProperty, 14d));
            theme.Setters.Add(new Setter(InputElement.FocusableProperty, true));
            theme.Setters.Add(new Setter(InputElement.IsTabStopProperty, true));
            // FuncControlTemplate calls BuildTemplate for each templated button. The styles below
            // take effect only if that template contains Borders named OuterAccountBorder and
            // InnerAccountBorder and a FontIcon.
            theme.Setters.Add(new Setter(TemplatedControl.TemplateProperty,
                new FuncControlTemplate<Button>(BuildTemplate)));

            // Resting state: the inner border shrinks to a small circle
            var restingStyle = new Style(x => x.Nesting().Not(y => Selectors.Or(
                y.Class(":pointerover"),
                y.Class(":pressed"),
                y.Class(":flyout-open"))));
            // Negating the three states makes this style match again as soon as the pointer leaves
            // and the button is neither pressed nor showing a flyout, so the border animates back.
            var restingInnerBorder = new Style(InnerAccountBorder);
            restingInnerBorder.Animations.Add(new Animation
            {
                Duration = TimeSpan.FromMilliseconds(200),
                FillMode = FillMode.Forward,
                Children =
                {
                    new KeyFrame
                    {
                        // With a single keyframe at cue 1, the animation runs from the border's
                        // current values to these targets over 200 ms, and FillMode.Forward holds
                        // them afterwards.
                        Cue = new Cue(1d),
                        Setters =
                        {
                            new Setter(Border.CornerRadiusProperty, new CornerRadius(25)),
                            new Setter(Layoutable.WidthProperty, 21d),
                            new Setter(Layoutable.HeightProperty, 21d)
                        }
                    }
                }
            });
            restingStyle.Children.Add(restingInnerBorder);
            theme.Children.Add(restingStyle);

            // Pointer over: the inner border grows to fill the button
            var pointerOverStyle = new Style(x => x.Nesting().Class(":pointerover"));
            var pointerOverInnerBorder = new Style(InnerAccountBorder);
            pointerOverInnerBorder.Animations.Add(new Animation
            {
                Duration = TimeSpan.FromMilliseconds(200),
                FillMode = FillMode.Forward,
                Children =
                {
                    new KeyFrame
                    {
                        Cue = new Cue(1d),
                        Setters =
                        {
                            new Setter(Border.CornerRadiusProperty, new CornerRadius(0)),
                            new Setter(Layoutable.WidthProperty, TemplatedParentBoundsBinding("Width")),
                            new Setter(Layoutable.HeightProperty, TemplatedParentBoundsBinding("Height"))
                        }
                    }
                }
            });
            pointerOverStyle.Children.Add(pointerOverInnerBorder);
            var pointerOverIcon = new Style(x => x.Nesting().Template().OfType<FontIcon>());
            pointerOverIcon.Setters.Add(new Setter(FAIconElement.ForegroundProperty,
                new DynamicResourceExtension("AccentButtonForegroundPointerOver")));
            pointerOverStyle.Children.Add(pointerOverIcon);
            theme.Children.Add(pointerOverStyle);

            // Pressed or flyout open
            var pressedStyle = new Style(x => Selectors.Or(
                x.Nesting().Class(":pressed"),
                x.Nesting().Class(":flyout-open")));
            // The pressed style changes only colours; the inner border's size still comes from
            // whichever of the resting or pointer-over styles currently matches.
            var pressedOuterBorder = new Style(x => x.Nesting().Template().OfType<Border>().Name("OuterAccountBorder"));
            pressedOuterBorder.Setters.Add(new Setter(Border.BackgroundProperty,
                new DynamicResourceExtension("AccentButtonBackgroundPressed")));
            pressedStyle.Children.Add(pressedOuterBorder);
            var pressedInnerBorder = new Style(InnerAccountBorder);
            pressedInnerBorder.Setters.Add(new Setter(Border.BackgroundProperty,
                new ImmutableSolidColorBrush(0x00FFFFFFu)));
            pressedStyle.Children.Add(pressedInnerBorder);
            var pressedIcon = new Style(x => x.Nesting().Template().OfType<FontIcon>());
            pressedIcon.Setters.Add(new Setter(FAIconElement.ForegroundProperty,
                new DynamicResourceExtension("AccentButtonForegroundPressed")));
            pressedStyle.Children.Add(pressedIcon);
            theme.Children.Add(pressedStyle);

            // Disabled
            var disabledStyle = new Style(x => x.Nesting().Class(":disabled"));
            // Opacity on the button itself also dims every template part beneath it.
            disabledStyle.Setters.Add(new Setter(Visual.OpacityProperty, 0.5));
            theme.Children.Add(disabledStyle);

            return theme;
        }

        /// <summary>
        /// The nullable parameter matches the selector factory that Style's constructor expects, so
        /// three styles can share this one selector for the inner border.
        /// </summary>
        private static Selector InnerAccountBorder(Selector? selector)
        {
            return selector.Nesting().Template().OfType<Border>().Name("InnerAccountBorder");
        }

        private static Binding TemplatedParentBoundsBinding(string dimension)
        {
            // The path is built by concatenation, so "Height" gives
            // "TemplatedParent.Bounds.Height"; a Self source starts the path at the inner border
            // the setter targets.
            return new Binding("TemplatedParent.Bounds." + dimension)
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.Self)
            };
        }
    }
}
