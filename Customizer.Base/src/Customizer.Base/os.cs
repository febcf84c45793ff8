/*
 * Builds two pieces of Avalonia UI by hand: a control template tree and a Button control theme.
 * The template is a Border whose background follows the templated control's Background. Inside it,
 * a grid stacks a fixed 21-unit accent disk under a font icon, which is scaled by a Viewbox sized
 * from FontSize. The icon's glyph is taken from the control's Content. The theme sets Button
 * defaults and attaches a deferred template. It then adds nested styles that recolor the
 * template's "Root" FABorder and "PART_ContentPresenter" for pointer-over, pressed and disabled
 * states.
 */
#pragma warning disable 1591, CS0105, CS0108, CS0162, CS0219, CS0414, CS1591, CS8019, CS8073, CS8321

using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using FluentAvalonia.UI.Controls;

namespace CompiledAvaloniaXaml
{
    public partial class os
    {
        private partial class XamlClosure_134
        {
            /// <summary>
            /// Holds the static builder for the account-button visual tree and the font-family
            /// helper it uses.
            /// </summary>
            private class XamlClosure_135
            {
                /// <summary>
                /// nameScope is null when serviceProvider is null or offers no INameScope; the
                /// three Register calls are then skipped, and the named parts cannot be found by
                /// name.
                /// </summary>
                public static object Build(IServiceProvider serviceProvider)
                {
                    var nameScope = serviceProvider?.GetService(typeof(INameScope)) as INameScope;

                    var outerBorder = new Border();
                    // Each BeginInit is matched by an EndInit below, closed innermost first: icon,
                    // viewbox, grid, and this outer border last.
                    outerBorder.BeginInit();
                    outerBorder.Name = "OuterAccountBorder";
                    nameScope?.Register("OuterAccountBorder", outerBorder);
                    outerBorder.Bind(Border.BackgroundProperty, (IBinding)new TemplateBinding(TemplatedControl.BackgroundProperty));

                    var grid = new Grid();
                    grid.BeginInit();
                    outerBorder.Child = grid;
                    // Layout rounding is turned off here and on the inner border, so the 21-unit
                    // size is not snapped to device pixels.
                    grid.SetValue(Layoutable.UseLayoutRoundingProperty, false, BindingPriority.Template);

                    var innerBorder = new Border();
                    innerBorder.BeginInit();
                    grid.Children.Add(innerBorder);
                    // The radius of 25 is larger than half of the 21-by-21 box this border gets
                    // below.
                    innerBorder.SetValue(Border.CornerRadiusProperty, new CornerRadius(25, 25, 25, 25), BindingPriority.Template);
                    // A dynamic resource, so the disk's color follows later changes to the
                    // AccentButtonBackground resource.
                    innerBorder.Bind(Border.BackgroundProperty, new DynamicResourceExtension("AccentButtonBackground"));
                    innerBorder.Name = "InnerAccountBorder";
                    nameScope?.Register("InnerAccountBorder", innerBorder);
                    innerBorder.SetValue(Layoutable.UseLayoutRoundingProperty, false, BindingPriority.Template);
                    innerBorder.SetValue(Layoutable.WidthProperty, 21d, BindingPriority.Template);
                    innerBorder.SetValue(Layoutable.HeightProperty, 21d, BindingPriority.Template);
                    innerBorder.EndInit();

                    // The Viewbox shares the grid's single cell with the inner border, so the icon
                    // is drawn over the disk.
                    var viewbox = new Viewbox();
                    viewbox.BeginInit();
                    grid.Children.Add(viewbox);
                    // Width and height both track FontSize, giving a square box; for example,
                    // FontSize 14 gives 14 by 14, and the icon is scaled to fit it.
                    viewbox.Bind(Layoutable.WidthProperty, (IBinding)new TemplateBinding(TemplatedControl.FontSizeProperty));
                    viewbox.Bind(Layoutable.HeightProperty, (IBinding)new TemplateBinding(TemplatedControl.FontSizeProperty));

                    var icon = new FontIcon();
                    icon.BeginInit();
                    viewbox.Child = icon;
                    icon.Name = "ButtonIcon";
                    nameScope?.Register("ButtonIcon", icon);
                    // The static resource is resolved once, at build time. Its result is typed
                    // object, so it goes through SetFontFamily.
                    SetFontFamily(icon, BindingPriority.Template, new StaticResourceExtension("SymbolThemeFontFamily").ProvideValue(serviceProvider));
                    icon.Bind(FAIconElement.ForegroundProperty, new DynamicResourceExtension("AccentButtonForeground"));
                    // The control's Content is used as the icon's glyph, not shown as ordinary
                    // content.
                    icon.Bind(FontIcon.GlyphProperty, (IBinding)new TemplateBinding(ContentControl.ContentProperty));
                    icon.EndInit();

                    viewbox.EndInit();
                    grid.EndInit();
                    outerBorder.EndInit();
                    return outerBorder;
                }

                /// <summary>
                /// A binding is attached with Bind, and priority is ignored on that path. A
                /// FontFamily or null is set at the given priority. Any other type, such as a plain
                /// string, throws InvalidCastException.
                /// </summary>
                private static void SetFontFamily(FontIcon icon, BindingPriority priority, object value)
                {
                    if (value is IBinding binding)
                    {
                        icon.Bind(FontIcon.FontFamilyProperty, binding);
                        return;
                    }
                    if (value is FontFamily || value == null)
                    {
                        icon.SetValue(FontIcon.FontFamilyProperty, (FontFamily)value, priority);
                        return;
                    }
                    throw new InvalidCastException();
                }
            }
        }

        private partial class XamlClosure_137
        {
            /// <summary>
            /// Builds a ControlTheme for Button from plain setters and then nested state styles.
            /// </summary>
            public static object Build(IServiceProvider serviceProvider)
            {
                var theme = new ControlTheme { TargetType = typeof(Avalonia.Controls.Button) };

                // Background and border brush share the same constant brush; with the zero
                // thickness set below, no border stroke is drawn.
                theme.Add(new Setter(TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(0x00FFFFFFu)));
                theme.Add(new Setter(TemplatedControl.ForegroundProperty, new DynamicResourceExtension("AccentButtonBackground")));
                theme.Add(new Setter(TemplatedControl.BorderBrushProperty, new ImmutableSolidColorBrush(0x00FFFFFFu)));
                theme.Add(new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0, 0, 0, 0)));
                // Padding is resolved once from the ButtonPadding static resource when the theme
                // is built.
                theme.Add(new Setter(TemplatedControl.PaddingProperty, new StaticResourceExtension("ButtonPadding").ProvideValue(serviceProvider)));
                theme.Add(new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left));
                theme.Add(new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center));
                theme.Add(new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Center));
                theme.Add(new Setter(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center));
                theme.Add(new Setter(TemplatedControl.CornerRadiusProperty, new DynamicResourceExtension("ControlCornerRadius")));
                // The template content is a deferred factory around XamlClosure_138.Build, so the
                // visual tree is created when a Button applies the template, not when the theme is
                // built.
                theme.Add(new Setter(TemplatedControl.TemplateProperty, new ControlTemplate
                {
                    Content = Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(XamlClosure_138.Build, serviceProvider)
                }));

                // The selector matches this Button in the :pointerover state, goes into its
                // template, and picks the FABorder named Root.
                theme.Add(new Style(x => x.Nesting().Class(":pointerover").Template().OfType<FABorder>().Name("Root"))
                {
                    Setters = { new Setter(FABorder.BackgroundProperty, new DynamicResourceExtension("SubtleFillColorSecondaryBrush")) }
                });
                // This is the pointer-over partner for the content presenter, changing its
                // foreground rather than a background.
                theme.Add(new Style(x => x.Nesting().Class(":pointerover").Template().OfType<ContentPresenter>().Name("PART_ContentPresenter"))
                {
                    Setters = { new Setter(ContentPresenter.ForegroundProperty, new DynamicResourceExtension("AccentButtonBackgroundPointerOver")) }
                });
                // These :pressed styles come after the :pointerover pair, so when both states
                // hold, these setters are the later ones in the theme.
                theme.Add(new Style(x => x.Nesting().Class(":pressed").Template().OfType<FABorder>().Name("Root"))
                {
                    Setters = { new Setter(FABorder.BackgroundProperty, new DynamicResourceExtension("SubtleFillColorTertiaryBrush")) }
                });
                theme.Add(new Style(x => x.Nesting().Class(":pressed").Template().OfType<ContentPresenter>().Name("PART_ContentPresenter"))
                {
                    Setters = { new Setter(ContentPresenter.ForegroundProperty, new DynamicResourceExtension("AccentButtonBackgroundPressed")) }
                });
                // In the :disabled state, Root's background and the presenter's foreground each
                // switch to a disabled resource.
                theme.Add(new Style(x => x.Nesting().Class(":disabled").Template().OfType<FABorder>().Name("Root"))
                {
                    Setters = { new Setter(FABorder.BackgroundProperty, new DynamicResourceExtension("SubtleFillColorDisabledBrush")) }
                });
                theme.Add(new Style(x => x.Nesting().Class(":disabled").Template().OfType<ContentPresenter>().Name("PART_ContentPresenter"))
                {
                    Setters = { new Setter(ContentPresenter.ForegroundProperty, new DynamicResourceExtension("AccentButtonBackgroundDisabled")) }
                });

                // The theme is returned fully built; the control templates it holds are created
                // later, per Button.
                return theme;
            }
        }
    }
}
