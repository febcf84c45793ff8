/*
 * Builds an Avalonia ControlTheme for Button in code. It sets fixed sizing and alignment, colors
 * looked up as dynamic resources, a control template whose content is built later, and nested
 * styles for the pointer-over, pressed and disabled states. One shared context keeps a parent
 * stack. Each setter, style or template is pushed before its value is resolved and popped
 * afterwards, so resource lookups see the right chain of ancestors. Local helpers keep that
 * push/pop pairing for the repeated state styles.
 */
#pragma warning disable 1591
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media;
using Avalonia.Styling;

namespace CompiledAvaloniaXaml
{
    public partial class @os
    {
        private partial class XamlClosure_222
        {
            public static object Build(IServiceProvider serviceProvider)
            {
                // The context receives the caller's service provider, a one-element object array
                // and the resource base URI for this theme.
                var context = new XamlIlContext.Context<Styles>(serviceProvider, new object[] { os.ow.Singleton }, "avares://Customizer.Base/Styling/Styles.axaml");
                // A null provider is accepted; the root object is then simply left unset.
                if (serviceProvider != null)
                {
                    // The root is taken only when the provider offers IRootObjectProvider; a root
                    // that is not a Styles makes the cast throw InvalidCastException.
                    if (serviceProvider.GetService(typeof(IRootObjectProvider)) is IRootObjectProvider rootProvider)
                        context.RootObject = (Styles)rootProvider.RootObject;
                }

                // Resolves the key while the setter is the current parent, so the dynamic resource
                // is tied to that setter. The pop restores the stack so that later pushes nest
                // under the right parent.
                Setter DynamicSetter(AvaloniaProperty property, string resourceKey)
                {
                    var setter = new Setter();
                    context.PushParent(setter);
                    setter.Property = property;
                    setter.Value = new DynamicResourceExtension(resourceKey).ProvideValue(context);
                    context.PopParent();
                    return setter;
                }

                // Produces the equivalent of "^ /template/ Type#Name": from the enclosing style's
                // control, into its template, matching a part of that type and name. For example,
                // TemplatePart(typeof(Border), "LayoutRoot") targets the Border named LayoutRoot.
                Selector TemplatePart(Type partType, string partName)
                {
                    return Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Nesting(null)), partType), partName);
                }

                // Leaves the style on the stack. Every BeginStyle needs a matching EndStyle, or
                // later setters would resolve resources under the wrong parent.
                Style BeginStyle(Selector selector)
                {
                    var style = new Style();
                    context.PushParent(style);
                    style.Selector = selector;
                    return style;
                }

                // Pops first, then attaches the child to its parent. Styles must be ended
                // innermost first, as in the pointer-over block, where three part styles end
                // before the state style itself.
                void EndStyle(StyleBase parent, Style style)
                {
                    context.PopParent();
                    parent.Add(style);
                }

                // The theme stays pushed for the whole build, so every nested resource lookup has
                // it as an ancestor.
                var theme = new ControlTheme();
                context.PushParent(theme);
                theme.TargetType = typeof(Button);

                // Constant setters skip the push because nothing here resolves against the
                // context.
                theme.Add(new Setter { Property = TemplatedControl.FontSizeProperty, Value = 16d });

                var fontFamilySetter = new Setter();
                context.PushParent(fontFamilySetter);
                fontFamilySetter.Property = TemplatedControl.FontFamilyProperty;
                // A static resource is resolved once at build time, unlike the dynamic setters
                // below, which follow later resource changes.
                fontFamilySetter.Value = new StaticResourceExtension("SymbolThemeFontFamily").ProvideValue(context);
                context.PopParent();
                theme.Add(fontFamilySetter);

                theme.Add(new Setter { Property = Layoutable.MinHeightProperty, Value = 36d });
                theme.Add(new Setter { Property = Layoutable.MinWidthProperty, Value = 40d });
                theme.Add(new Setter { Property = Layoutable.MarginProperty, Value = new Thickness(8, 6, 0, 8) });
                theme.Add(new Setter { Property = Layoutable.HorizontalAlignmentProperty, Value = HorizontalAlignment.Center });
                theme.Add(new Setter { Property = Layoutable.VerticalAlignmentProperty, Value = VerticalAlignment.Top });
                theme.Add(new Setter { Property = ContentControl.HorizontalContentAlignmentProperty, Value = HorizontalAlignment.Center });
                theme.Add(new Setter { Property = ContentControl.VerticalContentAlignmentProperty, Value = VerticalAlignment.Center });

                theme.Add(DynamicSetter(TemplatedControl.BackgroundProperty, "NavigationViewItemBackground"));
                theme.Add(DynamicSetter(TemplatedControl.ForegroundProperty, "NavigationViewItemForeground"));
                theme.Add(DynamicSetter(TemplatedControl.BorderThicknessProperty, "NavigationViewToggleBorderThickness"));

                var templateSetter = new Setter();
                context.PushParent(templateSetter);
                templateSetter.Property = TemplatedControl.TemplateProperty;
                var template = new ControlTemplate();
                context.PushParent(template);
                // The template's visual tree is not created here. The deferred factory keeps this
                // context and calls XamlClosure_223.Build when the template is instantiated.
                template.Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(XamlClosure_223.Build, context);
                context.PopParent();
                templateSetter.Value = template;
                context.PopParent();
                theme.Add(templateSetter);

                // The pseudo-class on the nesting selector makes these part styles apply only
                // while the button itself is pointed at.
                var pointerOver = BeginStyle(Selectors.Class(Selectors.Nesting(null), ":pointerover"));

                var pointerOverRoot = BeginStyle(TemplatePart(typeof(Border), "LayoutRoot"));
                pointerOverRoot.Add(DynamicSetter(Border.BackgroundProperty, "NavigationViewButtonBackgroundPointerOver"));
                EndStyle(pointerOver, pointerOverRoot);

                var pointerOverContent = BeginStyle(TemplatePart(typeof(ContentPresenter), "ContentPresenter"));
                pointerOverContent.Add(DynamicSetter(ContentPresenter.ForegroundProperty, "NavigationViewButtonForegroundPointerOver"));
                EndStyle(pointerOver, pointerOverContent);

                var pointerOverIcon = BeginStyle(TemplatePart(typeof(TextBlock), "Icon"));
                pointerOverIcon.Add(DynamicSetter(TextBlock.ForegroundProperty, "NavigationViewButtonForegroundPointerOver"));
                EndStyle(pointerOver, pointerOverIcon);

                EndStyle(theme, pointerOver);

                var pressed = BeginStyle(Selectors.Class(Selectors.Nesting(null), ":pressed"));

                var pressedRoot = BeginStyle(TemplatePart(typeof(Border), "LayoutRoot"));
                pressedRoot.Add(DynamicSetter(Border.BackgroundProperty, "NavigationViewButtonBackgroundPressed"));
                EndStyle(pressed, pressedRoot);

                var pressedContent = BeginStyle(TemplatePart(typeof(ContentPresenter), "ContentPresenter"));
                pressedContent.Add(DynamicSetter(ContentPresenter.ForegroundProperty, "NavigationViewButtonForegroundPressed"));
                EndStyle(pressed, pressedContent);

                var pressedIcon = BeginStyle(TemplatePart(typeof(TextBlock), "Icon"));
                pressedIcon.Add(DynamicSetter(TextBlock.ForegroundProperty, "NavigationViewButtonForegroundPressed"));

                // Only the pressed icon gets a render transform on top of its color change.
                var transformSetter = new Setter();
                context.PushParent(transformSetter);
                transformSetter.Property = Visual.RenderTransformProperty;
                // The text is parsed with the invariant culture, so "0.5" reads the same under any
                // user locale; it halves the icon's horizontal scale.
                transformSetter.Value = (ITransform)new TransformConverter().ConvertFrom(context, CultureInfo.InvariantCulture, "scaleX(0.5)");
                context.PopParent();
                pressedIcon.Add(transformSetter);
                EndStyle(pressed, pressedIcon);

                EndStyle(theme, pressed);

                // The disabled state has no Icon style, so the icon's foreground is not changed by
                // this state.
                var disabled = BeginStyle(Selectors.Class(Selectors.Nesting(null), ":disabled"));

                var disabledRoot = BeginStyle(TemplatePart(typeof(Border), "LayoutRoot"));
                disabledRoot.Add(DynamicSetter(Border.BackgroundProperty, "NavigationViewButtonBackgroundDisabled"));
                EndStyle(disabled, disabledRoot);

                var disabledContent = BeginStyle(TemplatePart(typeof(ContentPresenter), "ContentPresenter"));
                disabledContent.Add(DynamicSetter(ContentPresenter.ForegroundProperty, "NavigationViewButtonForegroundDisabled"));
                EndStyle(disabled, disabledContent);

                EndStyle(theme, disabled);

                // Balances the theme push at the start, so the context stack ends as it was before
                // the build.
                context.PopParent();

                return theme;
            }
        }
    }
}
#pragma warning restore 1591
