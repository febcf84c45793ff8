/*
 * Builds two pieces of styling in code: a template whose root is a Border wrapping an
 * ItemsPresenter, and a ControlTheme for Button whose values come from dynamic resources and whose
 * template is a ContentPresenter. Each Build method reads an INameScope from the IServiceProvider,
 * registers its named parts there, and ties part properties to the control the template is applied
 * to through TemplateBinding. XamlClosure_105.Build hands its provider to a deferred factory over
 * XamlClosure_106.Build, so the presenter is created when the template is applied, not when the
 * theme is built. The pointer-over and pressed styles are children of the theme and restyle that
 * presenter while the Button carries those pseudo-classes.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Styling;

namespace CompiledAvaloniaXaml
{
    public partial class os
    {
        private partial class XamlClosure_102
        {
            private class XamlClosure_104
            {
                /// <summary>
                /// Returns the Border as the root of the template's visual tree, with the
                /// ItemsPresenter as its only child.
                /// </summary>
                public static object Build(IServiceProvider provider)
                {
                    // With a null provider, or one that has no INameScope, nameScope is null and
                    // the ?. calls skip registration; the tree is still built, but lookups by name
                    // such as PART_ItemsPresenter find nothing.
                    var nameScope = provider?.GetService(typeof(INameScope)) as INameScope;

                    // Each call makes a new TemplateBinding, so the target property follows the
                    // source property on the templated control and picks up later changes to it.
                    void TemplateBind(AvaloniaObject target, AvaloniaProperty property, AvaloniaProperty source)
                        => AvaloniaObjectExtensions.Bind(target, property, new TemplateBinding(source));

                    var border = new Border { Name = "border" };
                    nameScope?.Register("border", border);
                    // The same property sits on both sides, so the Border clips exactly when the
                    // templated control does.
                    TemplateBind(border, Visual.ClipToBoundsProperty, Visual.ClipToBoundsProperty);
                    TemplateBind(border, Border.BackgroundProperty, TemplatedControl.BackgroundProperty);
                    TemplateBind(border, Border.BorderBrushProperty, TemplatedControl.BorderBrushProperty);
                    TemplateBind(border, Border.BorderThicknessProperty, TemplatedControl.BorderThicknessProperty);
                    TemplateBind(border, Border.CornerRadiusProperty, TemplatedControl.CornerRadiusProperty);

                    var itemsPresenter = new ItemsPresenter();
                    border.Child = itemsPresenter;
                    itemsPresenter.Name = "PART_ItemsPresenter";
                    // The PART_ name is registered under the same string it was given, so the
                    // templated control can find its presenter by that name.
                    nameScope?.Register("PART_ItemsPresenter", itemsPresenter);
                    TemplateBind(itemsPresenter, ItemsPresenter.ItemsPanelProperty, ItemsControl.ItemsPanelProperty);
                    // The parent's Padding becomes the presenter's Margin; for example, a Padding
                    // of 4 keeps the items 4 units in from the Border's inner edge on every side.
                    TemplateBind(itemsPresenter, Layoutable.MarginProperty, TemplatedControl.PaddingProperty);

                    return border;
                }
            }
        }

        private class XamlClosure_105
        {
            /// <summary>
            /// Assembles the theme in order: plain setters, the template setter, then the two state
            /// styles as children.
            /// </summary>
            public static object Build(IServiceProvider provider)
            {
                var theme = new ControlTheme { TargetType = typeof(Button) };
                theme.Setters.Add(new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Center));
                theme.Setters.Add(new Setter(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center));
                // ShowDelay is in milliseconds, so 9999999 means about 2.8 hours of hovering
                // before a tooltip appears.
                theme.Setters.Add(new Setter(ToolTip.ShowDelayProperty, 9999999));
                // Each DynamicResourceExtension resolves its key at runtime and follows later
                // changes to that resource.
                theme.Setters.Add(new Setter(TemplatedControl.FontFamilyProperty, new DynamicResourceExtension("SymbolThemeFontFamily")));
                theme.Setters.Add(new Setter(TemplatedControl.FontSizeProperty, new DynamicResourceExtension("TabViewItemHeaderCloseFontSize")));
                theme.Setters.Add(new Setter(TemplatedControl.CornerRadiusProperty, new DynamicResourceExtension("ControlCornerRadius")));
                theme.Setters.Add(new Setter(Layoutable.WidthProperty, new DynamicResourceExtension("TabViewItemHeaderCloseButtonWidth")));
                theme.Setters.Add(new Setter(Layoutable.HeightProperty, new DynamicResourceExtension("TabViewItemHeaderCloseButtonHeight")));
                theme.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, new DynamicResourceExtension("TabViewItemHeaderCloseButtonBackground")));
                theme.Setters.Add(new Setter(TemplatedControl.ForegroundProperty, new DynamicResourceExtension("TabViewItemHeaderCloseButtonForeground")));
                theme.Setters.Add(new Setter(TemplatedControl.BorderBrushProperty, new DynamicResourceExtension("TabViewItemHeaderCloseButtonBorderBrush")));
                theme.Setters.Add(new Setter(TemplatedControl.BorderThicknessProperty, new DynamicResourceExtension("TabViewItemHeaderCloseButtonBorderThickness")));
                // The factory wraps XamlClosure_106.Build with the same provider, so every Button
                // that applies this template gets its own ContentPresenter.
                theme.Setters.Add(new Setter(TemplatedControl.TemplateProperty, new ControlTemplate
                {
                    Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(XamlClosure_106.Build, provider)
                }));

                // The selector matches a ContentPresenter inside the template of the Button this
                // theme styles, and only while that Button has :pointerover.
                var pointerOverStyle = new Style
                {
                    Selector = Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.Nesting(null), ":pointerover")), typeof(ContentPresenter))
                };
                // These setters act on the presenter, not on the Button, and hold only while the
                // state lasts.
                pointerOverStyle.Setters.Add(new Setter(ContentPresenter.BackgroundProperty, new DynamicResourceExtension("TabViewItemHeaderCloseButtonBackgroundPointerOver")));
                pointerOverStyle.Setters.Add(new Setter(ContentPresenter.ForegroundProperty, new DynamicResourceExtension("TabViewItemHeaderCloseButtonForegroundPointerOver")));
                pointerOverStyle.Setters.Add(new Setter(ContentPresenter.BorderBrushProperty, new DynamicResourceExtension("TabViewItemHeaderCloseButtonBorderBrushPointerOver")));
                theme.Children.Add(pointerOverStyle);

                // Same shape as the pointer-over style, keyed to the :pressed pseudo-class
                // instead.
                var pressedStyle = new Style
                {
                    Selector = Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.Nesting(null), ":pressed")), typeof(ContentPresenter))
                };
                pressedStyle.Setters.Add(new Setter(ContentPresenter.BackgroundProperty, new DynamicResourceExtension("TabViewItemHeaderCloseButtonBackgroundPressed")));
                pressedStyle.Setters.Add(new Setter(ContentPresenter.ForegroundProperty, new DynamicResourceExtension("TabViewItemHeaderCloseButtonForegroundPressed")));
                pressedStyle.Setters.Add(new Setter(ContentPresenter.BorderBrushProperty, new DynamicResourceExtension("TabViewItemHeaderCloseButtonBorderBrushPressed")));
                // Pressed is added after pointer-over, so when both pseudo-classes apply, the
                // later style wins for the three properties they share.
                theme.Children.Add(pressedStyle);

                return theme;
            }

            private class XamlClosure_106
            {
                public static object Build(IServiceProvider provider)
                {
                    var nameScope = provider?.GetService(typeof(INameScope)) as INameScope;

                    void TemplateBind(AvaloniaObject target, AvaloniaProperty property, AvaloniaProperty source)
                        => AvaloniaObjectExtensions.Bind(target, property, new TemplateBinding(source));

                    // The name is set and registered with the same string, so code can look the
                    // presenter up by name while styles match it by type.
                    var presenter = new ContentPresenter { Name = "ContentPresenter" };
                    nameScope?.Register("ContentPresenter", presenter);
                    TemplateBind(presenter, ContentPresenter.BackgroundProperty, TemplatedControl.BackgroundProperty);
                    TemplateBind(presenter, ContentPresenter.ContentTemplateProperty, ContentControl.ContentTemplateProperty);
                    TemplateBind(presenter, ContentPresenter.ContentProperty, ContentControl.ContentProperty);
                    TemplateBind(presenter, ContentPresenter.CornerRadiusProperty, TemplatedControl.CornerRadiusProperty);
                    // The fixed margin is set at Template priority, so a style or local value can
                    // replace it; Thickness(0, 0, 1, 0) is left 0, top 0, right 1, bottom 0, which
                    // leaves one unit of space on the right only.
                    presenter.SetValue(Layoutable.MarginProperty, new Thickness(0, 0, 1, 0), BindingPriority.Template);
                    TemplateBind(presenter, ContentPresenter.HorizontalContentAlignmentProperty, ContentControl.HorizontalContentAlignmentProperty);
                    TemplateBind(presenter, ContentPresenter.VerticalContentAlignmentProperty, ContentControl.VerticalContentAlignmentProperty);
                    TemplateBind(presenter, ContentPresenter.BorderBrushProperty, TemplatedControl.BorderBrushProperty);
                    TemplateBind(presenter, ContentPresenter.BorderThicknessProperty, TemplatedControl.BorderThicknessProperty);

                    // The presenter is the template's whole visual tree; with no Border around it,
                    // the presenter draws the background, border and corner radius through the
                    // bindings above.
                    return presenter;
                }
            }
        }
    }
}
