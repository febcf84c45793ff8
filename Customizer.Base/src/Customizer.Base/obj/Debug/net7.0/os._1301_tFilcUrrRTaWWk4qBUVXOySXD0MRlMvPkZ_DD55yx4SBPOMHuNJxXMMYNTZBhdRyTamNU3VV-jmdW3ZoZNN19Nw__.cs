/*
 * Builds one Avalonia control theme for Button and hands it back to whoever calls the static Build
 * method with a service provider. The same provider is passed to every resource lookup and to the
 * deferred template factory, so resources resolve against the caller's scope. Base setters fix the
 * size, font, alignment, colours and template. Nested styles then recolour named parts inside that
 * template for the pointer-over, pressed and disabled states. The warnings disabled here cover
 * missing XML docs, unused or unassigned fields, mismatched parameter docs, duplicate usings and
 * misplaced doc comments.
 */
#pragma warning disable 1591, CS0169, CS0649, CS1573, CS0105, CS1587

namespace CompiledAvaloniaXaml
{
    public partial class os
    {
        // Styling/Resources.axaml
        private partial class XamlClosure_91
        {
            /// <summary>
            /// Returns object rather than ControlTheme so the method fits the
            /// Func&lt;IServiceProvider, object&gt; shape also used below for the template builder.
            /// Nothing is cached, so each call creates a new, independent theme instance.
            /// </summary>
            public static object Build(global::System.IServiceProvider param)
            {
                // The whole theme is one object initializer, so the setters and child styles are
                // attached before the instance is returned and no caller ever sees a partly filled
                // theme.
                var __avaloniaXamlIlParent0 = new global::Avalonia.Styling.ControlTheme() {
                    // The theme applies to Button, and a control that uses it must be assignable
                    // to Button. Derived buttons can use it only if they are pointed at this theme
                    // explicitly.
                    TargetType = typeof(global::Avalonia.Controls.Button),
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter() {
                            // The d suffix keeps the boxed value a double, matching the property's
                            // value type. A boxed int would not fit a double-typed property.
                            Property = global::Avalonia.Controls.Primitives.TemplatedControl.FontSizeProperty,
                            Value = 16d,
                        },
                        new global::Avalonia.Styling.Setter() {
                            // A static resource is resolved once, here, through the provided
                            // service provider. If the SymbolThemeFontFamily entry changes later,
                            // buttons keep the font found at build time, unlike the dynamic
                            // lookups below.
                            Property = global::Avalonia.Controls.Primitives.TemplatedControl.FontFamilyProperty,
                            Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("SymbolThemeFontFamily").ProvideValue(param),
                        },
                        new global::Avalonia.Styling.Setter() {
                            // Sets minimums only, so content can still grow the button. With the
                            // alignments below, a small glyph yields a button exactly 40 wide and
                            // 36 high, while larger content makes it bigger.
                            Property = global::Avalonia.Layout.Layoutable.MinHeightProperty,
                            Value = 36d,
                        },
                        new global::Avalonia.Styling.Setter() {
                            Property = global::Avalonia.Layout.Layoutable.MinWidthProperty,
                            Value = 40d,
                        },
                        new global::Avalonia.Styling.Setter() {
                            // Thickness takes left, top, right, bottom. This gives 8 on the left,
                            // 6 above, nothing on the right and 8 below, so neighbouring buttons
                            // placed side by side get spacing only from each one's left margin.
                            Property = global::Avalonia.Layout.Layoutable.MarginProperty,
                            Value = new global::Avalonia.Thickness(8, 6, 0, 8),
                        },
                        new global::Avalonia.Styling.Setter() {
                            // Center horizontally and Top vertically stop the button from
                            // stretching to fill its slot. Its size therefore comes from its
                            // content and the minimums above.
                            Property = global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty,
                            Value = global::Avalonia.Layout.HorizontalAlignment.Center,
                        },
                        new global::Avalonia.Styling.Setter() {
                            Property = global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty,
                            Value = global::Avalonia.Layout.VerticalAlignment.Top,
                        },
                        new global::Avalonia.Styling.Setter() {
                            // These two content alignments centre the presented content inside the
                            // button, independently of where the button itself sits.
                            Property = global::Avalonia.Controls.ContentControl.HorizontalContentAlignmentProperty,
                            Value = global::Avalonia.Layout.HorizontalAlignment.Center,
                        },
                        new global::Avalonia.Styling.Setter() {
                            Property = global::Avalonia.Controls.ContentControl.VerticalContentAlignmentProperty,
                            Value = global::Avalonia.Layout.VerticalAlignment.Center,
                        },
                        new global::Avalonia.Styling.Setter() {
                            // A dynamic resource yields a binding, not a fixed value. A later
                            // change to NavigationViewItemBackground, such as a theme switch,
                            // updates buttons that already exist.
                            Property = global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty,
                            Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("NavigationViewItemBackground").ProvideValue(param),
                        },
                        new global::Avalonia.Styling.Setter() {
                            Property = global::Avalonia.Controls.Primitives.TemplatedControl.ForegroundProperty,
                            Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("NavigationViewItemForeground").ProvideValue(param),
                        },
                        new global::Avalonia.Styling.Setter() {
                            // Border thickness also tracks a resource, so it can differ between
                            // themes without touching this builder.
                            Property = global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty,
                            Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("NavigationViewToggleBorderThickness").ProvideValue(param),
                        },
                        new global::Avalonia.Styling.Setter() {
                            // The template's visual tree is not created here. Only a factory is
                            // stored, and it builds a fresh tree for each button that applies the
                            // template.
                            Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty,
                            Value = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate() {
                                // The deferred factory wraps XamlClosure_92.Build together with
                                // the same service provider. Resource lookups inside the template
                                // therefore resolve in the same scope as this theme.
                                Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>(
                                    new global::System.Func<global::System.IServiceProvider, object>(XamlClosure_92.Build), param),
                            },
                        },
                    },
                    Children =
                    {
                        new global::Avalonia.Styling.Style() {
                            // Nesting(null) stands for the button the theme is applied to, so this
                            // matches that button while it has the :pointerover pseudo-class. Its
                            // child styles then reach into the button's template.
                            Selector = global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), ":pointerover"),
                            Children =
                            {
                                new global::Avalonia.Styling.Style() {
                                    // Template() crosses into the applied template, and OfType
                                    // needs the exact type Border, not a subclass, named
                                    // LayoutRoot. If the template has no such part, this setter
                                    // matches nothing and the background simply stays unchanged.
                                    Selector = global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Nesting(null)), typeof(global::Avalonia.Controls.Border)), "LayoutRoot"),
                                    Setters =
                                    {
                                        new global::Avalonia.Styling.Setter() {
                                            Property = global::Avalonia.Controls.Border.BackgroundProperty,
                                            Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("NavigationViewButtonBackgroundPointerOver").ProvideValue(param),
                                        },
                                    },
                                },
                                new global::Avalonia.Styling.Style() {
                                    // This targets the template's ContentPresenter named
                                    // ContentPresenter, so text content changes colour on hover
                                    // together with the border background.
                                    Selector = global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Nesting(null)), typeof(global::Avalonia.Controls.Presenters.ContentPresenter)), "ContentPresenter"),
                                    Setters =
                                    {
                                        new global::Avalonia.Styling.Setter() {
                                            Property = global::Avalonia.Controls.Presenters.ContentPresenter.ForegroundProperty,
                                            Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("NavigationViewButtonForegroundPointerOver").ProvideValue(param),
                                        },
                                    },
                                },
                                new global::Avalonia.Styling.Style() {
                                    // The TextBlock named Icon gets the same pointer-over
                                    // foreground as the presenter, keeping the glyph and the
                                    // content text the same colour.
                                    Selector = global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Nesting(null)), typeof(global::Avalonia.Controls.TextBlock)), "Icon"),
                                    Setters =
                                    {
                                        new global::Avalonia.Styling.Setter() {
                                            Property = global::Avalonia.Controls.TextBlock.ForegroundProperty,
                                            Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("NavigationViewButtonForegroundPointerOver").ProvideValue(param),
                                        },
                                    },
                                },
                            },
                        },
                        new global::Avalonia.Styling.Style() {
                            // A pressed button usually also has :pointerover. Because this style
                            // comes later in Children, its setters take precedence over the hover
                            // ones for the same parts while both pseudo-classes are set.
                            Selector = global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), ":pressed"),
                            Children =
                            {
                                new global::Avalonia.Styling.Style() {
                                    Selector = global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Nesting(null)), typeof(global::Avalonia.Controls.Border)), "LayoutRoot"),
                                    Setters =
                                    {
                                        new global::Avalonia.Styling.Setter() {
                                            Property = global::Avalonia.Controls.Border.BackgroundProperty,
                                            Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("NavigationViewButtonBackgroundPressed").ProvideValue(param),
                                        },
                                    },
                                },
                                new global::Avalonia.Styling.Style() {
                                    Selector = global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Nesting(null)), typeof(global::Avalonia.Controls.Presenters.ContentPresenter)), "ContentPresenter"),
                                    Setters =
                                    {
                                        new global::Avalonia.Styling.Setter() {
                                            Property = global::Avalonia.Controls.Presenters.ContentPresenter.ForegroundProperty,
                                            Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("NavigationViewButtonForegroundPressed").ProvideValue(param),
                                        },
                                    },
                                },
                                new global::Avalonia.Styling.Style() {
                                    Selector = global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Nesting(null)), typeof(global::Avalonia.Controls.TextBlock)), "Icon"),
                                    Setters =
                                    {
                                        new global::Avalonia.Styling.Setter() {
                                            Property = global::Avalonia.Controls.TextBlock.ForegroundProperty,
                                            Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("NavigationViewButtonForegroundPressed").ProvideValue(param),
                                        },
                                        new global::Avalonia.Styling.Setter() {
                                            // The string is parsed with the invariant culture so
                                            // that 0.5 reads as one half under every current
                                            // culture. scaleX(0.5) halves only the width of what
                                            // is drawn, not its layout size. For example, a glyph
                                            // 20 wide is drawn 10 wide about the default centre
                                            // origin, so the surrounding layout does not shift.
                                            Property = global::Avalonia.Visual.RenderTransformProperty,
                                            Value = (global::Avalonia.Media.ITransform)(new global::Avalonia.Media.TransformConverter().ConvertFrom(null, global::System.Globalization.CultureInfo.InvariantCulture, "scaleX(0.5)")),
                                        },
                                    },
                                },
                            },
                        },
                        new global::Avalonia.Styling.Style() {
                            // The disabled state changes only the LayoutRoot background and the
                            // ContentPresenter foreground. The Icon TextBlock gets no
                            // disabled-specific foreground from this theme.
                            Selector = global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), ":disabled"),
                            Children =
                            {
                                new global::Avalonia.Styling.Style() {
                                    // This uses the same exact-type and name match as the other
                                    // states, so all three states depend on the template keeping a
                                    // Border named LayoutRoot.
                                    Selector = global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Nesting(null)), typeof(global::Avalonia.Controls.Border)), "LayoutRoot"),
                                    Setters =
                                    {
                                        new global::Avalonia.Styling.Setter() {
                                            Property = global::Avalonia.Controls.Border.BackgroundProperty,
                                            Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("NavigationViewButtonBackgroundDisabled").ProvideValue(param),
                                        },
                                    },
                                },
                                new global::Avalonia.Styling.Style() {
                                    Selector = global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Nesting(null)), typeof(global::Avalonia.Controls.Presenters.ContentPresenter)), "ContentPresenter"),
                                    Setters =
                                    {
                                        new global::Avalonia.Styling.Setter() {
                                            Property = global::Avalonia.Controls.Presenters.ContentPresenter.ForegroundProperty,
                                            Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("NavigationViewButtonForegroundDisabled").ProvideValue(param),
                                        },
                                    },
                                },
                            },
                        },
                    },
                };
                // The theme is returned fully populated. Resource lookups made through the
                // provider have already been resolved, static ones to values and dynamic ones to
                // bindings.
                return __avaloniaXamlIlParent0;
            }
        }
    }
}
