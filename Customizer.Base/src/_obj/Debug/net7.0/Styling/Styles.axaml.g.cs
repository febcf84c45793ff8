namespace CompiledAvaloniaXaml {
    using System;
    using Avalonia;
    using Avalonia.Controls;
    using Avalonia.Data;
    using Avalonia.Diagnostics;
    using Avalonia.Markup.Xaml;
    using Avalonia.Metadata;
    using Avalonia.Platform;
    using Avalonia.Styling;
    
    
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    public partial class os {
        private partial class XamlClosure_259 {
            
            private partial class XamlClosure_260 {
                private class DynamicSetters_261 {
                    
                    public static void DynamicSetter_1(global::Avalonia.Controls.Presenters.ContentPresenter instance,
                                global::Avalonia.Data.BindingPriority priority,
                                global::Avalonia.Data.IBinding value) {
                        if ((value != null)) {
                            ((global::Avalonia.AvaloniaObject)(instance)).Bind(global::Avalonia.Controls.Presenters.ContentPresenter.ContentProperty, value, null);
                            return;
                        }
                        ((global::Avalonia.AvaloniaObject)(instance)).SetValue<object>(global::Avalonia.Controls.Presenters.ContentPresenter.ContentProperty, value, priority);
                    }
                    
                    public static void DynamicSetter_2(global::Avalonia.Controls.Primitives.Popup instance,
                                global::Avalonia.Data.BindingPriority priority,
                                object value) {
                        if ((value is global::Avalonia.Data.IBinding)) {
                            ((global::Avalonia.AvaloniaObject)(instance)).Bind(global::Avalonia.Controls.Primitives.Popup.PlacementTargetProperty, ((global::Avalonia.Data.IBinding)(value)), null);
                            return;
                        }
                        if ((value is global::Avalonia.Controls.Control)) {
                            ((global::Avalonia.AvaloniaObject)(instance)).SetValue<global::Avalonia.Controls.Control>(global::Avalonia.Controls.Primitives.Popup.PlacementTargetProperty, ((global::Avalonia.Controls.Control)(value)), priority);
                            return;
                        }
                        if ((value == null)) {
                            ((global::Avalonia.AvaloniaObject)(instance)).SetValue<global::Avalonia.Controls.Control>(global::Avalonia.Controls.Primitives.Popup.PlacementTargetProperty, ((global::Avalonia.Controls.Control)(value)), priority);
                            return;
                        }
                        throw new global::System.InvalidCastException();
                    }
                }
            }
        }
        
        private class XamlClosure_262 {
            public static object Build(global::System.IServiceProvider prov) {
                var ctx = new global::XamlIlContext.Context<global::Avalonia.Styling.Styles>(prov, new object[] {
                            ((object)(global::CompiledAvaloniaXaml.os.ow.Singleton))}, "avares://Customizer.Base/Styling/Styles.axaml");
                if ((prov != null)) {
                    object rootProvider = prov.GetService(typeof(global::Avalonia.Markup.Xaml.IRootObjectProvider));
                    if ((rootProvider != null)) {
                        rootProvider = ((global::Avalonia.Markup.Xaml.IRootObjectProvider)(rootProvider)).RootObject;
                        ctx.RootObject = ((global::Avalonia.Styling.Styles)(rootProvider));
                    }
                }
                global::Avalonia.Styling.ControlTheme __x1 = new global::Avalonia.Styling.ControlTheme();
                global::Avalonia.Styling.ControlTheme __x2 = __x1;
                ctx.PushParent(__x2);
                __x2.TargetType = typeof(global::Avalonia.Controls.ComboBox);
                global::Avalonia.Styling.ControlTheme __x3 = __x2;
                global::Avalonia.Styling.ControlTheme __x4 = __x2;
                global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension __x5 = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension((object)(typeof(global::Avalonia.Controls.ComboBox)));
                global::XamlIlContext.Context<Avalonia.Styling.Styles> __x7 = ctx;
                ctx.ProvideTargetProperty = global::XamlIlHelpers.dzt();
                var __x8 = ((object)(__x5.ProvideValue(((global::System.IServiceProvider)(__x7)))));
                ctx.ProvideTargetProperty = null;
                __x4.BasedOn = ((global::Avalonia.Styling.ControlTheme)(__x8));
                global::Avalonia.Styling.ControlTheme __x9 = __x3;
                global::Avalonia.Styling.Setter __x10 = new global::Avalonia.Styling.Setter();
                global::Avalonia.Styling.Setter setter = __x10;
                ctx.PushParent(setter);
                setter.Property = ((global::Avalonia.AvaloniaProperty)(global::Avalonia.Layout.Layoutable.MinWidthProperty));
                global::Avalonia.Styling.Setter __x11 = setter;
                global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension __x12 = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension((object)("EventActionItemMinWidth"));
                global::XamlIlContext.Context<Avalonia.Styling.Styles> __x14 = ctx;
                ctx.ProvideTargetProperty = global::XamlIlHelpers.dzn();
                var __x15 = ((global::Avalonia.Data.IBinding)(__x12.ProvideValue(((global::System.IServiceProvider)(__x14)))));
                ctx.ProvideTargetProperty = null;
                __x11.Value = ((object)(__x15));
                ctx.PopParent();
                __x9.Add(((global::Avalonia.Styling.SetterBase)(__x10)));
                global::Avalonia.Styling.ControlTheme __x16 = __x3;
                global::Avalonia.Styling.Setter __x17 = new global::Avalonia.Styling.Setter();
                setter = __x17;
                ctx.PushParent(setter);
                setter.Property = ((global::Avalonia.AvaloniaProperty)(global::Avalonia.Layout.Layoutable.MaxWidthProperty));
                global::Avalonia.Styling.Setter __x18 = setter;
                global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension __x19 = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension((object)("EventActionItemMaxWidth"));
                global::XamlIlContext.Context<Avalonia.Styling.Styles> __x21 = ctx;
                ctx.ProvideTargetProperty = global::XamlIlHelpers.dzn();
                var __x22 = ((global::Avalonia.Data.IBinding)(__x19.ProvideValue(((global::System.IServiceProvider)(__x21)))));
                ctx.ProvideTargetProperty = null;
                __x18.Value = ((object)(__x22));
                ctx.PopParent();
                __x16.Add(((global::Avalonia.Styling.SetterBase)(__x17)));
                __x3.Add(((global::Avalonia.Styling.SetterBase)(new global::Avalonia.Styling.Setter() {
                            Property = ((global::Avalonia.AvaloniaProperty)(global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty)),
                            Value = ((object)(global::Avalonia.Layout.HorizontalAlignment.Stretch))})));
                __x3.Add(((global::Avalonia.Styling.SetterBase)(new global::Avalonia.Styling.Setter() {
                            Property = ((global::Avalonia.AvaloniaProperty)(global::Avalonia.Controls.ComboBox.HorizontalContentAlignmentProperty)),
                            Value = ((object)(global::Avalonia.Layout.HorizontalAlignment.Stretch))})));
                __x3.Add(((global::Avalonia.Styling.SetterBase)(new global::Avalonia.Styling.Setter() {
                            Property = ((global::Avalonia.AvaloniaProperty)(global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty)),
                            Value = ((object)(global::Avalonia.Layout.VerticalAlignment.Stretch))})));
                __x3.Add(((global::Avalonia.Styling.SetterBase)(new global::Avalonia.Styling.Setter() {
                            Property = ((global::Avalonia.AvaloniaProperty)(global::Avalonia.Controls.ComboBox.VerticalContentAlignmentProperty)),
                            Value = ((object)(global::Avalonia.Layout.VerticalAlignment.Center))})));
                __x3.Add(((global::Avalonia.Styling.SetterBase)(new global::Avalonia.Styling.Setter() {
                            Property = ((global::Avalonia.AvaloniaProperty)(global::Avalonia.Controls.ItemsControl.ItemTemplateProperty)),
                            Value = ((object)(new global::Avalonia.Markup.Xaml.Templates.DataTemplate() {
                                        DataType = typeof(string),
                                        Content = ((global::System.Func<System.IServiceProvider, object>)(global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>(((global::System.Func<System.IServiceProvider, object>)(global::CompiledAvaloniaXaml.os.XamlClosure_262.XamlClosure_263.Build)), ctx)))}))})));
                ctx.PopParent();
                return __x1;
            }
            
            private class XamlClosure_263 {
                public static object Build(global::System.IServiceProvider prov) {
                    var ctx = new global::XamlIlContext.Context<global::Avalonia.Styling.Styles>(prov, new object[] {
                                ((object)(global::CompiledAvaloniaXaml.os.ow.Singleton))}, "avares://Customizer.Base/Styling/Styles.axaml");
                    if ((prov != null)) {
                        object rootProvider = prov.GetService(typeof(global::Avalonia.Markup.Xaml.IRootObjectProvider));
                        if ((rootProvider != null)) {
                            rootProvider = ((global::Avalonia.Markup.Xaml.IRootObjectProvider)(rootProvider)).RootObject;
                            ctx.RootObject = ((global::Avalonia.Styling.Styles)(rootProvider));
                        }
                    }
                    ctx.IntermediateRoot = new global::Avalonia.Controls.TextBlock();
                    var __x23 = ((global::System.ComponentModel.ISupportInitialize)(ctx.IntermediateRoot));
                    __x23.BeginInit();
                    ((global::Avalonia.Controls.TextBlock)(ctx.IntermediateRoot)).TextWrapping = global::Avalonia.Media.TextWrapping.NoWrap;
                    ((global::Avalonia.Controls.TextBlock)(ctx.IntermediateRoot)).TextTrimming = global::Avalonia.Media.TextTrimming.CharacterEllipsis;
                    __x23.EndInit();
                    return ((global::Avalonia.Controls.TextBlock)(ctx.IntermediateRoot));
                }
            }
        }
        
        private class XamlClosure_264 {
            public static object Build(global::System.IServiceProvider prov) {
                var ctx = new global::XamlIlContext.Context<global::Avalonia.Styling.Styles>(prov, new object[] {
                            ((object)(global::CompiledAvaloniaXaml.os.ow.Singleton))}, "avares://Customizer.Base/Styling/Styles.axaml");
                if ((prov != null)) {
                    object rootProvider = prov.GetService(typeof(global::Avalonia.Markup.Xaml.IRootObjectProvider));
                    if ((rootProvider != null)) {
                        rootProvider = ((global::Avalonia.Markup.Xaml.IRootObjectProvider)(rootProvider)).RootObject;
                        ctx.RootObject = ((global::Avalonia.Styling.Styles)(rootProvider));
                    }
                }
                global::Avalonia.Styling.ControlTheme __x24 = new global::Avalonia.Styling.ControlTheme();
                global::Avalonia.Styling.ControlTheme __x25 = __x24;
                ctx.PushParent(__x25);
                __x25.TargetType = typeof(global::Customizer.Components.EditableComboBox);
                global::Avalonia.Styling.ControlTheme __x26 = __x25;
                global::Avalonia.Styling.ControlTheme __x27 = __x25;
                global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension __x28 = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension((object)(typeof(global::FluentAvalonia.UI.Controls.FAComboBox)));
                global::XamlIlContext.Context<Avalonia.Styling.Styles> __x30 = ctx;
                ctx.ProvideTargetProperty = global::XamlIlHelpers.dzt();
                var __x31 = ((object)(__x28.ProvideValue(((global::System.IServiceProvider)(__x30)))));
                ctx.ProvideTargetProperty = null;
                __x27.BasedOn = ((global::Avalonia.Styling.ControlTheme)(__x31));
                ctx.PopParent();
                return __x24;
            }
        }
    }
}
