/*
 * Builds parts of a resource dictionary tied to the Resources.axaml resource URI.
 * DynamicSetters_117 holds typed helpers that either bind or set a value on one property.
 * XamlClosure_118 and XamlClosure_119 each create one pre-spaced panel. XamlClosure_120 creates a
 * ControlTheme for FluentAvalonia's TaskDialog. Each Build method opens a context over the given
 * service provider and adopts the dictionary root when the provider supplies one. The theme
 * builder pushes each nested object onto the context as a parent before resolving resources for
 * it, pops it afterwards, and leaves the template body to XamlClosure_121.Build.
 */
using System;
using System.ComponentModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.Styling;
using Avalonia.Controls.Primitives;
using Avalonia.Markup.Xaml.Templates;

namespace CompiledAvaloniaXaml {
    public partial class os {
        private partial class XamlClosure_115 {
            private partial class XamlClosure_116 {
                /// <summary>
                /// Each helper takes a target, a priority and a value. A value that implements
                /// IBinding is bound with Bind, which ignores the priority argument. Any other
                /// value is type-checked and stored with SetValue at that priority.
                /// </summary>
                private static class DynamicSetters_117 {
                    /// <summary>
                    /// The IBinding test comes first, so a binding is never treated as a width.
                    /// Only a boxed double is accepted: a boxed int 100 fails the double test and
                    /// throws InvalidCastException, while null throws NullReferenceException.
                    /// </summary>
                    public static void DynamicSetter_1(global::Avalonia.Layout.Layoutable target, global::Avalonia.Data.BindingPriority priority, object value) { if ((object)(value) is global::Avalonia.Data.IBinding) target.Bind(global::Avalonia.Layout.Layoutable.WidthProperty, (global::Avalonia.Data.IBinding)(value)); else if(value is double) target.SetValue(global::Avalonia.Layout.Layoutable.WidthProperty, (double)(value), priority); else { if ((object)(value) == null)throw new System.NullReferenceException(); else throw new System.InvalidCastException(); } }
                    /// <summary>
                    /// Same rules as the width helper, applied to Height: a binding is bound, a
                    /// double is set, null and every other type throw.
                    /// </summary>
                    public static void DynamicSetter_2(global::Avalonia.Layout.Layoutable target, global::Avalonia.Data.BindingPriority priority, object value) { if ((object)(value) is global::Avalonia.Data.IBinding) target.Bind(global::Avalonia.Layout.Layoutable.HeightProperty, (global::Avalonia.Data.IBinding)(value)); else if(value is double) target.SetValue(global::Avalonia.Layout.Layoutable.HeightProperty, (double)(value), priority); else { if ((object)(value) == null)throw new System.NullReferenceException(); else throw new System.InvalidCastException(); } }
                    /// <summary>
                    /// FontWeight is a value type, so null can never be stored here and throws
                    /// NullReferenceException rather than clearing the property.
                    /// </summary>
                    public static void DynamicSetter_3(global::Avalonia.Controls.TextBlock target, global::Avalonia.Data.BindingPriority priority, object value) { if ((object)(value) is global::Avalonia.Data.IBinding) target.Bind(global::Avalonia.Controls.TextBlock.FontWeightProperty, (global::Avalonia.Data.IBinding)(value)); else if(value is global::Avalonia.Media.FontWeight) target.SetValue(global::Avalonia.Controls.TextBlock.FontWeightProperty, (global::Avalonia.Media.FontWeight)(value), priority); else { if ((object)(value) == null)throw new System.NullReferenceException(); else throw new System.InvalidCastException(); } }
                    /// <summary>
                    /// FontSize accepts only a double; a boxed float or int throws
                    /// InvalidCastException because no numeric conversion is attempted.
                    /// </summary>
                    public static void DynamicSetter_4(global::Avalonia.Controls.TextBlock target, global::Avalonia.Data.BindingPriority priority, object value) { if ((object)(value) is global::Avalonia.Data.IBinding) target.Bind(global::Avalonia.Controls.TextBlock.FontSizeProperty, (global::Avalonia.Data.IBinding)(value)); else if(value is double) target.SetValue(global::Avalonia.Controls.TextBlock.FontSizeProperty, (double)(value), priority); else { if ((object)(value) == null)throw new System.NullReferenceException(); else throw new System.InvalidCastException(); } }
                    /// <summary>
                    /// Margin needs a Thickness; any other type, such as a double meant as a
                    /// uniform margin, throws InvalidCastException.
                    /// </summary>
                    public static void DynamicSetter_5(global::Avalonia.Layout.Layoutable target, global::Avalonia.Data.BindingPriority priority, object value) { if ((object)(value) is global::Avalonia.Data.IBinding) target.Bind(global::Avalonia.Layout.Layoutable.MarginProperty, (global::Avalonia.Data.IBinding)(value)); else if(value is global::Avalonia.Thickness) target.SetValue(global::Avalonia.Layout.Layoutable.MarginProperty, (global::Avalonia.Thickness)(value), priority); else { if ((object)(value) == null)throw new System.NullReferenceException(); else throw new System.InvalidCastException(); } }
                    /// <summary>
                    /// The parameter is already typed as IBinding, so the only case that reaches
                    /// SetValue is null, which stores a null Content at the given priority instead
                    /// of binding.
                    /// </summary>
                    public static void DynamicSetter_6(global::Avalonia.Controls.Presenters.ContentPresenter target, global::Avalonia.Data.BindingPriority priority, global::Avalonia.Data.IBinding value) { if (value is not null) target.Bind(global::Avalonia.Controls.Presenters.ContentPresenter.ContentProperty, (global::Avalonia.Data.IBinding)(value)); else target.SetValue(global::Avalonia.Controls.Presenters.ContentPresenter.ContentProperty, (object)(value), priority); }
                    /// <summary>
                    /// ControlTheme is a reference type, so null is stored as an explicit empty
                    /// theme here, unlike the value-type helpers that throw on null. Only values
                    /// that are neither a binding, a theme nor null throw InvalidCastException.
                    /// </summary>
                    public static void DynamicSetter_7(global::Avalonia.StyledElement target, global::Avalonia.Data.BindingPriority priority, object value) { if ((object)(value) is global::Avalonia.Data.IBinding) target.Bind(global::Avalonia.StyledElement.ThemeProperty, (global::Avalonia.Data.IBinding)(value)); else { if ((object)(value) is global::Avalonia.Styling.ControlTheme) target.SetValue(global::Avalonia.StyledElement.ThemeProperty, (global::Avalonia.Styling.ControlTheme)(value), priority); else if((object)(value) == null) target.SetValue(global::Avalonia.StyledElement.ThemeProperty, (global::Avalonia.Styling.ControlTheme)(value), priority); else throw new System.InvalidCastException(); }
 }
                    /// <summary>
                    /// Content accepts any object, so there is no type check and no exception path:
                    /// null and every non-binding value are stored as they are.
                    /// </summary>
                    public static void DynamicSetter_8(global::Avalonia.Controls.ContentControl target, global::Avalonia.Data.BindingPriority priority, object value) { if ((object)(value) is global::Avalonia.Data.IBinding) target.Bind(global::Avalonia.Controls.ContentControl.ContentProperty, (global::Avalonia.Data.IBinding)(value)); else target.SetValue(global::Avalonia.Controls.ContentControl.ContentProperty, (object)(value), priority); }
                    /// <summary>
                    /// Padding follows the same Thickness rule as Margin, this time on a Decorator.
                    /// </summary>
                    public static void DynamicSetter_9(global::Avalonia.Controls.Decorator target, global::Avalonia.Data.BindingPriority priority, object value) { if ((object)(value) is global::Avalonia.Data.IBinding) target.Bind(global::Avalonia.Controls.Decorator.PaddingProperty, (global::Avalonia.Data.IBinding)(value)); else if(value is global::Avalonia.Thickness) target.SetValue(global::Avalonia.Controls.Decorator.PaddingProperty, (global::Avalonia.Thickness)(value), priority); else { if ((object)(value) == null)throw new System.NullReferenceException(); else throw new System.InvalidCastException(); } }
                }

                /// <summary>
                /// Produces a StackPanel whose Spacing is 2.
                /// </summary>
                private class XamlClosure_118 {
                    public static object Build(global::System.IServiceProvider serviceProvider)
                    {
                        // The context carries the service provider, a fixed object array and the
                        // resource URI that later lookups and errors refer to.
                        var ctx = new XamlIlContext.Context<global::Avalonia.Controls.ResourceDictionary>(serviceProvider, new object[]{ global::CompiledAvaloniaXaml.os.ov.Singleton}, @"avares://Customizer.Base/Styling/Resources.axaml");
                        // The root is adopted only when both the service provider and an
                        // IRootObjectProvider exist. Otherwise RootObject stays unset. The
                        // explicit cast throws InvalidCastException if the root is not a
                        // ResourceDictionary.
                        if (serviceProvider != null) {
                            var rootProvider = (global::Avalonia.Markup.Xaml.IRootObjectProvider)serviceProvider.GetService(typeof(global::Avalonia.Markup.Xaml.IRootObjectProvider));
                            if (rootProvider != null) {
                                var rootAsObject = rootProvider.RootObject;
                                ctx.RootObject = (global::Avalonia.Controls.ResourceDictionary)(rootAsObject);
                            }
                        }
                        // The panel is recorded as the intermediate root before initialization, so
                        // lookups made while building it can reach it through the context.
                        ctx.IntermediateRoot = new global::Avalonia.Controls.StackPanel() ;
                        global::System.ComponentModel.ISupportInitialize item = (global::System.ComponentModel.ISupportInitialize)(ctx.IntermediateRoot);
                        // Spacing 2 is applied at Template priority between BeginInit and EndInit.
                        // A value set locally or by a style at a higher priority can therefore
                        // override it, and initialization completes only after the value is in
                        // place.
                        item.BeginInit();
                        ((global::Avalonia.AvaloniaObject)item).SetValue(global::Avalonia.Controls.StackPanel.SpacingProperty, 2D, global::Avalonia.Data.BindingPriority.Template);
                        item.EndInit();
                        return item;
                    }
                }

                /// <summary>
                /// Produces a TaskDialogButtonsPanel with a spacing of 8.
                /// </summary>
                private class XamlClosure_119 {
                    public static object Build(global::System.IServiceProvider serviceProvider)
                    {
                        var ctx = new XamlIlContext.Context<global::Avalonia.Controls.ResourceDictionary>(serviceProvider, new object[]{ global::CompiledAvaloniaXaml.os.ov.Singleton}, @"avares://Customizer.Base/Styling/Resources.axaml");
                        if (serviceProvider != null) {
                            var rootProvider = (global::Avalonia.Markup.Xaml.IRootObjectProvider)serviceProvider.GetService(typeof(global::Avalonia.Markup.Xaml.IRootObjectProvider));
                            if (rootProvider != null) {
                                var rootAsObject = rootProvider.RootObject;
                                ctx.RootObject = (global::Avalonia.Controls.ResourceDictionary)(rootAsObject);
                            }
                        }
                        // Same context and root handling as the StackPanel builder, but the object
                        // built here is FluentAvalonia's button panel.
                        ctx.IntermediateRoot = new global::FluentAvalonia.UI.Controls.Primitives.TaskDialogButtonsPanel() ;
                        global::System.ComponentModel.ISupportInitialize item = (global::System.ComponentModel.ISupportInitialize)(ctx.IntermediateRoot);
                        // Spacing is assigned through the CLR property rather than SetValue with
                        // Template priority, so it is set as an ordinary local value.
                        item.BeginInit();
                        ((global::FluentAvalonia.UI.Controls.Primitives.TaskDialogButtonsPanel)item).Spacing = 8D;
                        item.EndInit();
                        return item;
                    }
                }
            }
        }

        private partial class XamlClosure_120 {
            /// <summary>
            /// Assembles the TaskDialog control theme, adding its setters in order, and returns it.
            /// </summary>
            public static object Build(global::System.IServiceProvider serviceProvider)
            {
                var ctx = new XamlIlContext.Context<global::Avalonia.Controls.ResourceDictionary>(serviceProvider, new object[]{ global::CompiledAvaloniaXaml.os.ov.Singleton}, @"avares://Customizer.Base/Styling/Resources.axaml");
                if (serviceProvider != null) {
                    var rootProvider = (global::Avalonia.Markup.Xaml.IRootObjectProvider)serviceProvider.GetService(typeof(global::Avalonia.Markup.Xaml.IRootObjectProvider));
                    if (rootProvider != null) {
                        var rootAsObject = rootProvider.RootObject;
                        ctx.RootObject = (global::Avalonia.Controls.ResourceDictionary)(rootAsObject);
                    }
                }
                var item = new global::Avalonia.Styling.ControlTheme() ;
                // The theme stays on the context's parent stack until the final PopParent, so
                // every resource lookup below can see it as an ancestor.
                ctx.PushParent(item);
                item.TargetType = typeof(global::FluentAvalonia.UI.Controls.TaskDialog);
                var item_Setters_0 = item.Setters;
                // BasedOn is resolved once, at build time, through a static resource keyed by the
                // TaskDialog type. The result is cast to ControlTheme, so the inherited setters
                // come from that existing theme.
                item.BasedOn = (global::Avalonia.Styling.ControlTheme)((object)(new Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension(typeof(global::FluentAvalonia.UI.Controls.TaskDialog)).ProvideValue(ctx)));
                // Focusable true together with IsTabStop false, set on the next line, lets the
                // dialog receive focus while keyboard Tab navigation skips it.
                item_Setters_0.Add(new Avalonia.Styling.Setter {Property = global::Avalonia.Input.InputElement.FocusableProperty, Value = (object)true});
                item_Setters_0.Add(new Avalonia.Styling.Setter {Property = global::Avalonia.Input.KeyboardNavigation.IsTabStopProperty, Value = (object)false});

                // The setter is pushed as a parent before the dynamic resource is resolved, so
                // ProvideValue sees the setter and its property as the target. It is popped again
                // before being added to the theme.
                var maxWidthSetter = new Avalonia.Styling.Setter();
                ctx.PushParent(maxWidthSetter);
                maxWidthSetter.Property = global::Customizer.Extensions.TaskDialogExtensions.DialogMaxWidthProperty;
                // A dynamic resource is looked up when the theme is applied and again whenever
                // TaskDialogMaxWidth changes, instead of being fixed now.
                maxWidthSetter.Value = (object)new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("TaskDialogMaxWidth").ProvideValue(ctx);
                ctx.PopParent();
                item_Setters_0.Add(maxWidthSetter);

                // Same pattern as the maximum width, reading the TaskDialogMinWidth resource into
                // DialogMinWidthProperty.
                var minWidthSetter = new Avalonia.Styling.Setter();
                ctx.PushParent(minWidthSetter);
                minWidthSetter.Property = global::Customizer.Extensions.TaskDialogExtensions.DialogMinWidthProperty;
                minWidthSetter.Value = (object)new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("TaskDialogMinWidth").ProvideValue(ctx);
                ctx.PopParent();
                item_Setters_0.Add(minWidthSetter);

                // Template setter: both the setter and the ControlTemplate are pushed, so the
                // deferred content captures a context that has the whole parent chain.
                var templateSetter = new Avalonia.Styling.Setter();
                ctx.PushParent(templateSetter);
                templateSetter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty;
                var template = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate();
                ctx.PushParent(template);
                // The template body is not built here. The deferred factory calls
                // XamlClosure_121.Build later, each time the template is applied, giving each
                // TaskDialog its own control tree.
                template.Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>(XamlClosure_121.Build, ctx);
                ctx.PopParent();
                templateSetter.Value = (object)template;
                ctx.PopParent();
                item_Setters_0.Add(templateSetter);

                // This pop balances the push of the theme at the start, leaving the context's
                // parent stack as it was on entry.
                ctx.PopParent();
                return item;
            }
        }
    }
}
