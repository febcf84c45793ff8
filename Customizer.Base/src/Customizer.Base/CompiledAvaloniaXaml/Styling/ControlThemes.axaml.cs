/*
 * Builds the visual parts of a set of Avalonia control themes in code: a template tree made of a
 * Border around an ItemsPresenter, and a Button ControlTheme whose template is a single
 * ContentPresenter. Each Build method takes the IServiceProvider passed in by the XAML runtime and
 * gets the INameScope from it if one is there. It creates controls between BeginInit and EndInit,
 * registers their names, and ties their visual properties to the templated parent through
 * TemplateBinding. The Button theme sets defaults through setters, most of them resolved from
 * resources by key at runtime. It installs a deferred template that runs the inner Build when a
 * button applies it, and adds pointer-over and pressed styles that recolor the inner
 * ContentPresenter.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
namespace CompiledAvaloniaXaml
{
    public partial class os
    {
        private partial class XamlClosure_233
        {
            /// <summary>
            /// Holds the factory for a template tree that shows a list of items inside a styled
            /// border. It keeps no state, so Build can run once for each control the template is
            /// applied to.
            /// </summary>
            private class XamlClosure_235
            {
                /// <summary>
                /// Returns the root Border as object so it can serve as a template content
                /// function. The caller gets a fully initialized tree, since both EndInit calls run
                /// before the return.
                /// </summary>
                public static object Build(global::System.IServiceProvider serviceProvider)
                {
                    // The provider or the service may be absent. In that case nameScope stays
                    // null, and the null-conditional Register calls below are skipped, so the
                    // parts are not named in any scope.
                    var nameScope = serviceProvider?.GetService(typeof(global::Avalonia.Controls.INameScope)) as global::Avalonia.Controls.INameScope;

                    var border = new global::Avalonia.Controls.Border();
                    // BeginInit defers initialization until the matching EndInit further down, so
                    // the name, bindings and child are applied as one batch.
                    border.BeginInit();
                    border.Name = "border";
                    // Registering in the template's name scope lets the code that owns the
                    // template find this element by the same string it carries as its Name.
                    nameScope?.Register("border", border);
                    // ClipToBounds follows the templated parent's value, so the border clips its
                    // content only when the owning control asks for it.
                    global::Avalonia.AvaloniaObjectExtensions.Bind(
                        border,
                        global::Avalonia.Visual.ClipToBoundsProperty,
                        new global::Avalonia.Data.TemplateBinding(
                            global::Avalonia.Visual.ClipToBoundsProperty).ProvideValue());
                    // Background, border brush, thickness and corner radius are each taken from
                    // the templated parent as live bindings. Changing any of them on the control
                    // updates the border, rather than the value being copied once.
                    global::Avalonia.AvaloniaObjectExtensions.Bind(
                        border,
                        global::Avalonia.Controls.Border.BackgroundProperty,
                        new global::Avalonia.Data.TemplateBinding(
                            global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue());
                    global::Avalonia.AvaloniaObjectExtensions.Bind(
                        border,
                        global::Avalonia.Controls.Border.BorderBrushProperty,
                        new global::Avalonia.Data.TemplateBinding(
                            global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty).ProvideValue());
                    global::Avalonia.AvaloniaObjectExtensions.Bind(
                        border,
                        global::Avalonia.Controls.Border.BorderThicknessProperty,
                        new global::Avalonia.Data.TemplateBinding(
                            global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty).ProvideValue());
                    global::Avalonia.AvaloniaObjectExtensions.Bind(
                        border,
                        global::Avalonia.Controls.Border.CornerRadiusProperty,
                        new global::Avalonia.Data.TemplateBinding(
                            global::Avalonia.Controls.Primitives.TemplatedControl.CornerRadiusProperty).ProvideValue());

                    // The presenter is the border's only child and is the element that lays out
                    // the items.
                    var itemsPresenter = new global::Avalonia.Controls.Presenters.ItemsPresenter();
                    itemsPresenter.BeginInit();
                    // The child is attached while both elements are still inside their init
                    // blocks, so the tree is wired up before either one finishes initializing.
                    border.Child = itemsPresenter;
                    itemsPresenter.Name = "PART_ItemsPresenter";
                    // The "PART_" name is the key used to look up this part. Renaming it here
                    // without changing whatever searches for it would leave the presenter unfound.
                    nameScope?.Register("PART_ItemsPresenter", itemsPresenter);
                    // ItemsPanel comes from the ItemsControl-level property, so a panel chosen on
                    // the owning control decides how the items are arranged.
                    global::Avalonia.AvaloniaObjectExtensions.Bind(
                        itemsPresenter,
                        global::Avalonia.Controls.Presenters.ItemsPresenter.ItemsPanelProperty,
                        new global::Avalonia.Data.TemplateBinding(
                            global::Avalonia.Controls.ItemsControl.ItemsPanelProperty).ProvideValue());
                    // The control's Padding becomes the presenter's Margin, which is what insets
                    // the items from the border. For example, a Padding of 4 leaves 4 units on
                    // each side between the border edge and the items.
                    global::Avalonia.AvaloniaObjectExtensions.Bind(
                        itemsPresenter,
                        global::Avalonia.Layout.Layoutable.MarginProperty,
                        new global::Avalonia.Data.TemplateBinding(
                            global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty).ProvideValue());
                    // EndInit runs in the reverse order of BeginInit, child first and then the
                    // root, so the calls stay nested.
                    itemsPresenter.EndInit();
                    border.EndInit();
                    return border;
                }
            }
        }
        
        /// <summary>
        /// Builds a ControlTheme aimed at Button, sized and colored through named resources, with
        /// its own template and state styles.
        /// </summary>
        private class XamlClosure_236
        {
            /// <summary>
            /// Creates a new ControlTheme on every call. The serviceProvider is not used directly
            /// here; it is handed to the deferred template so the inner Build receives it later.
            /// </summary>
            public static object Build(global::System.IServiceProvider serviceProvider)
            {
                var theme = new global::Avalonia.Styling.ControlTheme();
                // TargetType ties the theme to Button. The setters below name properties that
                // Button carries through ContentControl, TemplatedControl and Layoutable.
                theme.TargetType = typeof(global::Avalonia.Controls.Button);
                // Centered content alignment is the theme default. The template's ContentPresenter
                // binds to these two properties, so they decide where the content sits inside the
                // button.
                theme.Add(
                    new global::Avalonia.Styling.Setter()
                    {
                        Property = global::Avalonia.Controls.ContentControl.HorizontalContentAlignmentProperty,
                        Value = global::Avalonia.Layout.HorizontalAlignment.Center
                    });
                theme.Add(
                     new global::Avalonia.Styling.Setter()
                     {
                         Property = global::Avalonia.Controls.ContentControl.VerticalContentAlignmentProperty,
                         Value = global::Avalonia.Layout.VerticalAlignment.Center
                     });
                // Sets a fixed ToolTip.ShowDelay for every button using this theme, unlike the
                // resource-backed setters below it, whose values can change at runtime.
                theme.Add(new global::Avalonia.Styling.Setter()
                {
                    Property = global::Avalonia.Controls.ToolTip.ShowDelayProperty,
                    Value = 9999999
                });
                // Each DynamicResourceExtension setter looks up its key in the resources visible
                // to the button at runtime and follows that resource if it later changes. The key
                // strings must match resource names defined in those resources.
                theme.Add(new global::Avalonia.Styling.Setter(
                    global::Avalonia.Controls.Primitives.TemplatedControl.FontFamilyProperty,
                    new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("SymbolThemeFontFamily")));
                theme.Add(new global::Avalonia.Styling.Setter(
                    global::Avalonia.Controls.Primitives.TemplatedControl.FontSizeProperty,
                    new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("TabViewItemHeaderCloseFontSize")));
                theme.Add(new global::Avalonia.Styling.Setter(
                    global::Avalonia.Controls.Primitives.TemplatedControl.CornerRadiusProperty,
                    new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("ControlCornerRadius")));
                // Width and Height come from resources, so the theme sets the button's size rather
                // than letting it size itself from its content.
                theme.Add(new global::Avalonia.Styling.Setter(
                    global::Avalonia.Layout.Layoutable.WidthProperty,
                    new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("TabViewItemHeaderCloseButtonWidth")));
                theme.Add(new global::Avalonia.Styling.Setter(
                    global::Avalonia.Layout.Layoutable.HeightProperty,
                    new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("TabViewItemHeaderCloseButtonHeight")));
                // These resources set the resting look. Background, BorderBrush and
                // BorderThickness reach the inner ContentPresenter through its template bindings.
                // Foreground is not template-bound there; the state styles below set it on the
                // presenter directly.
                theme.Add(new global::Avalonia.Styling.Setter(
                    global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty,
                    new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("TabViewItemHeaderCloseButtonBackground")));
                theme.Add(new global::Avalonia.Styling.Setter(
                    global::Avalonia.Controls.Primitives.TemplatedControl.ForegroundProperty,
                    new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("TabViewItemHeaderCloseButtonForeground")));
                theme.Add(new global::Avalonia.Styling.Setter(
                    global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty,
                    new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("TabViewItemHeaderCloseButtonBorderBrush")));
                theme.Add(new global::Avalonia.Styling.Setter(
                    global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty,
                    new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("TabViewItemHeaderCloseButtonBorderThickness")));
                // The template content is wrapped by DeferredTransformationFactoryV2, so
                // XamlClosure_237.Build runs when a button applies the template. Each button
                // therefore gets its own ContentPresenter rather than one shared instance, and the
                // captured serviceProvider is passed along to it.
                theme.Add(
                    new global::Avalonia.Styling.Setter()
                    {
                        Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty,
                        Value = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate()
                        {
                            Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>(
                                new global::System.Func<global::System.IServiceProvider, object>(XamlClosure_237.Build), serviceProvider)
                        }
                    });

                // The selector chain reads as: the theme's own target (Nesting) with the
                // :pointerover class, then into its template, then elements of type
                // ContentPresenter. So it styles the presenter built by XamlClosure_237, not the
                // button itself.
                var pointerOverStyle = new global::Avalonia.Styling.Style();
                pointerOverStyle.Selector = global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null),
":pointerover")), typeof(global::Avalonia.Controls.Presenters.ContentPresenter));
                // Setting these on the presenter directly replaces the values it would otherwise
                // take from the button through template bindings, for as long as the pointer is
                // over the button.
                pointerOverStyle.Add(new global::Avalonia.Styling.Setter(
                    global::Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty,
                    new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("TabViewItemHeaderCloseButtonBackgroundPointerOver")));
                pointerOverStyle.Add(new global::Avalonia.Styling.Setter(
                    global::Avalonia.Controls.Presenters.ContentPresenter.ForegroundProperty,
                    new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("TabViewItemHeaderCloseButtonForegroundPointerOver")));
                pointerOverStyle.Add(new global::Avalonia.Styling.Setter(
                    global::Avalonia.Controls.Presenters.ContentPresenter.BorderBrushProperty,
                    new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("TabViewItemHeaderCloseButtonBorderBrushPointerOver")));
                // Adding the style to the theme, rather than to a global style list, limits it to
                // buttons that use this theme.
                theme.Add(pointerOverStyle);

                // Mirrors the pointer-over style for the :pressed class, with the same three
                // properties fed from the Pressed resource keys.
                var pressedStyle = new global::Avalonia.Styling.Style();
                pressedStyle.Selector = global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null),
":pressed")), typeof(global::Avalonia.Controls.Presenters.ContentPresenter));
                pressedStyle.Add(new global::Avalonia.Styling.Setter(
                    global::Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty,
                    new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("TabViewItemHeaderCloseButtonBackgroundPressed")));
                pressedStyle.Add(new global::Avalonia.Styling.Setter(
                    global::Avalonia.Controls.Presenters.ContentPresenter.ForegroundProperty,
                    new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("TabViewItemHeaderCloseButtonForegroundPressed")));
                pressedStyle.Add(new global::Avalonia.Styling.Setter(
                    global::Avalonia.Controls.Presenters.ContentPresenter.BorderBrushProperty,
                    new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("TabViewItemHeaderCloseButtonBorderBrushPressed")));
                theme.Add(pressedStyle);

                return theme;
            }
            /// <summary>
            /// Builds the only element of the button template.
            /// </summary>
            private class XamlClosure_237
            {
                /// <summary>
                /// Returns a ContentPresenter named "ContentPresenter", with its content, alignment
                /// and visual properties bound to the templated button.
                /// </summary>
                public static object Build(global::System.IServiceProvider serviceProvider)
                {
                    // As in the other Build, a missing name scope only skips the name
                    // registration.
                    var nameScope = serviceProvider?.GetService(typeof(global::Avalonia.Controls.INameScope)) as global::Avalonia.Controls.INameScope;

                    var contentPresenter = new global::Avalonia.Controls.Presenters.ContentPresenter();
                    contentPresenter.BeginInit();
                    contentPresenter.Name = "ContentPresenter";
                    nameScope?.Register("ContentPresenter", contentPresenter);
                    // Background is template-bound so the resting color comes from the button,
                    // while the pointer-over and pressed styles override it on this element.
                    global::Avalonia.AvaloniaObjectExtensions.Bind(
                        contentPresenter,
                        global::Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty,
                        new global::Avalonia.Data.TemplateBinding(
                            global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue());
                    global::Avalonia.AvaloniaObjectExtensions.Bind(
                        contentPresenter,
                        global::Avalonia.Controls.Presenters.ContentPresenter.ContentTemplateProperty,
                        new global::Avalonia.Data.TemplateBinding(
                            global::Avalonia.Controls.ContentControl.ContentTemplateProperty).ProvideValue());
                    // Content goes through DynamicSetter_1 rather than a direct Bind, and is
                    // passed Template priority. The helper chooses between binding and setting a
                    // plain value depending on whether the binding is null.
                    DynamicSetters_238.DynamicSetter_1(
                        contentPresenter,
                        global::Avalonia.Data.BindingPriority.Template,
                        new global::Avalonia.Data.TemplateBinding(
                            global::Avalonia.Controls.ContentControl.ContentProperty).ProvideValue());
                    global::Avalonia.AvaloniaObjectExtensions.Bind(
                        contentPresenter,
                        global::Avalonia.Controls.Presenters.ContentPresenter.CornerRadiusProperty,
                        new global::Avalonia.Data.TemplateBinding(
                            global::Avalonia.Controls.Primitives.TemplatedControl.CornerRadiusProperty).ProvideValue());
                    // Sets a fixed margin of 1 on the right and zero on the other sides, since
                    // Thickness takes left, top, right, bottom. It is set at Template priority and
                    // is not bound to the button's Padding.
                    contentPresenter.SetValue(
                        global::Avalonia.Layout.Layoutable.MarginProperty,
                        new global::Avalonia.Thickness(0, 0, 1, 0),
                        global::Avalonia.Data.BindingPriority.Template);
                    // Both alignments come from the button, so the theme's Center defaults place
                    // the content unless a button overrides them.
                    global::Avalonia.AvaloniaObjectExtensions.Bind(
                        contentPresenter,
                        global::Avalonia.Controls.Presenters.ContentPresenter.HorizontalContentAlignmentProperty,
                        new global::Avalonia.Data.TemplateBinding(
                            global::Avalonia.Controls.ContentControl.HorizontalContentAlignmentProperty).ProvideValue());
                    global::Avalonia.AvaloniaObjectExtensions.Bind(
                        contentPresenter,
                        global::Avalonia.Controls.Presenters.ContentPresenter.VerticalContentAlignmentProperty,
                        new global::Avalonia.Data.TemplateBinding(
                            global::Avalonia.Controls.ContentControl.VerticalContentAlignmentProperty).ProvideValue());
                    // Border brush and thickness are bound here as well, and BorderBrush is what
                    // the state styles replace on this element.
                    global::Avalonia.AvaloniaObjectExtensions.Bind(
                        contentPresenter,
                        global::Avalonia.Controls.Presenters.ContentPresenter.BorderBrushProperty,
                        new global::Avalonia.Data.TemplateBinding(
                            global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty).ProvideValue());
                    global::Avalonia.AvaloniaObjectExtensions.Bind(
                        contentPresenter,
                        global::Avalonia.Controls.Presenters.ContentPresenter.BorderThicknessProperty,
                        new global::Avalonia.Data.TemplateBinding(
                            global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty).ProvideValue());
                    // Only this one element is built, so the returned presenter is the whole
                    // visual tree of the template.
                    contentPresenter.EndInit();
                    return contentPresenter;
                }
                /// <summary>
                /// Small helper for assigning ContentProperty on a presenter, either through a
                /// binding or as a direct value.
                /// </summary>
                private class DynamicSetters_238
                {
                    public static void DynamicSetter_1(global::Avalonia.Controls.Presenters.ContentPresenter instance, global::Avalonia.Data.BindingPriority priority, global::Avalonia.Data.IBinding binding)
                    {
                        // With a non-null binding it binds ContentProperty, and the priority
                        // argument is not used on that path. With null it calls SetValue with null
                        // at the given priority, which gives Content a null value at that priority
                        // instead of a binding.
                        if (binding is not null)
                            global::Avalonia.AvaloniaObjectExtensions.Bind(instance, global::Avalonia.Controls.Presenters.ContentPresenter.ContentProperty, binding);
                        else
                            instance.SetValue(global::Avalonia.Controls.Presenters.ContentPresenter.ContentProperty,
                            binding, priority);
                    }
                }
            }
        }
    }
}
