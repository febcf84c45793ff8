#pragma warning disable CS1591
namespace CompiledAvaloniaXaml
{
    #pragma warning disable CA1001, CS0169, CS0414, CS0649
    public partial class @os
    {
        partial class XamlClosure_265
        {
            class XamlClosure_266
            {
                public static object Build(global::System.IServiceProvider prov)
                {
                    var __context = new global::CompiledAvaloniaXaml.XamlIlContext.Context<global::Avalonia.Styling.Styles>(prov, new object[]{@os.@ow.@Singleton}, @"avares://Customizer.Base/Styling/Styles.axaml");
                    global::System.Object __parent;
                    {
                        var __service = prov?.GetService(typeof(global::Avalonia.Markup.Xaml.IRootObjectProvider)) as global::Avalonia.Markup.Xaml.IRootObjectProvider;
                        if(__service != null)
                        {
                            __parent = __service.RootObject;
                            __context.RootObject = (global::Avalonia.Styling.Styles)__parent;
                        }
                    }
                    __context.IntermediateRoot = new global::Avalonia.Controls.Border();
                    var __intermediateRoot = (global::Avalonia.Controls.Border)__context.IntermediateRoot;
                    ((global::System.ComponentModel.ISupportInitialize)__intermediateRoot).BeginInit();
                    var __assets___styling_styles_axaml161_5 = __intermediateRoot;
                    __context.PushParent((global::Avalonia.Controls.Border)__assets___styling_styles_axaml161_5);
                    __parent = (global::Avalonia.Controls.Border)__assets___styling_styles_axaml161_5;
                    var __assets___styling_styles_axaml161_5n = __assets___styling_styles_axaml161_5;
                    ((global::Avalonia.StyledElement)__assets___styling_styles_axaml161_5).Name = "OuterAccountBorder";
                    {
                        var __item = (global::Avalonia.Controls.Border)__assets___styling_styles_axaml161_5n;
                        __context.AvaloniaNameScope.Register("OuterAccountBorder", __item);
                    }
                    global::Avalonia.AvaloniaObjectExtensions.Bind((global::Avalonia.AvaloniaObject)__assets___styling_styles_axaml161_5, global::Avalonia.Controls.Border.BackgroundProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue());
                    var __assets___styling_styles_axaml161_5a = __assets___styling_styles_axaml161_5;
                    var __assets___styling_styles_axaml165_9 = new global::Avalonia.Controls.Grid();
                    var __assets___styling_styles_axaml165_9n = __assets___styling_styles_axaml165_9;
                    ((global::System.ComponentModel.ISupportInitialize)__assets___styling_styles_axaml165_9).BeginInit();
                    __assets___styling_styles_axaml161_5a.Child = __assets___styling_styles_axaml165_9n;
                    var __assets___styling_styles_axaml167_13 = __assets___styling_styles_axaml165_9;
                    var __assets___styling_styles_axaml167_13nn = __assets___styling_styles_axaml167_13;
                    __context.PushParent((global::Avalonia.Controls.Grid)__assets___styling_styles_axaml167_13);
                    __parent = (global::Avalonia.Controls.Grid)__assets___styling_styles_axaml167_13;
                    var __assets___styling_styles_axaml167_13n = __assets___styling_styles_axaml167_13nn;
                    ((global::Avalonia.AvaloniaObject)__assets___styling_styles_axaml167_13n).SetValue(global::Avalonia.Layout.Layoutable.UseLayoutRoundingProperty, 
                    (global::System.Boolean)global::System.Boolean.Parse("False")
                    , global::Avalonia.Data.BindingPriority.Template);
                    var __avares_pfx_265_0 = __assets___styling_styles_axaml167_13n;
                    var __avares_pfx_265_1 = __avares_pfx_265_0.Children;
                    var __assets___styling_styles_axaml168_17 = new global::Avalonia.Controls.Border();
                    var __assets___styling_styles_axaml168_17n = __assets___styling_styles_axaml168_17;
                    ((global::System.ComponentModel.ISupportInitialize)__assets___styling_styles_axaml168_17).BeginInit();
                    __avares_pfx_265_1.Add(__assets___styling_styles_axaml168_17n);
                    var __assets___styling_styles_axaml168_17a = __assets___styling_styles_axaml168_17;
                    __context.PushParent((global::Avalonia.Controls.Border)__assets___styling_styles_axaml168_17a);
                    __parent = (global::Avalonia.Controls.Border)__assets___styling_styles_axaml168_17a;
                    ((global::Avalonia.AvaloniaObject)__assets___styling_styles_axaml168_17n).SetValue(global::Avalonia.Controls.Border.CornerRadiusProperty, 
                    global::Avalonia.CornerRadius.Parse("25")
                    , global::Avalonia.Data.BindingPriority.Template);
                    __context.ProvideTargetProperty = global::Avalonia.Controls.Border.BackgroundProperty;
                    var __provided_265_0 = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("AccentButtonBackground").ProvideValue((global::System.IServiceProvider)__context);
                    __context.ProvideTargetProperty = null;
                    global::Avalonia.AvaloniaObjectExtensions.Bind((global::Avalonia.AvaloniaObject)__assets___styling_styles_axaml168_17a, global::Avalonia.Controls.Border.BackgroundProperty, __provided_265_0, null);
                    ((global::Avalonia.StyledElement)__assets___styling_styles_axaml168_17n).Name = "InnerAccountBorder";
                    {
                        var __item = (global::Avalonia.Controls.Border)__assets___styling_styles_axaml168_17n;
                        __context.AvaloniaNameScope.Register("InnerAccountBorder", __item);
                    }
                    ((global::Avalonia.AvaloniaObject)__assets___styling_styles_axaml168_17n).SetValue(global::Avalonia.Layout.Layoutable.UseLayoutRoundingProperty, 
                    (global::System.Boolean)global::System.Boolean.Parse("False")
                    , global::Avalonia.Data.BindingPriority.Template);
                    ((global::Avalonia.AvaloniaObject)__assets___styling_styles_axaml168_17n).SetValue(global::Avalonia.Layout.Layoutable.WidthProperty, 
                    (global::System.Double)global::System.Double.Parse("21")
                    , global::Avalonia.Data.BindingPriority.Template);
                    ((global::Avalonia.AvaloniaObject)__assets___styling_styles_axaml168_17n).SetValue(global::Avalonia.Layout.Layoutable.HeightProperty, 
                    (global::System.Double)global::System.Double.Parse("21")
                    , global::Avalonia.Data.BindingPriority.Template);
                    __context.PopParent();
                    ((global::System.ComponentModel.ISupportInitialize)__assets___styling_styles_axaml168_17).EndInit();
                    var __avares_pfx_265_2 = __assets___styling_styles_axaml167_13n;
                    var __avares_pfx_265_3 = __avares_pfx_265_2.Children;
                    var __assets___styling_styles_axaml184_17 = new global::Avalonia.Controls.Viewbox();
                    var __assets___styling_styles_axaml184_17n = __assets___styling_styles_axaml184_17;
                    ((global::System.ComponentModel.ISupportInitialize)__assets___styling_styles_axaml184_17).BeginInit();
                    __avares_pfx_265_3.Add(__assets___styling_styles_axaml184_17n);
                    var __assets___styling_styles_axaml184_17a = __assets___styling_styles_axaml184_17;
                    __context.PushParent((global::Avalonia.Controls.Viewbox)__assets___styling_styles_axaml184_17a);
                    __parent = (global::Avalonia.Controls.Viewbox)__assets___styling_styles_axaml184_17a;
                    global::Avalonia.AvaloniaObjectExtensions.Bind((global::Avalonia.AvaloniaObject)__assets___styling_styles_axaml184_17a, global::Avalonia.Layout.Layoutable.WidthProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.FontSizeProperty).ProvideValue());
                    global::Avalonia.AvaloniaObjectExtensions.Bind((global::Avalonia.AvaloniaObject)__assets___styling_styles_axaml184_17a, global::Avalonia.Layout.Layoutable.HeightProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.FontSizeProperty).ProvideValue());
                    var __assets___styling_styles_axaml189_21 = new global::FluentAvalonia.UI.Controls.FontIcon();
                    var __assets___styling_styles_axaml189_21n = __assets___styling_styles_axaml189_21;
                    ((global::System.ComponentModel.ISupportInitialize)__assets___styling_styles_axaml189_21).BeginInit();
                    __assets___styling_styles_axaml184_17n.Child = __assets___styling_styles_axaml189_21n;
                    var __assets___styling_styles_axaml189_21a = __assets___styling_styles_axaml189_21;
                    __context.PushParent((global::FluentAvalonia.UI.Controls.FontIcon)__assets___styling_styles_axaml189_21a);
                    __parent = (global::FluentAvalonia.UI.Controls.FontIcon)__assets___styling_styles_axaml189_21a;
                    ((global::Avalonia.StyledElement)__assets___styling_styles_axaml189_21n).Name = "ButtonIcon";
                    {
                        var __item = (global::FluentAvalonia.UI.Controls.FontIcon)__assets___styling_styles_axaml189_21n;
                        __context.AvaloniaNameScope.Register("ButtonIcon", __item);
                    }
                    __context.ProvideTargetProperty = global::FluentAvalonia.UI.Controls.FontIcon.FontFamilyProperty;
                    var __provided_265_1 = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("SymbolThemeFontFamily").ProvideValue((global::System.IServiceProvider)__context);
                    __context.ProvideTargetProperty = null;
                    DynamicSetters_267.DynamicSetter_1(__assets___styling_styles_axaml189_21n, global::Avalonia.Data.BindingPriority.Template, __provided_265_1);
                    __context.ProvideTargetProperty = global::FluentAvalonia.UI.Controls.FAIconElement.ForegroundProperty;
                    var __provided_265_2 = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("AccentButtonForeground").ProvideValue((global::System.IServiceProvider)__context);
                    __context.ProvideTargetProperty = null;
                    global::Avalonia.AvaloniaObjectExtensions.Bind((global::Avalonia.AvaloniaObject)__assets___styling_styles_axaml189_21a, global::FluentAvalonia.UI.Controls.FAIconElement.ForegroundProperty, __provided_265_2, null);
                    global::Avalonia.AvaloniaObjectExtensions.Bind((global::Avalonia.AvaloniaObject)__assets___styling_styles_axaml189_21n, global::FluentAvalonia.UI.Controls.FontIcon.GlyphProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.ContentProperty).ProvideValue());
                    __context.PopParent();
                    ((global::System.ComponentModel.ISupportInitialize)__assets___styling_styles_axaml189_21).EndInit();
                    __context.PopParent();
                    ((global::System.ComponentModel.ISupportInitialize)__assets___styling_styles_axaml184_17).EndInit();
                    __context.PopParent();
                    ((global::System.ComponentModel.ISupportInitialize)__assets___styling_styles_axaml167_13).EndInit();
                    __context.PopParent();
                    ((global::System.ComponentModel.ISupportInitialize)__assets___styling_styles_axaml161_5).EndInit();
                    return __intermediateRoot;
                }
                class DynamicSetters_267
                {
                    public static void DynamicSetter_1 ( global::FluentAvalonia.UI.Controls.FontIcon target, global::Avalonia.Data.BindingPriority priority, object value )
                    {
                        if ( value is global::Avalonia.Data.IBinding)
                            global::Avalonia.AvaloniaObjectExtensions.Bind((global::Avalonia.AvaloniaObject)target, global::FluentAvalonia.UI.Controls.FontIcon.FontFamilyProperty, (global::Avalonia.Data.IBinding)value);
                        else if ( value is global::Avalonia.Media.FontFamily typedValue)
                            ((global::Avalonia.AvaloniaObject)target).SetValue(global::FluentAvalonia.UI.Controls.FontIcon.FontFamilyProperty, typedValue, priority);
                        else if ( value == null )
                            ((global::Avalonia.AvaloniaObject)target).SetValue(global::FluentAvalonia.UI.Controls.FontIcon.FontFamilyProperty, (global::Avalonia.Media.FontFamily)value, priority);
                        else
                            throw new global::System.InvalidCastException();
                    }
                }
            }
        }
        partial class XamlClosure_268
        {
            public static object Build(global::System.IServiceProvider prov)
            {
                var __context = new global::CompiledAvaloniaXaml.XamlIlContext.Context<global::Avalonia.Styling.Styles>(prov, new object[]{@os.@ow.@Singleton}, @"avares://Customizer.Base/Styling/Styles.axaml");
                global::System.Object __parent;
                {
                    var __service = prov?.GetService(typeof(global::Avalonia.Markup.Xaml.IRootObjectProvider)) as global::Avalonia.Markup.Xaml.IRootObjectProvider;
                    if(__service != null)
                    {
                        __parent = __service.RootObject;
                        __context.RootObject = (global::Avalonia.Styling.Styles)__parent;
                    }
                }
                var __assets___styling_styles_axaml295_6 = new global::Avalonia.Styling.ControlTheme();
                var __assets___styling_styles_axaml295_6n = __assets___styling_styles_axaml295_6;
                __context.PushParent((global::Avalonia.Styling.ControlTheme)__assets___styling_styles_axaml295_6);
                __parent = (global::Avalonia.Styling.ControlTheme)__assets___styling_styles_axaml295_6;
                var __assets___styling_styles_axaml295_6nn = __assets___styling_styles_axaml295_6n;
                __assets___styling_styles_axaml295_6n.TargetType = typeof(global::Avalonia.Controls.Button);
                var __avares_pfx_268_0 = __assets___styling_styles_axaml295_6nn;
                var __assets___styling_styles_axaml296_10 = new global::Avalonia.Styling.Setter();
                var __assets___styling_styles_axaml296_10n = __assets___styling_styles_axaml296_10;
                __avares_pfx_268_0.Add(__assets___styling_styles_axaml296_10n);
                __context.PushParent((global::Avalonia.Styling.Setter)__assets___styling_styles_axaml296_10);
                __parent = (global::Avalonia.Styling.Setter)__assets___styling_styles_axaml296_10;
                __assets___styling_styles_axaml296_10n.Property = global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty;
                __assets___styling_styles_axaml296_10n.Value = new global::Avalonia.Media.Immutable.ImmutableSolidColorBrush((global::System.UInt32)global::System.UInt32.Parse("16777215"));
                __context.PopParent();
                var __assets___styling_styles_axaml295_6a = __assets___styling_styles_axaml295_6n;
                var __assets___styling_styles_axaml298_10 = new global::Avalonia.Styling.Setter();
                var __assets___styling_styles_axaml298_10n = __assets___styling_styles_axaml298_10;
                __assets___styling_styles_axaml295_6a.Add(__assets___styling_styles_axaml298_10n);
                __context.PushParent((global::Avalonia.Styling.Setter)__assets___styling_styles_axaml298_10);
                __parent = (global::Avalonia.Styling.Setter)__assets___styling_styles_axaml298_10;
                __assets___styling_styles_axaml298_10n.Property = global::Avalonia.Controls.Primitives.TemplatedControl.ForegroundProperty;
                __context.ProvideTargetProperty = XamlIlHelpers.dzn();
                __assets___styling_styles_axaml298_10n.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("AccentButtonBackground").ProvideValue((global::System.IServiceProvider)__context);
                __context.ProvideTargetProperty = null;
                __context.PopParent();
                var __assets___styling_styles_axaml299_10 = new global::Avalonia.Styling.Setter();
                var __assets___styling_styles_axaml299_10n = __assets___styling_styles_axaml299_10;
                __avares_pfx_268_0.Add(__assets___styling_styles_axaml299_10n);
                __context.PushParent((global::Avalonia.Styling.Setter)__assets___styling_styles_axaml299_10);
                __parent = (global::Avalonia.Styling.Setter)__assets___styling_styles_axaml299_10;
                __assets___styling_styles_axaml299_10n.Property = global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty;
                __assets___styling_styles_axaml299_10n.Value = new global::Avalonia.Media.Immutable.ImmutableSolidColorBrush((global::System.UInt32)global::System.UInt32.Parse("16777215"));
                __context.PopParent();
                var __assets___styling_styles_axaml300_10 = new global::Avalonia.Styling.Setter();
                var __assets___styling_styles_axaml300_10n = __assets___styling_styles_axaml300_10;
                __assets___styling_styles_axaml295_6a.Add(__assets___styling_styles_axaml300_10n);
                __context.PushParent((global::Avalonia.Styling.Setter)__assets___styling_styles_axaml300_10);
                __parent = (global::Avalonia.Styling.Setter)__assets___styling_styles_axaml300_10;
                __assets___styling_styles_axaml300_10n.Property = global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty;
                __assets___styling_styles_axaml300_10n.Value = new global::Avalonia.Thickness(0D, 0D, 0D, 0D);
                __context.PopParent();
                var __assets___styling_styles_axaml301_10 = new global::Avalonia.Styling.Setter();
                var __assets___styling_styles_axaml301_10n = __assets___styling_styles_axaml301_10;
                __avares_pfx_268_0.Add(__assets___styling_styles_axaml301_10n);
                __context.PushParent((global::Avalonia.Styling.Setter)__assets___styling_styles_axaml301_10);
                __parent = (global::Avalonia.Styling.Setter)__assets___styling_styles_axaml301_10;
                __assets___styling_styles_axaml301_10n.Property = global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty;
                __context.ProvideTargetProperty = XamlIlHelpers.dzn();
                __assets___styling_styles_axaml301_10n.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("ButtonPadding").ProvideValue((global::System.IServiceProvider)__context);
                __context.ProvideTargetProperty = null;
                __context.PopParent();
                var __assets___styling_styles_axaml302_10 = new global::Avalonia.Styling.Setter();
                var __assets___styling_styles_axaml302_10n = __assets___styling_styles_axaml302_10;
                __avares_pfx_268_0.Add(__assets___styling_styles_axaml302_10n);
                __context.PushParent((global::Avalonia.Styling.Setter)__assets___styling_styles_axaml302_10);
                __parent = (global::Avalonia.Styling.Setter)__assets___styling_styles_axaml302_10;
                __assets___styling_styles_axaml302_10n.Property = global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty;
                __assets___styling_styles_axaml302_10n.Value = global::Avalonia.Layout.HorizontalAlignment.Left;
                __context.PopParent();
                var __assets___styling_styles_axaml303_10 = new global::Avalonia.Styling.Setter();
                var __assets___styling_styles_axaml303_10n = __assets___styling_styles_axaml303_10;
                __avares_pfx_268_0.Add(__assets___styling_styles_axaml303_10n);
                __context.PushParent((global::Avalonia.Styling.Setter)__assets___styling_styles_axaml303_10);
                __parent = (global::Avalonia.Styling.Setter)__assets___styling_styles_axaml303_10;
                __assets___styling_styles_axaml303_10n.Property = global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty;
                __assets___styling_styles_axaml303_10n.Value = global::Avalonia.Layout.VerticalAlignment.Center;
                __context.PopParent();
                var __assets___styling_styles_axaml304_10 = new global::Avalonia.Styling.Setter();
                var __assets___styling_styles_axaml304_10n = __assets___styling_styles_axaml304_10;
                __avares_pfx_268_0.Add(__assets___styling_styles_axaml304_10n);
                __context.PushParent((global::Avalonia.Styling.Setter)__assets___styling_styles_axaml304_10);
                __parent = (global::Avalonia.Styling.Setter)__assets___styling_styles_axaml304_10;
                __assets___styling_styles_axaml304_10n.Property = global::Avalonia.Controls.ContentControl.HorizontalContentAlignmentProperty;
                __assets___styling_styles_axaml304_10n.Value = global::Avalonia.Layout.HorizontalAlignment.Center;
                __context.PopParent();
                var __assets___styling_styles_axaml305_10 = new global::Avalonia.Styling.Setter();
                var __assets___styling_styles_axaml305_10n = __assets___styling_styles_axaml305_10;
                __avares_pfx_268_0.Add(__assets___styling_styles_axaml305_10n);
                __context.PushParent((global::Avalonia.Styling.Setter)__assets___styling_styles_axaml305_10);
                __parent = (global::Avalonia.Styling.Setter)__assets___styling_styles_axaml305_10;
                __assets___styling_styles_axaml305_10n.Property = global::Avalonia.Controls.ContentControl.VerticalContentAlignmentProperty;
                __assets___styling_styles_axaml305_10n.Value = global::Avalonia.Layout.VerticalAlignment.Center;
                __context.PopParent();
                var __assets___styling_styles_axaml306_10 = new global::Avalonia.Styling.Setter();
                var __assets___styling_styles_axaml306_10n = __assets___styling_styles_axaml306_10;
                __assets___styling_styles_axaml295_6a.Add(__assets___styling_styles_axaml306_10n);
                __context.PushParent((global::Avalonia.Styling.Setter)__assets___styling_styles_axaml306_10);
                __parent = (global::Avalonia.Styling.Setter)__assets___styling_styles_axaml306_10;
                __assets___styling_styles_axaml306_10n.Property = global::Avalonia.Controls.Primitives.TemplatedControl.CornerRadiusProperty;
                __context.ProvideTargetProperty = XamlIlHelpers.dzn();
                __assets___styling_styles_axaml306_10n.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("ControlCornerRadius").ProvideValue((global::System.IServiceProvider)__context);
                __context.ProvideTargetProperty = null;
                __context.PopParent();
                var __assets___styling_styles_axaml309_10 = new global::Avalonia.Styling.Setter();
                var __assets___styling_styles_axaml309_10n = __assets___styling_styles_axaml309_10;
                __assets___styling_styles_axaml295_6a.Add(__assets___styling_styles_axaml309_10n);
                __context.PushParent((global::Avalonia.Styling.Setter)__assets___styling_styles_axaml309_10);
                __parent = (global::Avalonia.Styling.Setter)__assets___styling_styles_axaml309_10;
                __assets___styling_styles_axaml309_10n.Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty;
                __assets___styling_styles_axaml309_10n.Value = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate{Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>((prov) => XamlClosure_268.XamlClosure_269.Build(prov), __context)};
                __context.PopParent();
                var __avares_pfx_268_12 = __assets___styling_styles_axaml295_6n;
                var __assets___styling_styles_axaml318_10 = new global::Avalonia.Styling.Style();
                var __assets___styling_styles_axaml318_10n = __assets___styling_styles_axaml318_10;
                __avares_pfx_268_12.Add(__assets___styling_styles_axaml318_10n);
                __context.PushParent((global::Avalonia.Styling.Style)__assets___styling_styles_axaml318_10);
                __parent = (global::Avalonia.Styling.Style)__assets___styling_styles_axaml318_10;
                var __assets___styling_styles_axaml318_10nn = __assets___styling_styles_axaml318_10n;
                __assets___styling_styles_axaml318_10n.Selector = global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), ":pointerover")), typeof(global::FluentAvalonia.UI.Controls.FABorder)), "Root");
                var __avares_pfx_268_14 = __assets___styling_styles_axaml318_10nn;
                var __assets___styling_styles_axaml319_14 = new global::Avalonia.Styling.Setter();
                var __assets___styling_styles_axaml319_14n = __assets___styling_styles_axaml319_14;
                __avares_pfx_268_14.Add(__assets___styling_styles_axaml319_14n);
                __context.PushParent((global::Avalonia.Styling.Setter)__assets___styling_styles_axaml319_14);
                __parent = (global::Avalonia.Styling.Setter)__assets___styling_styles_axaml319_14;
                __assets___styling_styles_axaml319_14n.Property = global::FluentAvalonia.UI.Controls.FABorder.BackgroundProperty;
                __context.ProvideTargetProperty = XamlIlHelpers.dzn();
                __assets___styling_styles_axaml319_14n.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("SubtleFillColorSecondaryBrush").ProvideValue((global::System.IServiceProvider)__context);
                __context.ProvideTargetProperty = null;
                __context.PopParent();
                __context.PopParent();
                var __avares_pfx_268_16 = __assets___styling_styles_axaml295_6n;
                var __assets___styling_styles_axaml321_10 = new global::Avalonia.Styling.Style();
                var __assets___styling_styles_axaml321_10n = __assets___styling_styles_axaml321_10;
                __avares_pfx_268_16.Add(__assets___styling_styles_axaml321_10n);
                __context.PushParent((global::Avalonia.Styling.Style)__assets___styling_styles_axaml321_10);
                __parent = (global::Avalonia.Styling.Style)__assets___styling_styles_axaml321_10;
                var __assets___styling_styles_axaml321_10nn = __assets___styling_styles_axaml321_10n;
                __assets___styling_styles_axaml321_10n.Selector = global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), ":pointerover")), typeof(global::Avalonia.Controls.Presenters.ContentPresenter)), "PART_ContentPresenter");
                var __avares_pfx_268_18 = __assets___styling_styles_axaml321_10nn;
                var __assets___styling_styles_axaml322_14 = new global::Avalonia.Styling.Setter();
                var __assets___styling_styles_axaml322_14n = __assets___styling_styles_axaml322_14;
                __avares_pfx_268_18.Add(__assets___styling_styles_axaml322_14n);
                __context.PushParent((global::Avalonia.Styling.Setter)__assets___styling_styles_axaml322_14);
                __parent = (global::Avalonia.Styling.Setter)__assets___styling_styles_axaml322_14;
                __assets___styling_styles_axaml322_14n.Property = global::Avalonia.Controls.Presenters.ContentPresenter.ForegroundProperty;
                __context.ProvideTargetProperty = XamlIlHelpers.dzn();
                __assets___styling_styles_axaml322_14n.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("AccentButtonBackgroundPointerOver").ProvideValue((global::System.IServiceProvider)__context);
                __context.ProvideTargetProperty = null;
                __context.PopParent();
                __context.PopParent();
                var __avares_pfx_268_20 = __assets___styling_styles_axaml295_6n;
                var __assets___styling_styles_axaml324_10 = new global::Avalonia.Styling.Style();
                var __assets___styling_styles_axaml324_10n = __assets___styling_styles_axaml324_10;
                __avares_pfx_268_20.Add(__assets___styling_styles_axaml324_10n);
                __context.PushParent((global::Avalonia.Styling.Style)__assets___styling_styles_axaml324_10);
                __parent = (global::Avalonia.Styling.Style)__assets___styling_styles_axaml324_10;
                var __assets___styling_styles_axaml324_10nn = __assets___styling_styles_axaml324_10n;
                __assets___styling_styles_axaml324_10n.Selector = global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), ":pressed")), typeof(global::FluentAvalonia.UI.Controls.FABorder)), "Root");
                var __avares_pfx_268_22 = __assets___styling_styles_axaml324_10nn;
                var __assets___styling_styles_axaml325_14 = new global::Avalonia.Styling.Setter();
                var __assets___styling_styles_axaml325_14n = __assets___styling_styles_axaml325_14;
                __avares_pfx_268_22.Add(__assets___styling_styles_axaml325_14n);
                __context.PushParent((global::Avalonia.Styling.Setter)__assets___styling_styles_axaml325_14);
                __parent = (global::Avalonia.Styling.Setter)__assets___styling_styles_axaml325_14;
                __assets___styling_styles_axaml325_14n.Property = global::FluentAvalonia.UI.Controls.FABorder.BackgroundProperty;
                __context.ProvideTargetProperty = XamlIlHelpers.dzn();
                __assets___styling_styles_axaml325_14n.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("SubtleFillColorTertiaryBrush").ProvideValue((global::System.IServiceProvider)__context);
                __context.ProvideTargetProperty = null;
                __context.PopParent();
                __context.PopParent();
                var __avares_pfx_268_24 = __assets___styling_styles_axaml295_6n;
                var __assets___styling_styles_axaml327_10 = new global::Avalonia.Styling.Style();
                var __assets___styling_styles_axaml327_10n = __assets___styling_styles_axaml327_10;
                __avares_pfx_268_24.Add(__assets___styling_styles_axaml327_10n);
                __context.PushParent((global::Avalonia.Styling.Style)__assets___styling_styles_axaml327_10);
                __parent = (global::Avalonia.Styling.Style)__assets___styling_styles_axaml327_10;
                var __assets___styling_styles_axaml327_10nn = __assets___styling_styles_axaml327_10n;
                __assets___styling_styles_axaml327_10n.Selector = global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), ":pressed")), typeof(global::Avalonia.Controls.Presenters.ContentPresenter)), "PART_ContentPresenter");
                var __avares_pfx_268_26 = __assets___styling_styles_axaml327_10nn;
                var __assets___styling_styles_axaml328_14 = new global::Avalonia.Styling.Setter();
                var __assets___styling_styles_axaml328_14n = __assets___styling_styles_axaml328_14;
                __avares_pfx_268_26.Add(__assets___styling_styles_axaml328_14n);
                __context.PushParent((global::Avalonia.Styling.Setter)__assets___styling_styles_axaml328_14);
                __parent = (global::Avalonia.Styling.Setter)__assets___styling_styles_axaml328_14;
                __assets___styling_styles_axaml328_14n.Property = global::Avalonia.Controls.Presenters.ContentPresenter.ForegroundProperty;
                __context.ProvideTargetProperty = XamlIlHelpers.dzn();
                __assets___styling_styles_axaml328_14n.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("AccentButtonBackgroundPressed").ProvideValue((global::System.IServiceProvider)__context);
                __context.ProvideTargetProperty = null;
                __context.PopParent();
                __context.PopParent();
                var __avares_pfx_268_28 = __assets___styling_styles_axaml295_6n;
                var __assets___styling_styles_axaml330_10 = new global::Avalonia.Styling.Style();
                var __assets___styling_styles_axaml330_10n = __assets___styling_styles_axaml330_10;
                __avares_pfx_268_28.Add(__assets___styling_styles_axaml330_10n);
                __context.PushParent((global::Avalonia.Styling.Style)__assets___styling_styles_axaml330_10);
                __parent = (global::Avalonia.Styling.Style)__assets___styling_styles_axaml330_10;
                var __assets___styling_styles_axaml330_10nn = __assets___styling_styles_axaml330_10n;
                __assets___styling_styles_axaml330_10n.Selector = global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), ":disabled")), typeof(global::FluentAvalonia.UI.Controls.FABorder)), "Root");
                var __avares_pfx_268_30 = __assets___styling_styles_axaml330_10nn;
                var __assets___styling_styles_axaml331_14 = new global::Avalonia.Styling.Setter();
                var __assets___styling_styles_axaml331_14n = __assets___styling_styles_axaml331_14;
                __avares_pfx_268_30.Add(__assets___styling_styles_axaml331_14n);
                __context.PushParent((global::Avalonia.Styling.Setter)__assets___styling_styles_axaml331_14);
                __parent = (global::Avalonia.Styling.Setter)__assets___styling_styles_axaml331_14;
                __assets___styling_styles_axaml331_14n.Property = global::FluentAvalonia.UI.Controls.FABorder.BackgroundProperty;
                __context.ProvideTargetProperty = XamlIlHelpers.dzn();
                __assets___styling_styles_axaml331_14n.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("SubtleFillColorDisabledBrush").ProvideValue((global::System.IServiceProvider)__context);
                __context.ProvideTargetProperty = null;
                __context.PopParent();
                __context.PopParent();
                var __assets___styling_styles_axaml333_10 = new global::Avalonia.Styling.Style();
                var __assets___styling_styles_axaml333_10n = __assets___styling_styles_axaml333_10;
                __avares_pfx_268_0.Add(__assets___styling_styles_axaml333_10n);
                __context.PushParent((global::Avalonia.Styling.Style)__assets___styling_styles_axaml333_10);
                __parent = (global::Avalonia.Styling.Style)__assets___styling_styles_axaml333_10;
                __assets___styling_styles_axaml333_10n.Selector = global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), ":disabled")), typeof(global::Avalonia.Controls.Presenters.ContentPresenter)), "PART_ContentPresenter");
                var __assets___styling_styles_axaml334_14 = new global::Avalonia.Styling.Setter();
                var __assets___styling_styles_axaml334_14n = __assets___styling_styles_axaml334_14;
                __assets___styling_styles_axaml333_10n.Add(__assets___styling_styles_axaml334_14n);
                __context.PushParent((global::Avalonia.Styling.Setter)__assets___styling_styles_axaml334_14);
                __parent = (global::Avalonia.Styling.Setter)__assets___styling_styles_axaml334_14;
                __assets___styling_styles_axaml334_14n.Property = global::Avalonia.Controls.Presenters.ContentPresenter.ForegroundProperty;
                __context.ProvideTargetProperty = XamlIlHelpers.dzn();
                __assets___styling_styles_axaml334_14n.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("AccentButtonBackgroundDisabled").ProvideValue((global::System.IServiceProvider)__context);
                __context.ProvideTargetProperty = null;
                __context.PopParent();
                __context.PopParent();
                __context.PopParent();
                return __assets___styling_styles_axaml295_6; 
            }
        }
    }
}
