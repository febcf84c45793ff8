/*
 * Builds Avalonia styling objects in code. It has typed setter helpers that bind or assign one
 * layout, text, content or theme property, small item-panel factories, a ControlTheme for
 * DataValidationErrors with its visual tree, and a ComboBox ControlTheme layered on the existing
 * ComboBox theme. Every DynamicSetter follows one pattern: an IBinding value is bound, a value of
 * the property's type is set at the caller's priority, and other values are handled per property,
 * mostly by throwing. The DataValidationErrors template docks a hidden error area at the bottom
 * and fills the rest with a content presenter, registering both by name in the supplied scope. The
 * ComboBox builder pushes each object onto a shared context's parent stack while filling it and
 * pops it afterwards, so pushes and pops must stay paired.
 */
#pragma warning disable 1591

using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media;
using Avalonia.Styling;
using FluentAvalonia.UI.Controls.Primitives;

namespace CompiledAvaloniaXaml
{
    public partial class os
    {
        private partial class XamlClosure_120
        {
            private partial class XamlClosure_121
            {
                /// <summary>
                /// Typed setters that take an untyped value: a binding becomes a binding on the
                /// property, a value of the property's type becomes a direct set at the given
                /// priority.
                /// </summary>
                private class DynamicSetters_122
                {
                    /// <summary>
                    /// Example: a boxed double 120 sets Width to 120 at the given priority. A boxed
                    /// int 120 fails the double pattern and throws InvalidCastException, because
                    /// pattern matching does no numeric conversion.
                    /// </summary>
                    public static void DynamicSetter_1(Layoutable target, BindingPriority priority, object value)
                    {
                        if (value is IBinding binding)
                        {
                            AvaloniaObjectExtensions.Bind(target, Layoutable.WidthProperty, binding);
                            return;
                        }
                        if (value is double width)
                        {
                            target.SetValue(Layoutable.WidthProperty, width, priority);
                            return;
                        }
                        // A double can never be null, so a null value cannot be stored and is
                        // rejected with NullReferenceException instead of clearing Width.
                        if (value == null)
                            throw new NullReferenceException();
                        throw new InvalidCastException();
                    }

                    /// <summary>
                    /// Same rules as the Width setter, applied to Height: binding, exact double, or
                    /// an exception for null and other types.
                    /// </summary>
                    public static void DynamicSetter_2(Layoutable target, BindingPriority priority, object value)
                    {
                        if (value is IBinding binding)
                        {
                            AvaloniaObjectExtensions.Bind(target, Layoutable.HeightProperty, binding);
                            return;
                        }
                        if (value is double height)
                        {
                            target.SetValue(Layoutable.HeightProperty, height, priority);
                            return;
                        }
                        if (value == null)
                            throw new NullReferenceException();
                        throw new InvalidCastException();
                    }

                    /// <summary>
                    /// FontWeight is matched only as an exact boxed FontWeight; a boxed int with
                    /// the same number falls through to InvalidCastException.
                    /// </summary>
                    public static void DynamicSetter_3(TextBlock target, BindingPriority priority, object value)
                    {
                        if (value is IBinding binding)
                        {
                            AvaloniaObjectExtensions.Bind(target, TextBlock.FontWeightProperty, binding);
                            return;
                        }
                        if (value is FontWeight fontWeight)
                        {
                            target.SetValue(TextBlock.FontWeightProperty, fontWeight, priority);
                            return;
                        }
                        if (value == null)
                            throw new NullReferenceException();
                        throw new InvalidCastException();
                    }

                    /// <summary>
                    /// FontSize must arrive as a double. Null or any other numeric type throws,
                    /// just as in the Width and Height setters.
                    /// </summary>
                    public static void DynamicSetter_4(TextBlock target, BindingPriority priority, object value)
                    {
                        if (value is IBinding binding)
                        {
                            AvaloniaObjectExtensions.Bind(target, TextBlock.FontSizeProperty, binding);
                            return;
                        }
                        if (value is double fontSize)
                        {
                            target.SetValue(TextBlock.FontSizeProperty, fontSize, priority);
                            return;
                        }
                        if (value == null)
                            throw new NullReferenceException();
                        throw new InvalidCastException();
                    }

                    /// <summary>
                    /// Takes an IBinding directly, so there is no type check. A non-null binding is
                    /// bound, and null falls through to a direct set that stores null as the
                    /// Content at the given priority.
                    /// </summary>
                    public static void DynamicSetter_5(ContentPresenter target, BindingPriority priority, IBinding value)
                    {
                        if (value != null)
                        {
                            AvaloniaObjectExtensions.Bind(target, ContentPresenter.ContentProperty, value);
                            return;
                        }
                        target.SetValue(ContentPresenter.ContentProperty, (object)value, priority);
                    }

                    /// <summary>
                    /// A Thickness is a struct, so null cannot be set and throws
                    /// NullReferenceException, as in the other value-type setters.
                    /// </summary>
                    public static void DynamicSetter_6(Layoutable target, BindingPriority priority, object value)
                    {
                        if (value is IBinding binding)
                        {
                            AvaloniaObjectExtensions.Bind(target, Layoutable.MarginProperty, binding);
                            return;
                        }
                        if (value is Thickness margin)
                        {
                            target.SetValue(Layoutable.MarginProperty, margin, priority);
                            return;
                        }
                        if (value == null)
                            throw new NullReferenceException();
                        throw new InvalidCastException();
                    }

                    /// <summary>
                    /// Unlike the value-type setters, Theme is a reference type, so null is
                    /// accepted and sets Theme to null at the given priority. Only a non-binding,
                    /// non-ControlTheme value throws.
                    /// </summary>
                    public static void DynamicSetter_7(StyledElement target, BindingPriority priority, object value)
                    {
                        if (value is IBinding binding)
                        {
                            AvaloniaObjectExtensions.Bind(target, StyledElement.ThemeProperty, binding);
                            return;
                        }
                        if (value is ControlTheme theme)
                        {
                            target.SetValue(StyledElement.ThemeProperty, theme, priority);
                            return;
                        }
                        if (value == null)
                        {
                            target.SetValue(StyledElement.ThemeProperty, (ControlTheme)null, priority);
                            return;
                        }
                        throw new InvalidCastException();
                    }

                    /// <summary>
                    /// Content is typed as object, so any non-binding value, null included, is
                    /// assigned directly and this setter never throws.
                    /// </summary>
                    public static void DynamicSetter_8(ContentControl target, BindingPriority priority, object value)
                    {
                        if (value is IBinding binding)
                        {
                            AvaloniaObjectExtensions.Bind(target, ContentControl.ContentProperty, binding);
                            return;
                        }
                        target.SetValue(ContentControl.ContentProperty, value, priority);
                    }

                    /// <summary>
                    /// Padding follows the Thickness rules of the Margin setter: bind, set an exact
                    /// Thickness, or throw.
                    /// </summary>
                    public static void DynamicSetter_9(Decorator target, BindingPriority priority, object value)
                    {
                        if (value is IBinding binding)
                        {
                            AvaloniaObjectExtensions.Bind(target, Decorator.PaddingProperty, binding);
                            return;
                        }
                        if (value is Thickness padding)
                        {
                            target.SetValue(Decorator.PaddingProperty, padding, priority);
                            return;
                        }
                        if (value == null)
                            throw new NullReferenceException();
                        throw new InvalidCastException();
                    }
                }

                /// <summary>
                /// Factory for a vertical item panel with 2 units of spacing between children.
                /// </summary>
                private class XamlClosure_123
                {
                    public static object Build(IServiceProvider serviceProvider)
                    {
                        var panel = new StackPanel();
                        panel.BeginInit();
                        // Spacing is set at Template priority between BeginInit and EndInit, so it
                        // is applied before the panel finishes initializing.
                        panel.SetValue(StackPanel.SpacingProperty, 2d, BindingPriority.Template);
                        panel.EndInit();
                        return panel;
                    }
                }

                /// <summary>
                /// Factory for a TaskDialogButtonsPanel with 8 units of spacing.
                /// </summary>
                private class XamlClosure_124
                {
                    public static object Build(IServiceProvider serviceProvider)
                    {
                        var panel = new TaskDialogButtonsPanel();
                        panel.BeginInit();
                        // Assigned through the CLR property rather than SetValue with Template
                        // priority, unlike the StackPanel factory.
                        panel.Spacing = 8d;
                        panel.EndInit();
                        return panel;
                    }
                }
            }
        }

        private class XamlClosure_125
        {
            /// <summary>
            /// The Template setter holds a FuncControlTemplate, so BuildTemplate runs again for
            /// each control the template is applied to. ErrorTemplate defaults to an empty
            /// DataTemplate.
            /// </summary>
            public static object Build(IServiceProvider serviceProvider)
            {
                var theme = new ControlTheme();
                theme.TargetType = typeof(DataValidationErrors);
                theme.Add(new Setter(TemplatedControl.TemplateProperty,
                    new FuncControlTemplate<DataValidationErrors>(BuildTemplate)));
                theme.Add(new Setter(DataValidationErrors.ErrorTemplateProperty, new DataTemplate()));
                return theme;
            }

            /// <summary>
            /// Builds one visual tree per templated control and registers its named parts in the
            /// given scope. The two named children are created in order and added to the DockPanel
            /// before they are configured.
            /// </summary>
            private static Control BuildTemplate(DataValidationErrors owner, INameScope scope)
            {
                var root = new DockPanel();
                root.BeginInit();
                // With LastChildFill the last child added takes the remaining space. The presenter
                // must therefore stay the last child, after the bottom-docked error area.
                root.SetValue(DockPanel.LastChildFillProperty, true, BindingPriority.Template);

                var inlineErrors = new ContentControl();
                inlineErrors.BeginInit();
                root.Children.Add(inlineErrors);
                inlineErrors.Name = "InlineDataValidationContentControl";
                // The registered name and the Name property must match so that lookups through the
                // scope find this control.
                scope.Register("InlineDataValidationContentControl", inlineErrors);
                inlineErrors.SetValue(Layoutable.MarginProperty, new Thickness(0d, 0d, 0d, 0d), BindingPriority.Template);
                // The compiled path has no explicit source, so it reads Errors from the
                // DataContext. The DataContext is bound below to the templated control's Owner, so
                // the content becomes the owner's errors.
                var errorsBinding = new CompiledBindingExtension(
                    new CompiledBindingPathBuilder()
                        .Property(DataValidationErrors.ErrorsProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor)
                        .Build());
                AvaloniaObjectExtensions.Bind(inlineErrors, ContentControl.ContentProperty, errorsBinding);
                // Each error collection is rendered with the ErrorTemplate of the templated
                // DataValidationErrors control.
                AvaloniaObjectExtensions.Bind(inlineErrors, ContentControl.ContentTemplateProperty,
                    new TemplateBinding(DataValidationErrors.ErrorTemplateProperty).ProvideValue());
                AvaloniaObjectExtensions.Bind(inlineErrors, StyledElement.DataContextProperty,
                    new TemplateBinding(DataValidationErrors.OwnerProperty).ProvideValue());
                // Docking at the bottom puts the error area below the presenter, which fills the
                // space left above it.
                inlineErrors.SetValue(DockPanel.DockProperty, Dock.Bottom, BindingPriority.Template);
                // The error area starts hidden at Template priority.
                inlineErrors.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);
                inlineErrors.EndInit();

                // The main presenter for the wrapped content, added second so LastChildFill gives
                // it the remaining space.
                var presenter = new ContentPresenter();
                presenter.BeginInit();
                root.Children.Add(presenter);
                presenter.Name = "PART_ContentPresenter";
                scope.Register("PART_ContentPresenter", presenter);
                // These template bindings forward padding, background, border thickness, content,
                // content template and corner radius from the templated control to the presenter.
                AvaloniaObjectExtensions.Bind(presenter, ContentPresenter.PaddingProperty,
                    new TemplateBinding(TemplatedControl.PaddingProperty).ProvideValue());
                AvaloniaObjectExtensions.Bind(presenter, ContentPresenter.BackgroundProperty,
                    new TemplateBinding(TemplatedControl.BackgroundProperty).ProvideValue());
                AvaloniaObjectExtensions.Bind(presenter, ContentPresenter.BorderThicknessProperty,
                    new TemplateBinding(TemplatedControl.BorderThicknessProperty).ProvideValue());
                AvaloniaObjectExtensions.Bind(presenter, ContentPresenter.ContentProperty,
                    new TemplateBinding(ContentControl.ContentProperty).ProvideValue());
                AvaloniaObjectExtensions.Bind(presenter, ContentPresenter.ContentTemplateProperty,
                    new TemplateBinding(ContentControl.ContentTemplateProperty).ProvideValue());
                AvaloniaObjectExtensions.Bind(presenter, ContentPresenter.CornerRadiusProperty,
                    new TemplateBinding(TemplatedControl.CornerRadiusProperty).ProvideValue());
                presenter.EndInit();

                root.EndInit();
                return root;
            }
        }

        private partial class XamlClosure_128
        {
            /// <summary>
            /// Builds a ComboBox ControlTheme whose BasedOn comes from a static resource lookup
            /// keyed by the ComboBox type, and replaces only the Template.
            /// </summary>
            public static object Build(IServiceProvider serviceProvider)
            {
                // The context carries the service provider and the resource dictionary's location
                // so that resource lookups and the deferred template can resolve against it.
                var context = new XamlIlContext.Context<ResourceDictionary>(serviceProvider, new object[] { os.ov.Singleton }, "avares://Customizer.Base/Styling/Resources.axaml");
                // A null service provider or one without a root object provider leaves RootObject
                // unset, because the null-conditional call yields null and the pattern does not
                // match.
                if (serviceProvider?.GetService(typeof(IRootObjectProvider)) is IRootObjectProvider rootProvider)
                    context.RootObject = (ResourceDictionary)rootProvider.RootObject;

                var theme = new ControlTheme();
                context.PushParent(theme);
                theme.TargetType = typeof(ComboBox);
                // The lookup runs with the theme already pushed as parent, so it resolves from the
                // theme's position in the context.
                theme.BasedOn = (ControlTheme)new StaticResourceExtension(typeof(ComboBox)).ProvideValue(context);

                var templateSetter = new Setter();
                context.PushParent(templateSetter);
                templateSetter.Property = TemplatedControl.TemplateProperty;
                var template = new ControlTemplate();
                context.PushParent(template);
                // Template content is deferred: XamlClosure_129.Build creates the controls later
                // with this context, rather than while the theme is built.
                template.Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(XamlClosure_129.Build, context);
                // Pops the template, then the setter, then the theme below, mirroring the push
                // order so the parent stack ends where it started.
                context.PopParent();
                templateSetter.Value = template;
                context.PopParent();
                theme.Add(templateSetter);
                context.PopParent();
                return theme;
            }
        }
    }
}
#pragma warning restore 1591
