using System;
using System.Linq;
using System.Net.Http;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Styling;
using Splat;

#pragma warning disable 1591
namespace CompiledAvaloniaXaml {
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    public partial class os {
        private partial class XamlClosure_239 {
            public static object Build(global::System.IServiceProvider prov)
            {
                var context = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(prov, new object[] { os.ow.Singleton }, "avares://Customizer.Base/Styling/Styles.axaml");
                if (prov != null)
                {
                    var rootProvider = prov.GetService(typeof(global::Avalonia.Markup.Xaml.IRootObjectProvider)) as global::Avalonia.Markup.Xaml.IRootObjectProvider;
                    if (rootProvider != null)
                    {
                        context.RootObject = (global::Avalonia.Styling.Styles)rootProvider.RootObject;
                    }
                }

                var obj = new global::Avalonia.Styling.ControlTheme();
                context.PushParent(obj);
                try
                {
                    obj.BasedOn = (global::Avalonia.Styling.ControlTheme)new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension(typeof(global::FluentAvalonia.UI.Controls.TabViewItem)).ProvideValue((global::System.IServiceProvider)context);
                    obj.TargetType = typeof(global::FluentAvalonia.UI.Controls.TabViewItem);

                    var obj1 = new global::Avalonia.Styling.Setter();
                    context.PushParent(obj1);
                    try
                    {
                        obj1.Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty;
                        var template = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate();
                        context.PushParent(template);
                        try
                        {
                            template.Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>(
                                new global::System.Func<global::System.IServiceProvider, object>(XamlClosure_240.Build),
                                (global::System.IServiceProvider)context);
                        }
                        finally { context.PopParent(); }
                        obj1.Value = template;
                    }
                    finally { context.PopParent(); }
                    obj.Add(obj1);

                    var obj2 = new global::Avalonia.Styling.Style();
                    context.PushParent(obj2);
                    try
                    {
                        obj2.Selector = global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), ":selected");

                        var obj3 = new global::Avalonia.Styling.Style();
                        context.PushParent(obj3);
                        try
                        {
                            obj3.Selector = global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Nesting(null)), typeof(global::Avalonia.Controls.Shapes.Path)), "SelectedBackgroundPath");

                            obj3.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Visual.IsVisibleProperty, Value = true });

                            var obj5 = new global::Avalonia.Styling.Setter();
                            context.PushParent(obj5);
                            try
                            {
                                obj5.Property = global::Avalonia.Controls.Shapes.Shape.FillProperty;
                                obj5.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("TabViewItemHeaderBackgroundSelected").ProvideValue((global::System.IServiceProvider)context);
                            }
                            finally { context.PopParent(); }
                            obj3.Add(obj5);
                        }
                        finally { context.PopParent(); }
                        obj2.Add(obj3);

                        var obj6 = new global::Avalonia.Styling.Style();
                        context.PushParent(obj6);
                        try
                        {
                            obj6.Selector = global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Nesting(null)), typeof(global::Avalonia.Controls.Border)), "TabContainerBorder");

                            var obj7 = new global::Avalonia.Styling.Setter();
                            context.PushParent(obj7);
                            try
                            {
                                obj7.Property = global::Avalonia.Layout.Layoutable.MarginProperty;
                                obj7.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("TabViewSelectedItemHeaderMargin").ProvideValue((global::System.IServiceProvider)context);
                            }
                            finally { context.PopParent(); }
                            obj6.Add(obj7);

                            var obj8 = new global::Avalonia.Styling.Setter();
                            context.PushParent(obj8);
                            try
                            {
                                obj8.Property = global::Avalonia.Controls.Border.BorderBrushProperty;
                                obj8.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("TabViewSelectedItemBorderBrush").ProvideValue((global::System.IServiceProvider)context);
                            }
                            finally { context.PopParent(); }
                            obj6.Add(obj8);

                            var obj9 = new global::Avalonia.Styling.Setter();
                            context.PushParent(obj9);
                            try
                            {
                                obj9.Property = global::Avalonia.Controls.Border.BorderThicknessProperty;
                                obj9.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("TabViewSelectedItemBorderThickness").ProvideValue((global::System.IServiceProvider)context);
                            }
                            finally { context.PopParent(); }
                            obj6.Add(obj9);

                            var obj10 = new global::Avalonia.Styling.Setter();
                            context.PushParent(obj10);
                            try
                            {
                                obj10.Property = global::Avalonia.Controls.Decorator.PaddingProperty;
                                obj10.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("TabViewSelectedItemHeaderPadding").ProvideValue((global::System.IServiceProvider)context);
                            }
                            finally { context.PopParent(); }
                            obj6.Add(obj10);

                            var obj11 = new global::Avalonia.Styling.Setter();
                            context.PushParent(obj11);
                            try
                            {
                                obj11.Property = global::Avalonia.Controls.Border.BackgroundProperty;
                                obj11.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("TabViewItemHeaderBackgroundSelected").ProvideValue((global::System.IServiceProvider)context);
                            }
                            finally { context.PopParent(); }
                            obj6.Add(obj11);
                        }
                        finally { context.PopParent(); }
                        obj2.Add(obj6);
                    }
                    finally { context.PopParent(); }
                    obj.Add(obj2);
                }
                finally { context.PopParent(); }
                return obj;
            }
        }
    }
}
#pragma warning restore 1591
