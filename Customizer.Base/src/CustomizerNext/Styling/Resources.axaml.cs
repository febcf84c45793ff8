/*
 * Builds a control theme for the FluentAvalonia TabView and supplies helpers that assign a
 * ContentControl's Content or a StyledElement's Theme from either a binding or a plain value.
 * Build creates a context whose root is taken from the caller's service provider, then fills one
 * ControlTheme in order: its BasedOn theme, fixed setters, a setter with a dynamic-resource
 * padding, and a template setter. Markup extensions read the context's parent stack and target
 * property while they resolve, so every PushParent is matched by a PopParent and
 * ProvideTargetProperty is cleared after each use.
 */
namespace CompiledAvaloniaXaml
{
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public partial class os
    {
        private class XamlClosure_108
        {
            private class XamlClosure_109
            {
                private class DynamicSetters_110
                {
                    /// <summary>
                    /// Accepts a CompiledBindingExtension; if it is an IBinding the Content
                    /// property is bound, otherwise the object itself is stored as Content at the
                    /// given priority.
                    /// </summary>
                    public static void DynamicSetter_1(global::Avalonia.Controls.ContentControl target,global::Avalonia.Data.BindingPriority priority,global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension value)
                    {
                        global::Avalonia.Controls.ContentControl control = target;
                        global::Avalonia.Data.BindingPriority bindingPriority = priority;
                        global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension extension = value;
                        if (value is Avalonia.Data.IBinding) {
                            global::Avalonia.Data.IBinding binding = (Avalonia.Data.IBinding)extension;
                            // On the binding path the priority argument is not used, and Bind is
                            // given a null anchor.
                            global::Avalonia.AvaloniaObjectExtensions.Bind((global::Avalonia.AvaloniaObject)control, (Avalonia.AvaloniaProperty)(Avalonia.StyledProperty<object>)global::Avalonia.Controls.ContentControl.ContentProperty, (Avalonia.Data.IBinding)binding, (object)null);
                            return;
                        }
                        global::System.Object content = (global::System.Object)extension;
                        int priorityValue = (int)bindingPriority;
                        ((global::Avalonia.AvaloniaObject)control).SetValue<global::System.Object>((global::Avalonia.StyledProperty<object>)global::Avalonia.Controls.ContentControl.ContentProperty, (System.Object)content, (Avalonia.Data.BindingPriority)priorityValue);
                    }
                    
                    /// <summary>
                    /// Assigns Theme from an object of unknown type: a binding is bound, while a
                    /// ControlTheme or null is stored at the given priority.
                    /// </summary>
                    public static void DynamicSetter_2(global::Avalonia.StyledElement target,global::Avalonia.Data.BindingPriority priority,global::System.Object value)
                    {
                        global::Avalonia.StyledElement element = target;
                        global::Avalonia.Data.BindingPriority bindingPriority = priority;
                        global::System.Object themeValue = value;
                        if (value is Avalonia.Data.IBinding) {
                            global::Avalonia.Data.IBinding binding = (Avalonia.Data.IBinding)themeValue;
                            global::Avalonia.AvaloniaObjectExtensions.Bind((global::Avalonia.AvaloniaObject)element, (Avalonia.AvaloniaProperty)global::Avalonia.StyledElement.ThemeProperty, (Avalonia.Data.IBinding)binding, (object)null);
                        }
                        else if (themeValue is Avalonia.Styling.ControlTheme) {
                            global::Avalonia.Styling.ControlTheme theme = (global::Avalonia.Styling.ControlTheme)themeValue;
                            int priorityValue = (int)bindingPriority;
                            ((global::Avalonia.AvaloniaObject)element).SetValue<global::Avalonia.Styling.ControlTheme>(global::Avalonia.StyledElement.ThemeProperty, (Avalonia.Styling.ControlTheme)theme, (Avalonia.Data.BindingPriority)priorityValue);
                        }
                        else if (themeValue == null) {
                            global::Avalonia.Styling.ControlTheme theme = (global::Avalonia.Styling.ControlTheme)themeValue;
                            int priorityValue = (int)bindingPriority;
                            ((global::Avalonia.AvaloniaObject)element).SetValue<global::Avalonia.Styling.ControlTheme>(global::Avalonia.StyledElement.ThemeProperty, (Avalonia.Styling.ControlTheme)theme, (Avalonia.Data.BindingPriority)priorityValue);
                        }
                        else throw new global::System.InvalidCastException();
                    }
                }
            }
        }
        private partial class XamlClosure_111
        {
            public static global::System.Object Build(global::System.IServiceProvider prov)
            {
                // The context carries the caller's provider, a parent object array and the
                // resource's base URI, which the markup extensions below use to resolve keys.
                var instanceContext = new XamlIlContext.Context<global::Avalonia.Controls.ResourceDictionary>(prov, new object[] { os.ov.Singleton },"avares://Customizer.Base/Styling/Resources.axaml");
                // With no provider, or no IRootObjectProvider in it, RootObject is left unset. A
                // root that is not a ResourceDictionary makes the cast throw InvalidCastException.
                if (prov != null)
                {
                    object rootProvider = prov.GetService(typeof(global::Avalonia.Markup.Xaml.IRootObjectProvider));
                    if (rootProvider != null)
                    {
                        rootProvider = ((global::Avalonia.Markup.Xaml.IRootObjectProvider)rootProvider).RootObject;
                        instanceContext.RootObject = (global::Avalonia.Controls.ResourceDictionary)rootProvider;
                    }
                }
                var local_time_0 = new global::Avalonia.Styling.ControlTheme();
                var local_0 = ((global::Avalonia.Styling.ControlTheme)local_time_0);
                // The theme stays on the parent stack until the final PopParent, so every
                // extension resolved below sees it as an ancestor.
                instanceContext.PushParent(local_0);
                ((global::Avalonia.Styling.ControlTheme)local_0).TargetType = typeof(global::FluentAvalonia.UI.Controls.TabView);
                var local_1 = ((global::Avalonia.Styling.ControlTheme)local_0);
                {
                    var local_2 = ((global::Avalonia.Styling.ControlTheme)local_0);
                    // The target property is set only for the duration of ProvideValue and cleared
                    // right after, so a later extension never sees a stale target.
                    instanceContext.ProvideTargetProperty = XamlIlHelpers.dzt();
                    // The static resource is looked up by the TabView Type used as a key, once at
                    // build time. Its result must be a ControlTheme, or the cast to BasedOn
                    // throws.
                    var local_expr_2 = (global::System.Object)(new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension((object)typeof(global::FluentAvalonia.UI.Controls.TabView))).ProvideValue(instanceContext);
                    instanceContext.ProvideTargetProperty = null;
                    // Property setter
                    ((global::Avalonia.Styling.ControlTheme)local_2).BasedOn = (global::Avalonia.Styling.ControlTheme)local_expr_2;
                }
                {
                    // Add
                    var instance = (global::Avalonia.Styling.StyleBase)(local_1);
                    // Setters holding literal values are built in place without touching the
                    // parent stack, because nothing in them needs to resolve against the context.
                    var setter = (global::Avalonia.Styling.SetterBase)(new global::Avalonia.Styling.Setter()
                    {
                        Property = global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty,
                        Value = (global::System.Object)(global::Avalonia.Layout.VerticalAlignment.Top)
                    });
                    instance.Add(setter);
                }
                {
                    var local_2 = (global::Avalonia.Styling.ControlTheme)(local_1);
                    var local_3 = new global::Avalonia.Styling.Setter();
                    // The setter is pushed so the dynamic-resource extension resolves with this
                    // setter as its nearest parent. It is added to the theme only after it is
                    // popped.
                    instanceContext.PushParent(local_3);
                    // Setter
                    {
                        var instance = (global::Avalonia.Styling.Setter)(local_3);
                        instance.Property = global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty;
                        instanceContext.ProvideTargetProperty = XamlIlHelpers.dzn();
                        // A dynamic resource stays linked to the "TabViewHeaderPadding" key, so
                        // the padding follows later changes to that resource instead of being
                        // fixed at build time.
                        var local_expr_0 = (global::System.Object)(new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension((object)"TabViewHeaderPadding")).ProvideValue(instanceContext);
                        instanceContext.ProvideTargetProperty = null;
                        // Property setter
                        ((global::Avalonia.Styling.Setter)instance).Value = (global::System.Object)local_expr_0;
                    }
                    instanceContext.PopParent();
                    {
                        // Add
                        var instance = (global::Avalonia.Styling.StyleBase)(local_2);
                        var setter = (global::Avalonia.Styling.SetterBase)(local_3);
                        instance.Add(setter);
                    }
                }
                {
                    // Add
                    var instance = (global::Avalonia.Styling.StyleBase)(local_1);
                    var setter = (global::Avalonia.Styling.SetterBase)(new global::Avalonia.Styling.Setter()
                    {
                        // Setting IsTabStop to false keeps the TabView control itself out of
                        // keyboard tab navigation.
                        Property = global::Avalonia.Input.KeyboardNavigation.IsTabStopProperty,
                        Value = (global::System.Object)(false)
                    });
                    instance.Add(setter);
                }
                {
                    // Add
                    var instance = (global::Avalonia.Styling.StyleBase)(local_1);
                    var setter = (global::Avalonia.Styling.SetterBase)(new global::Avalonia.Styling.Setter()
                    {
                        Property = global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty,
                        Value = (global::System.Object)(new global::Avalonia.Media.Immutable.ImmutableSolidColorBrush(global::Avalonia.Media.Color.FromUInt32(16777215)))
                    });
                    instance.Add(setter);
                }
                {
                    var local_2 = (global::Avalonia.Styling.ControlTheme)(local_1);
                    var local_3 = new global::Avalonia.Styling.Setter();
                    instanceContext.PushParent(local_3);
                    // Setter
                    {
                        var instance = (global::Avalonia.Styling.Setter)(local_3);
                        instance.Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty;
                        // The template object is pushed while its content is assigned, so the
                        // deferred factory's captured context includes the template among its
                        // parents.
                        var local_expr_0 = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate();
                        instanceContext.PushParent(local_expr_0);
                        // Content is a factory rather than a built tree: each time the template is
                        // applied, XamlClosure_112.Build runs with this context as its parent
                        // provider and creates a new visual tree for that control.
                        local_expr_0.Content = (global::System.Object)(global::System.Func<global::System.IServiceProvider, global::System.Object>)global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>(new global::System.Func<global::System.IServiceProvider, global::System.Object>(XamlClosure_112.Build), (global::System.IServiceProvider)instanceContext);
                        instanceContext.PopParent();
                        // Property setter
                        ((global::Avalonia.Styling.Setter)instance).Value = (global::System.Object)local_expr_0;
                    }
                    // This pops the setter pushed above; the template itself was already popped
                    // right after its content was set.
                    instanceContext.PopParent();
                    {
                        // Add
                        var instance = (global::Avalonia.Styling.StyleBase)(local_2);
                        var setter = (global::Avalonia.Styling.SetterBase)(local_3);
                        instance.Add(setter);
                    }
                }
                // This pops the theme pushed at the start, so the parent stack ends the way it
                // began.
                instanceContext.PopParent();
                // local_time_0, local_0 and local_1 refer to the same ControlTheme, so the object
                // returned is the one all the setters were added to.
                return local_time_0;
            }
        }
    }
}
