/*
 * Builds one Avalonia ControlTheme for SplitView and returns it. The theme sets pane defaults,
 * puts the control template and the per-display-mode layout rules inside a nested ^:left style,
 * and adds ^:open and ^:closed styles that animate the pane's width and a dismiss layer's opacity.
 * One XamlIlContext, `resources`, is shared by every step. Its parent stack is pushed before each
 * object whose contents call a markup extension's ProvideValue, and popped once that object is
 * complete. Its ProvideTargetProperty is set around each ProvideValue call and cleared right after
 * it.
 */
#pragma warning disable 436
#pragma warning disable CS0105
#pragma warning disable CS0108
#pragma warning disable CS0162
#pragma warning disable CS0219
#pragma warning disable CS0414
#pragma warning disable CS0618
#pragma warning disable CS1591
#pragma warning disable CS1701
#pragma warning disable CS1702
#pragma warning disable IDE0003
#pragma warning disable IDE1006
using Avalonia;
using Avalonia.Animation;
using Avalonia.Metadata;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Chrome;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Core;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Input.TextInput;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Media.Immutable;
using Avalonia.Media.Fonts;
using Avalonia.Media.TextFormatting;
using Avalonia.Platform;
using Avalonia.Styling;
using System;
using Avalonia.Controls.Primitives.PopupPositioning;
using Avalonia.Styling;
using Avalonia.Animation;
using Avalonia.Animation.Animators;
using Avalonia.Animation.Easings;
using Avalonia.Platform;
using Avalonia.Styling;
using Avalonia.Controls.Shapes;
using Avalonia.Styling;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using Avalonia.Styling;
using Avalonia.Animation;
using Avalonia.Animation.Animators;
using Avalonia.Animation.Easings;
using Avalonia.Platform;
using Avalonia.Rendering;
using Avalonia.Controls.Converters;
using Avalonia.Controls.Shapes;
using Avalonia.Media;
using Avalonia.Controls.Presenters;
using Avalonia.Media.TextFormatting.Unicode;
using Avalonia.Controls.Documents;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.XamlIl;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Collections;
using Avalonia.Controls.Templates;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Controls;
using Avalonia.Styling;
namespace CompiledAvaloniaXaml
{
    public partial class os
    {
        private partial class XamlClosure_93
        {
            /// <summary>
            /// Returns a newly built ControlTheme on each call, so two calls produce two separate
            /// object graphs. serviceProvider may be null; in that case the context gets no
            /// RootObject and the rest of the build still runs.
            /// </summary>
            public static object Build(IServiceProvider serviceProvider)
            {
                // The context wraps the caller's service provider, an object array holding
                // os.ov.Singleton, and a resource base URI. Every DynamicResource, StaticResource
                // and compiled binding below is resolved through this context, so it must exist
                // before any of them.
                var resources = new XamlIlContext.Context<Avalonia.Controls.ResourceDictionary>(serviceProvider, new object[] { os.ov.Singleton }, "avares://Customizer.Base/Styling/Resources.axaml");
                object resolved;
                // The root object is only looked up when a provider was passed. If the provider
                // has no IRootObjectProvider service, the `as` cast yields null and RootObject
                // stays unset.
                if (serviceProvider != null)
                {
                    resolved = (serviceProvider.GetService(typeof(global::Avalonia.Markup.Xaml.IRootObjectProvider)) as global::Avalonia.Markup.Xaml.IRootObjectProvider);
                    if (resolved != null)
                    {
                        resolved = ((global::Avalonia.Markup.Xaml.IRootObjectProvider)resolved).RootObject;
                        // This is a direct cast, not an `as` cast. A root object that is not a
                        // ResourceDictionary raises InvalidCastException here, before any of the
                        // theme is built.
                        resources.RootObject = ((global::Avalonia.Controls.ResourceDictionary)resolved);
                    }
                }
                // The theme is pushed as the first parent and popped only by the final PopParent
                // before the return. Everything built in between therefore sees it at the bottom
                // of the parent stack.
                global::Avalonia.Styling.ControlTheme controlTheme = new global::Avalonia.Styling.ControlTheme();
                // ControlTheme (SplitView).TargetType
                resources.PushParent(controlTheme);
                controlTheme.TargetType = typeof(global::Avalonia.Controls.SplitView);
                // controlTheme2 through controlTheme8 are each assigned from the previous alias,
                // so all of them refer to this same ControlTheme instance. Every Add made through
                // any of them lands in one Setters/Children collection.
                global::Avalonia.Styling.ControlTheme controlTheme2 = controlTheme;
                // SplitView.PanePlacement
                controlTheme.Add(new global::Avalonia.Styling.Setter
                {
                    // Left placement is the default value this theme applies. The template setter
                    // further down lives only inside the ^:left style, so a SplitView whose
                    // placement becomes Right receives no template from this theme.
                    Property = Avalonia.Controls.SplitView.PanePlacementProperty,
                    Value = Avalonia.Controls.SplitViewPanePlacement.Left
                });
                global::Avalonia.Styling.ControlTheme controlTheme3 = controlTheme2;
                // Setter (SplitView.PaneBackground > DynamicResource)
                global::Avalonia.Styling.Setter setter = new global::Avalonia.Styling.Setter();
                // The setter is pushed so that the DynamicResource extension, while providing its
                // value, can find the setter as its immediate parent. The matching PopParent comes
                // only after the value has been stored on the setter.
                resources.PushParent(setter);
                ((global::Avalonia.Styling.Setter)(setter)).Property = global::Avalonia.Controls.SplitView.PaneBackgroundProperty;
                var setter2 = setter;
                // A DynamicResource lookup is not a one-time read. The value it yields keeps
                // tracking the key, so a theme or resource change that swaps the brush updates
                // PaneBackground without the theme being rebuilt.
                var dynamicResourceExtension = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("NavigationViewDefaultPaneBackground");
                var parentContext = resources;
                // The target property is exposed only for the duration of this ProvideValue call.
                // XamlIlHelpers.dzn() supplies the value for it, as it does for every
                // DynamicResource and compiled binding in this method.
                resources.ProvideTargetProperty = XamlIlHelpers.dzn();
                var value = dynamicResourceExtension.ProvideValue(parentContext);
                // Clearing the target property straight after ProvideValue keeps the next
                // extension from seeing this one's stale target. Every ProvideValue below is
                // bracketed the same way.
                resources.ProvideTargetProperty = null;
                setter2.Value = value;
                // Each PopParent here must pair with the PushParent of the object just finished.
                // An extra or missing pop would leave later extensions resolving against the wrong
                // parent, and the final pop before the return would no longer remove the theme.
                resources.PopParent();
                controlTheme2.Add(setter);
                global::Avalonia.Styling.ControlTheme controlTheme4 = controlTheme3;
                // Setter (TemplatedControl.BorderBrush > DynamicResource)
                global::Avalonia.Styling.Setter setter3 = new global::Avalonia.Styling.Setter();
                resources.PushParent(setter3);
                ((global::Avalonia.Styling.Setter)(setter3)).Property = global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty;
                var setter4 = setter3;
                // The border brush comes from the separator-foreground resource key rather than
                // from a border-specific key. It is attached to the TemplatedControl property, so
                // it affects whatever element in the template binds to BorderBrush.
                var dynamicResourceExtension2 = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("NavigationViewItemSeparatorForeground");
                var parentContext2 = resources;
                resources.ProvideTargetProperty = XamlIlHelpers.dzn();
                var value2 = dynamicResourceExtension2.ProvideValue(parentContext2);
                resources.ProvideTargetProperty = null;
                setter4.Value = value2;
                resources.PopParent();
                controlTheme3.Add(setter3);
                global::Avalonia.Styling.ControlTheme controlTheme5 = controlTheme4;
                // Setter (TemplatedControl.BorderThickness > DynamicResource)
                global::Avalonia.Styling.Setter setter5 = new global::Avalonia.Styling.Setter();
                resources.PushParent(setter5);
                ((global::Avalonia.Styling.Setter)(setter5)).Property = global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty;
                var setter6 = setter5;
                // Border thickness is looked up dynamically, like the brushes, so it can change
                // with the active resources after the theme is built.
                var dynamicResourceExtension3 = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("NavigationViewBorderThickness");
                var parentContext3 = resources;
                resources.ProvideTargetProperty = XamlIlHelpers.dzn();
                var value3 = dynamicResourceExtension3.ProvideValue(parentContext3);
                resources.ProvideTargetProperty = null;
                setter6.Value = value3;
                resources.PopParent();
                controlTheme4.Add(setter5);
                controlTheme5.Add(new global::Avalonia.Styling.Setter
                {
                    // These two literal defaults are 300.0 for OpenPaneLength and 52.0 for
                    // CompactPaneLength. Being style setters, they apply only where the SplitView
                    // has no local value; an element that sets OpenPaneLength itself overrides the
                    // 300.
                    Property = Avalonia.Controls.SplitView.OpenPaneLengthProperty,
                    Value = 300.0
                });
                controlTheme5.Add(new global::Avalonia.Styling.Setter
                {
                    Property = Avalonia.Controls.SplitView.CompactPaneLengthProperty,
                    Value = 52.0
                });
                controlTheme5.Add(new global::Avalonia.Styling.Setter
                {
                    // Setting IsTabStop to false keeps the SplitView itself out of the tab order,
                    // so keyboard focus moves straight to focusable elements inside its pane and
                    // content.
                    Property = global::Avalonia.Input.KeyboardNavigation.IsTabStopProperty,
                    Value = false
                });
                controlTheme5.Add(new global::Avalonia.Styling.Setter
                {
                    // CompactInline is the default mode. A SplitView that sets nothing therefore
                    // matches ^:left together with ^:compactinline, and picks up that style's
                    // column layout, closed-width binding and expanded pane background.
                    Property = Avalonia.Controls.SplitView.DisplayModeProperty,
                    Value = Avalonia.Controls.SplitViewDisplayMode.CompactInline
                });
                global::Avalonia.Styling.ControlTheme controlTheme6 = controlTheme5;
                // Setter (TemplatedControl.CornerRadius > DynamicResource)
                global::Avalonia.Styling.Setter setter7 = new global::Avalonia.Styling.Setter();
                resources.PushParent(setter7);
                ((global::Avalonia.Styling.Setter)(setter7)).Property = global::Avalonia.Controls.Primitives.TemplatedControl.CornerRadiusProperty;
                var setter8 = setter7;
                // The corner radius comes from a SplitView-specific resource key rather than from
                // a navigation-view key, unlike the other dynamic values in this theme.
                var dynamicResourceExtension4 = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("SplitViewPaneRootCornerRadius");
                var parentContext4 = resources;
                resources.ProvideTargetProperty = XamlIlHelpers.dzn();
                var value4 = dynamicResourceExtension4.ProvideValue(parentContext4);
                resources.ProvideTargetProperty = null;
                setter8.Value = value4;
                resources.PopParent();
                controlTheme6.Add(setter7);
                global::Avalonia.Styling.ControlTheme controlTheme7 = controlTheme6;
                // Style (Selector=^:left)
                global::Avalonia.Styling.Style style = new global::Avalonia.Styling.Style();
                resources.PushParent(style);
                global::Avalonia.Styling.Style style2 = style;
                // The ^:left style is matched through the pseudo-class on the SplitView itself,
                // because Nesting(null) stands for the element the theme is applied to. Everything
                // nested inside it, including the template and all four display-mode styles,
                // applies only while that pseudo-class is set.
                style.Selector = global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), ":left");
                var style3 = style;
                global::Avalonia.Styling.Style style4 = style;
                // Setter (TemplatedControl.Template)
                global::Avalonia.Styling.Setter setter9 = new global::Avalonia.Styling.Setter();
                resources.PushParent(setter9);
                ((global::Avalonia.Styling.Setter)(setter9)).Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty;
                var setter10 = setter9;
                // ControlTemplate
                global::Avalonia.Markup.Xaml.Templates.ControlTemplate controlTemplate = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate();
                resources.PushParent(controlTemplate);
                // The template content is deferred. Here XamlClosure_94.Build is only wrapped,
                // together with the current context, and it runs when the template is instantiated
                // for a control rather than during this method.
                controlTemplate.Content = Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>(CompiledAvaloniaXaml.os.XamlClosure_93.XamlClosure_94.Build, resources);
                resources.PopParent();
                setter10.Value = controlTemplate;
                resources.PopParent();
                // style4 is the ^:left style, so the Template setter becomes part of the
                // left-placement rules rather than a direct setter of the theme.
                style4.Add(setter9);
                global::Avalonia.Styling.Style style5 = style3;
                // Style (Selector=^:overlay)
                global::Avalonia.Styling.Style style6 = new global::Avalonia.Styling.Style();
                resources.PushParent(style6);
                global::Avalonia.Styling.Style style7 = style6;
                // For overlay mode, the pane border and ContentRoot are given separate grid
                // columns. The content then spans two columns, unlike in the other three modes.
                style6.Selector = global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), ":overlay");
                var style8 = style6;
                global::Avalonia.Styling.Style style9 = style6;
                // Style (Selector=^ /template/ Border#PART_BorderRoot)
                global::Avalonia.Styling.Style style10 = new global::Avalonia.Styling.Style();
                resources.PushParent(style10);
                global::Avalonia.Styling.Style style11 = style10;
                // The selector reads ^ /template/ Border#PART_BorderRoot. It matches only a Border
                // named PART_BorderRoot inside the SplitView's own template, so renaming that
                // element in the template silently stops these setters from applying.
                style10.Selector = (global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Nesting(null)), typeof(global::Avalonia.Controls.Border)), "PART_BorderRoot"));
                var style12 = style10;
                global::Avalonia.Styling.Style style13 = style10;
                // Setter (Layoutable.Width)
                global::Avalonia.Styling.Setter setter11 = new global::Avalonia.Styling.Setter();
                resources.PushParent(setter11);
                ((global::Avalonia.Styling.Setter)(setter11)).Property = global::Avalonia.Layout.Layoutable.WidthProperty;
                var setter12 = setter11;
                var compiledBindingExtension = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension();
                // The path starts at the border itself, steps to its TemplatedParent (the
                // SplitView), then to TemplateSettings, then to ClosedPaneWidth. The closed width
                // therefore follows whatever SplitView computes into its template settings instead
                // of being a fixed number in this theme.
                compiledBindingExtension.Path = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.CompiledBindingPathBuilder().Self().Property(StyledElement.TemplatedParentProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor).Property(SplitView.TemplateSettingsProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor).Property(SplitViewTemplateSettings.ClosedPaneWidthProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor)
                   .Build();
                var parentContext5 = resources;
                resources.ProvideTargetProperty = XamlIlHelpers.dzn();
                var value5 = compiledBindingExtension.ProvideValue(parentContext5);
                resources.ProvideTargetProperty = null;
                setter12.Value = value5;
                resources.PopParent();
                style13.Add(setter11);
                // In overlay mode the border is placed at column 0 with span 1. Together with the
                // ContentRoot setters below, the content starts at column 1 and spans 2.
                style12.Add(new global::Avalonia.Styling.Setter
                {
                    Property = global::Avalonia.Controls.Grid.ColumnSpanProperty,
                    Value = 1
                });
                style12.Add(new global::Avalonia.Styling.Setter
                {
                    Property = global::Avalonia.Controls.Grid.ColumnProperty,
                    Value = 0
                });
                resources.PopParent();
                style8.Add(style10);
                // Style (Selector=^ /template/ Panel#ContentRoot)
                global::Avalonia.Styling.Style style14 = new global::Avalonia.Styling.Style(){Selector = (global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Nesting(null)), typeof(global::Avalonia.Controls.Panel)), "ContentRoot"))};
                global::Avalonia.Styling.Style style15 = style14;
                style14.Add(new global::Avalonia.Styling.Setter
                {
                    Property = global::Avalonia.Controls.Grid.ColumnProperty,
                    Value = 1
                });
                style14.Add(new global::Avalonia.Styling.Setter
                {
                    // The ColumnSpan of 2 here is the only place ContentRoot spans two columns. In
                    // the inline, compact-inline and compact-overlay modes, the matching setters
                    // use span 1.
                    Property = global::Avalonia.Controls.Grid.ColumnSpanProperty,
                    Value = 2
                });
                style9.Add(style14);
                resources.PopParent();
                // style5 is an alias of the ^:left style, as are style16, style25 and style34.
                // Each display-mode style is therefore nested under ^:left: the overlay rules, for
                // example, match only when the SplitView carries both :left and :overlay.
                style5.Add(style6);
                global::Avalonia.Styling.Style style16 = style5;
                // Style (Selector=^:compactinline)
                global::Avalonia.Styling.Style style17 = new global::Avalonia.Styling.Style();
                resources.PushParent(style17);
                global::Avalonia.Styling.Style style18 = style17;
                // For compact-inline mode the border sits in column 0 and ContentRoot in column 1,
                // each with span 1. The border's width is bound to ClosedPaneWidth, and the pane
                // background switches to the expanded-pane resource.
                style17.Selector = global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), ":compactinline");
                var style19 = style17;
                global::Avalonia.Styling.Style style20 = style17;
                // Style (Selector=^ /template/ Border#PART_BorderRoot)
                global::Avalonia.Styling.Style style21 = new global::Avalonia.Styling.Style();
                resources.PushParent(style21);
                global::Avalonia.Styling.Style style22 = style21;
                style21.Selector = (global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Nesting(null)), typeof(global::Avalonia.Controls.Border)), "PART_BorderRoot"));
                var style23 = style21;
                var style24 = style21;
                style21.Add(new global::Avalonia.Styling.Setter
                {
                    Property = global::Avalonia.Controls.Grid.ColumnSpanProperty,
                    Value = 1
                });
                style21.Add(new global::Avalonia.Styling.Setter
                {
                    Property = global::Avalonia.Controls.Grid.ColumnProperty,
                    Value = 0
                });
                // Setter (Layoutable.Width)
                global::Avalonia.Styling.Setter setter13 = new global::Avalonia.Styling.Setter();
                resources.PushParent(setter13);
                ((global::Avalonia.Styling.Setter)(setter13)).Property = global::Avalonia.Layout.Layoutable.WidthProperty;
                var setter14 = setter13;
                var compiledBindingExtension2 = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension();
                // This is the same three-step path as the overlay binding. Each display-mode style
                // builds its own CompiledBindingExtension, so changing the closed-width source
                // means editing every copy, including the one in ^:closed.
                compiledBindingExtension2.Path = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.CompiledBindingPathBuilder().Self().Property(StyledElement.TemplatedParentProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor).Property(SplitView.TemplateSettingsProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor).Property(SplitViewTemplateSettings.ClosedPaneWidthProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor)
                   .Build();
                var parentContext6 = resources;
                resources.ProvideTargetProperty = XamlIlHelpers.dzn();
                var value6 = compiledBindingExtension2.ProvideValue(parentContext6);
                resources.ProvideTargetProperty = null;
                setter14.Value = value6;
                resources.PopParent();
                style24.Add(setter13);
                resources.PopParent();
                style20.Add(style21);
                // The ContentRoot style is built with an object initializer and no PushParent,
                // because its two setters are plain integers and need no parent context.
                style19.Add(new global::Avalonia.Styling.Style
                {
                    Selector = (global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Nesting(null)), typeof(global::Avalonia.Controls.Panel)), "ContentRoot")),
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter
                        {
                            Property = global::Avalonia.Controls.Grid.ColumnProperty,
                            Value = 1
                        },
                        new global::Avalonia.Styling.Setter
                        {
                            Property = global::Avalonia.Controls.Grid.ColumnSpanProperty,
                            Value = 1
                        }
                    }
                });
                // Setter (SplitView.PaneBackground > DynamicResource)
                global::Avalonia.Styling.Setter setter15 = new global::Avalonia.Styling.Setter();
                resources.PushParent(setter15);
                ((global::Avalonia.Styling.Setter)(setter15)).Property = global::Avalonia.Controls.SplitView.PaneBackgroundProperty;
                var setter16 = setter15;
                // This setter overrides the theme-level PaneBackground. It switches the pane
                // background from the default key to the expanded-pane key, but only while :left
                // and :compactinline both match.
                var dynamicResourceExtension5 = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("NavigationViewExpandedPaneBackground");
                var parentContext7 = resources;
                resources.ProvideTargetProperty = XamlIlHelpers.dzn();
                var value7 = dynamicResourceExtension5.ProvideValue(parentContext7);
                resources.ProvideTargetProperty = null;
                setter16.Value = value7;
                resources.PopParent();
                // style20 is the ^:compactinline style. The background setter is added directly to
                // it, next to the nested PART_BorderRoot and ContentRoot styles.
                style20.Add(setter15);
                resources.PopParent();
                style16.Add(style17);
                global::Avalonia.Styling.Style style25 = style5;
                // Style (Selector=^:compactoverlay)
                global::Avalonia.Styling.Style style26 = new global::Avalonia.Styling.Style();
                resources.PushParent(style26);
                global::Avalonia.Styling.Style style27 = style26;
                // Compact-overlay mode gets the same border and ContentRoot columns as
                // compact-inline. Unlike compact-inline, it adds no PaneBackground setter, so the
                // pane keeps the theme's default background key.
                style26.Selector = global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), ":compactoverlay");
                var style28 = style26;
                global::Avalonia.Styling.Style style29 = style26;
                // Style (Selector=^ /template/ Border#PART_BorderRoot)
                global::Avalonia.Styling.Style style30 = new global::Avalonia.Styling.Style();
                resources.PushParent(style30);
                global::Avalonia.Styling.Style style31 = style30;
                style30.Selector = (global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Nesting(null)), typeof(global::Avalonia.Controls.Border)), "PART_BorderRoot"));
                var style32 = style30;
                var style33 = style30;
                style30.Add(new global::Avalonia.Styling.Setter
                {
                    Property = global::Avalonia.Controls.Grid.ColumnSpanProperty,
                    Value = 1
                });
                style30.Add(new global::Avalonia.Styling.Setter
                {
                    Property = global::Avalonia.Controls.Grid.ColumnProperty,
                    Value = 0
                });
                // Setter (Layoutable.Width)
                global::Avalonia.Styling.Setter setter17 = new global::Avalonia.Styling.Setter();
                resources.PushParent(setter17);
                ((global::Avalonia.Styling.Setter)(setter17)).Property = global::Avalonia.Layout.Layoutable.WidthProperty;
                var setter18 = setter17;
                var compiledBindingExtension3 = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension();
                compiledBindingExtension3.Path = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.CompiledBindingPathBuilder().Self().Property(StyledElement.TemplatedParentProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor).Property(SplitView.TemplateSettingsProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor).Property(SplitViewTemplateSettings.ClosedPaneWidthProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor)
                   .Build();
                var parentContext8 = resources;
                resources.ProvideTargetProperty = XamlIlHelpers.dzn();
                var value8 = compiledBindingExtension3.ProvideValue(parentContext8);
                resources.ProvideTargetProperty = null;
                setter18.Value = value8;
                resources.PopParent();
                style33.Add(setter17);
                resources.PopParent();
                style29.Add(style30);
                style28.Add(new global::Avalonia.Styling.Style
                {
                    Selector = (global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Nesting(null)), typeof(global::Avalonia.Controls.Panel)), "ContentRoot")),
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter
                        {
                            Property = global::Avalonia.Controls.Grid.ColumnProperty,
                            Value = 1
                        },
                        new global::Avalonia.Styling.Setter
                        {
                            Property = global::Avalonia.Controls.Grid.ColumnSpanProperty,
                            Value = 1
                        }
                    }
                });
                resources.PopParent();
                style25.Add(style26);
                global::Avalonia.Styling.Style style34 = style5;
                // Style (Selector=^:inline)
                global::Avalonia.Styling.Style style35 = new global::Avalonia.Styling.Style();
                resources.PushParent(style35);
                global::Avalonia.Styling.Style style36 = style35;
                // Inline mode mirrors compact-inline: the border is in column 0, its width is
                // bound to ClosedPaneWidth, ContentRoot is in column 1 with span 1, and the
                // background uses the expanded-pane key.
                style35.Selector = global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), ":inline");
                var style37 = style35;
                global::Avalonia.Styling.Style style38 = style35;
                // Style (Selector=^ /template/ Border#PART_BorderRoot)
                global::Avalonia.Styling.Style style39 = new global::Avalonia.Styling.Style();
                resources.PushParent(style39);
                global::Avalonia.Styling.Style style40 = style39;
                style39.Selector = (global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Nesting(null)), typeof(global::Avalonia.Controls.Border)), "PART_BorderRoot"));
                var style41 = style39;
                var style42 = style39;
                style39.Add(new global::Avalonia.Styling.Setter
                {
                    Property = global::Avalonia.Controls.Grid.ColumnSpanProperty,
                    Value = 1
                });
                style39.Add(new global::Avalonia.Styling.Setter
                {
                    Property = global::Avalonia.Controls.Grid.ColumnProperty,
                    Value = 0
                });
                // Setter (Layoutable.Width)
                global::Avalonia.Styling.Setter setter19 = new global::Avalonia.Styling.Setter();
                resources.PushParent(setter19);
                ((global::Avalonia.Styling.Setter)(setter19)).Property = global::Avalonia.Layout.Layoutable.WidthProperty;
                var setter20 = setter19;
                var compiledBindingExtension4 = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension();
                compiledBindingExtension4.Path = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.CompiledBindingPathBuilder().Self().Property(StyledElement.TemplatedParentProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor).Property(SplitView.TemplateSettingsProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor).Property(SplitViewTemplateSettings.ClosedPaneWidthProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor)
                   .Build();
                var parentContext9 = resources;
                resources.ProvideTargetProperty = XamlIlHelpers.dzn();
                var value9 = compiledBindingExtension4.ProvideValue(parentContext9);
                resources.ProvideTargetProperty = null;
                setter20.Value = value9;
                resources.PopParent();
                style42.Add(setter19);
                resources.PopParent();
                style38.Add(style39);
                style37.Add(new global::Avalonia.Styling.Style
                {
                    Selector = (global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Nesting(null)), typeof(global::Avalonia.Controls.Panel)), "ContentRoot")),
                    Setters =
                    {
                        new global::Avalonia.Styling.Setter
                        {
                            Property = global::Avalonia.Controls.Grid.ColumnProperty,
                            Value = 1
                        },
                        new global::Avalonia.Styling.Setter
                        {
                            Property = global::Avalonia.Controls.Grid.ColumnSpanProperty,
                            Value = 1
                        }
                    }
                });
                // Setter (SplitView.PaneBackground > DynamicResource)
                global::Avalonia.Styling.Setter setter21 = new global::Avalonia.Styling.Setter();
                resources.PushParent(setter21);
                ((global::Avalonia.Styling.Setter)(setter21)).Property = global::Avalonia.Controls.SplitView.PaneBackgroundProperty;
                var setter22 = setter21;
                // The same expanded-pane key as compact-inline is used here. Inline and
                // compact-inline therefore share one pane background, while overlay and
                // compact-overlay keep the default one.
                var dynamicResourceExtension6 = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("NavigationViewExpandedPaneBackground");
                var parentContext10 = resources;
                resources.ProvideTargetProperty = XamlIlHelpers.dzn();
                var value10 = dynamicResourceExtension6.ProvideValue(parentContext10);
                resources.ProvideTargetProperty = null;
                setter22.Value = value10;
                resources.PopParent();
                style38.Add(setter21);
                resources.PopParent();
                // This adds the ^:inline style into the ^:left style through the style34 alias.
                // The next pop removes ^:left from the parent stack, leaving only the theme
                // beneath.
                style34.Add(style35);
                resources.PopParent();
                // Only now is the fully populated ^:left style attached to the theme. Its nested
                // mode styles were all added to it earlier through its aliases.
                controlTheme7.Add(style);
                global::Avalonia.Styling.ControlTheme controlTheme8 = controlTheme7;
                // Style (Selector=^:open)
                global::Avalonia.Styling.Style style43 = new global::Avalonia.Styling.Style();
                resources.PushParent(style43);
                global::Avalonia.Styling.Style style44 = style43;
                // The ^:open style is attached at the theme level, not under ^:left. Its width and
                // opacity rules therefore apply whatever the pane placement is.
                style43.Selector = global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), ":open");
                var style45 = style43;
                global::Avalonia.Styling.Style style46 = style43;
                // Style (Selector=^ /template/ Border#PART_BorderRoot)
                global::Avalonia.Styling.Style style47 = new global::Avalonia.Styling.Style();
                resources.PushParent(style47);
                global::Avalonia.Styling.Style style48 = style47;
                style47.Selector = (global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Nesting(null)), typeof(global::Avalonia.Controls.Border)), "PART_BorderRoot"));
                var style49 = style47;
                var style50 = style47;
                // Setter (Animatable.Transitions)
                global::Avalonia.Styling.Setter setter23 = new global::Avalonia.Styling.Setter();
                resources.PushParent(setter23);
                ((global::Avalonia.Styling.Setter)(setter23)).Property = global::Avalonia.Animation.Animatable.TransitionsProperty;
                var setter24 = setter23;
                // Transitions
                global::Avalonia.Animation.Transitions transitions = new global::Avalonia.Animation.Transitions();
                resources.PushParent(transitions);
                global::Avalonia.Animation.Transitions transitions2 = transitions;
                // DoubleTransition
                global::Avalonia.Animation.DoubleTransition doubleTransition = new global::Avalonia.Animation.DoubleTransition();
                resources.PushParent(doubleTransition);
                ((global::Avalonia.Animation.DoubleTransition)(doubleTransition)).Property = global::Avalonia.Layout.Layoutable.WidthProperty;
                // Each of the four DoubleTransitions in this theme gets its easing parsed from the
                // same four-number comma-separated string, so the open and close animations share
                // one curve and differ only in duration.
                global::Avalonia.Animation.DoubleTransition doubleTransition2 = doubleTransition;
                global::Avalonia.Animation.DoubleTransition doubleTransition3 = doubleTransition;
                // The duration comes from a StaticResource, which is looked up once, while this
                // method runs. Changing that resource later does not change the duration of an
                // already built transition.
                var staticResourceExtension = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("SplitViewPaneAnimationOpenDuration");
                var parentContext11 = resources;
                // Unlike the DynamicResource and binding steps, the target property here is the
                // transition's DurationProperty itself. The static resource lookup therefore
                // resolves its value for a Duration target.
                resources.ProvideTargetProperty = global::Avalonia.Animation.TransitionBase.DurationProperty;
                var value11 = staticResourceExtension.ProvideValue(parentContext11);
                resources.ProvideTargetProperty = null;
                // The resolved value and the transition are passed to DynamicSetter_1 instead of
                // being assigned directly. The same call is repeated for each of the four
                // transitions in the ^:open and ^:closed styles.
                CompiledAvaloniaXaml.os.XamlClosure_93.DynamicSetters_96.DynamicSetter_1(doubleTransition3, value11);
                ((global::Avalonia.Animation.TransitionBase)(doubleTransition)).Easing = Avalonia.Animation.Easings.Easing.Parse("0.1,0.9,0.2,1.0");
                resources.PopParent();
                transitions2.Add(doubleTransition);
                resources.PopParent();
                setter24.Value = transitions;
                resources.PopParent();
                style50.Add(setter23);
                // Setter (Layoutable.Width)
                global::Avalonia.Styling.Setter setter25 = new global::Avalonia.Styling.Setter();
                resources.PushParent(setter25);
                ((global::Avalonia.Styling.Setter)(setter25)).Property = global::Avalonia.Layout.Layoutable.WidthProperty;
                var setter26 = setter25;
                var compiledBindingExtension5 = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension();
                // The open-state width is bound to the SplitView's OpenPaneLength through its
                // TemplatedParent. With this theme's default of 300.0, opening animates
                // PART_BorderRoot from its closed width to 300 using the open duration.
                compiledBindingExtension5.Path = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.CompiledBindingPathBuilder().Self().Property(StyledElement.TemplatedParentProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor).Property(SplitView.OpenPaneLengthProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor)
                   .Build();
                var parentContext12 = resources;
                resources.ProvideTargetProperty = XamlIlHelpers.dzn();
                var value12 = compiledBindingExtension5.ProvideValue(parentContext12);
                resources.ProvideTargetProperty = null;
                setter26.Value = value12;
                resources.PopParent();
                style50.Add(setter25);
                resources.PopParent();
                style46.Add(style47);
                // Style (Selector=^ /template/ Rectangle#LightDismissLayer)
                global::Avalonia.Styling.Style style51 = new global::Avalonia.Styling.Style();
                resources.PushParent(style51);
                global::Avalonia.Styling.Style style52 = style51;
                // The selector matches a Rectangle named LightDismissLayer in the template. While
                // open, it fades to opacity 1.0 using the open duration, so it should exist in the
                // template for these setters to take effect.
                style51.Selector = (global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Nesting(null)), typeof(global::Avalonia.Controls.Shapes.Rectangle)), "LightDismissLayer"));
                var style53 = style51;
                var style54 = style51;
                // Setter (Animatable.Transitions)
                global::Avalonia.Styling.Setter setter27 = new global::Avalonia.Styling.Setter();
                resources.PushParent(setter27);
                ((global::Avalonia.Styling.Setter)(setter27)).Property = global::Avalonia.Animation.Animatable.TransitionsProperty;
                var setter28 = setter27;
                // Transitions
                global::Avalonia.Animation.Transitions transitions3 = new global::Avalonia.Animation.Transitions();
                resources.PushParent(transitions3);
                global::Avalonia.Animation.Transitions transitions4 = transitions3;
                // DoubleTransition
                global::Avalonia.Animation.DoubleTransition doubleTransition4 = new global::Avalonia.Animation.DoubleTransition();
                resources.PushParent(doubleTransition4);
                ((global::Avalonia.Animation.DoubleTransition)(doubleTransition4)).Property = global::Avalonia.Visual.OpacityProperty;
                global::Avalonia.Animation.DoubleTransition doubleTransition5 = doubleTransition4;
                global::Avalonia.Animation.DoubleTransition doubleTransition6 = doubleTransition4;
                var staticResourceExtension2 = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("SplitViewPaneAnimationOpenDuration");
                var parentContext13 = resources;
                resources.ProvideTargetProperty = global::Avalonia.Animation.TransitionBase.DurationProperty;
                var value13 = staticResourceExtension2.ProvideValue(parentContext13);
                resources.ProvideTargetProperty = null;
                CompiledAvaloniaXaml.os.XamlClosure_93.DynamicSetters_96.DynamicSetter_1(doubleTransition6, value13);
                ((global::Avalonia.Animation.TransitionBase)(doubleTransition4)).Easing = Avalonia.Animation.Easings.Easing.Parse("0.1,0.9,0.2,1.0");
                resources.PopParent();
                transitions4.Add(doubleTransition4);
                resources.PopParent();
                setter28.Value = transitions3;
                resources.PopParent();
                style54.Add(setter27);
                style52.Add(new global::Avalonia.Styling.Setter
                {
                    // This is the target opacity reached by the open-duration transition above.
                    // Going from :closed to :open, the layer animates from 0.0 up to 1.0.
                    Property = global::Avalonia.Visual.OpacityProperty,
                    Value = 1.0
                });
                resources.PopParent();
                style45.Add(style51);
                resources.PopParent();
                controlTheme8.Add(style43);
                // Style (Selector=^:closed)
                global::Avalonia.Styling.Style style55 = new global::Avalonia.Styling.Style();
                resources.PushParent(style55);
                global::Avalonia.Styling.Style style56 = style55;
                // The ^:closed style mirrors ^:open with the close duration. Its target values are
                // PART_BorderRoot's width set back to ClosedPaneWidth and LightDismissLayer's
                // opacity set to 0.0.
                style55.Selector = global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), ":closed");
                var style57 = style55;
                global::Avalonia.Styling.Style style58 = style55;
                // Style (Selector=^ /template/ Border#PART_BorderRoot)
                global::Avalonia.Styling.Style style59 = new global::Avalonia.Styling.Style();
                resources.PushParent(style59);
                global::Avalonia.Styling.Style style60 = style59;
                style59.Selector = (global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Nesting(null)), typeof(global::Avalonia.Controls.Border)), "PART_BorderRoot"));
                var style61 = style59;
                var style62 = style59;
                // Setter (Animatable.Transitions)
                global::Avalonia.Styling.Setter setter29 = new global::Avalonia.Styling.Setter();
                resources.PushParent(setter29);
                ((global::Avalonia.Styling.Setter)(setter29)).Property = global::Avalonia.Animation.Animatable.TransitionsProperty;
                var setter30 = setter29;
                // Transitions
                global::Avalonia.Animation.Transitions transitions5 = new global::Avalonia.Animation.Transitions();
                resources.PushParent(transitions5);
                global::Avalonia.Animation.Transitions transitions6 = transitions5;
                // DoubleTransition
                global::Avalonia.Animation.DoubleTransition doubleTransition7 = new global::Avalonia.Animation.DoubleTransition();
                resources.PushParent(doubleTransition7);
                ((global::Avalonia.Animation.DoubleTransition)(doubleTransition7)).Property = global::Avalonia.Layout.Layoutable.WidthProperty;
                global::Avalonia.Animation.DoubleTransition doubleTransition8 = doubleTransition7;
                global::Avalonia.Animation.DoubleTransition doubleTransition9 = doubleTransition7;
                // The close duration is a separate resource key from the open one. Opening and
                // closing can therefore run at different speeds while sharing the same easing.
                var staticResourceExtension3 = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("SplitViewPaneAnimationCloseDuration");
                var parentContext14 = resources;
                resources.ProvideTargetProperty = global::Avalonia.Animation.TransitionBase.DurationProperty;
                var value14 = staticResourceExtension3.ProvideValue(parentContext14);
                resources.ProvideTargetProperty = null;
                CompiledAvaloniaXaml.os.XamlClosure_93.DynamicSetters_96.DynamicSetter_1(doubleTransition9, value14);
                ((global::Avalonia.Animation.TransitionBase)(doubleTransition7)).Easing = Avalonia.Animation.Easings.Easing.Parse("0.1,0.9,0.2,1.0");
                resources.PopParent();
                transitions6.Add(doubleTransition7);
                resources.PopParent();
                setter30.Value = transitions5;
                resources.PopParent();
                style62.Add(setter29);
                // Setter (Layoutable.Width)
                global::Avalonia.Styling.Setter setter31 = new global::Avalonia.Styling.Setter();
                resources.PushParent(setter31);
                ((global::Avalonia.Styling.Setter)(setter31)).Property = global::Avalonia.Layout.Layoutable.WidthProperty;
                var setter32 = setter31;
                var compiledBindingExtension6 = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension();
                // When closed, the width is bound to ClosedPaneWidth at the theme level,
                // independently of ^:left. The same binding also appears in each display-mode
                // style nested under ^:left.
                compiledBindingExtension6.Path = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.CompiledBindingPathBuilder().Self().Property(StyledElement.TemplatedParentProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor).Property(SplitView.TemplateSettingsProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor).Property(SplitViewTemplateSettings.ClosedPaneWidthProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor)
                   .Build();
                var parentContext15 = resources;
                resources.ProvideTargetProperty = XamlIlHelpers.dzn();
                var value15 = compiledBindingExtension6.ProvideValue(parentContext15);
                resources.ProvideTargetProperty = null;
                setter32.Value = value15;
                resources.PopParent();
                style62.Add(setter31);
                resources.PopParent();
                style58.Add(style59);
                // Style (Selector=^ /template/ Rectangle#LightDismissLayer)
                global::Avalonia.Styling.Style style63 = new global::Avalonia.Styling.Style();
                resources.PushParent(style63);
                global::Avalonia.Styling.Style style64 = style63;
                style63.Selector = (global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Nesting(null)), typeof(global::Avalonia.Controls.Shapes.Rectangle)), "LightDismissLayer"));
                var style65 = style63;
                var style66 = style63;
                // Setter (Animatable.Transitions)
                global::Avalonia.Styling.Setter setter33 = new global::Avalonia.Styling.Setter();
                resources.PushParent(setter33);
                ((global::Avalonia.Styling.Setter)(setter33)).Property = global::Avalonia.Animation.Animatable.TransitionsProperty;
                var setter34 = setter33;
                // Transitions
                global::Avalonia.Animation.Transitions transitions7 = new global::Avalonia.Animation.Transitions();
                resources.PushParent(transitions7);
                global::Avalonia.Animation.Transitions transitions8 = transitions7;
                // DoubleTransition
                global::Avalonia.Animation.DoubleTransition doubleTransition10 = new global::Avalonia.Animation.DoubleTransition();
                resources.PushParent(doubleTransition10);
                ((global::Avalonia.Animation.DoubleTransition)(doubleTransition10)).Property = global::Avalonia.Visual.OpacityProperty;
                global::Avalonia.Animation.DoubleTransition doubleTransition11 = doubleTransition10;
                global::Avalonia.Animation.DoubleTransition doubleTransition12 = doubleTransition10;
                var staticResourceExtension4 = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("SplitViewPaneAnimationCloseDuration");
                var parentContext16 = resources;
                resources.ProvideTargetProperty = global::Avalonia.Animation.TransitionBase.DurationProperty;
                var value16 = staticResourceExtension4.ProvideValue(parentContext16);
                resources.ProvideTargetProperty = null;
                CompiledAvaloniaXaml.os.XamlClosure_93.DynamicSetters_96.DynamicSetter_1(doubleTransition12, value16);
                ((global::Avalonia.Animation.TransitionBase)(doubleTransition10)).Easing = Avalonia.Animation.Easings.Easing.Parse("0.1,0.9,0.2,1.0");
                resources.PopParent();
                transitions8.Add(doubleTransition10);
                resources.PopParent();
                setter34.Value = transitions7;
                resources.PopParent();
                style66.Add(setter33);
                style64.Add(new global::Avalonia.Styling.Setter
                {
                    // An opacity of 0.0 makes the dismiss layer fully transparent while closed.
                    // The close-duration transition fades it there from 1.0 when :open gives way
                    // to :closed.
                    Property = global::Avalonia.Visual.OpacityProperty,
                    Value = 0.0
                });
                resources.PopParent();
                style57.Add(style63);
                resources.PopParent();
                controlTheme8.Add(style55);
                // This final pop removes the theme pushed at the start. It balances every earlier
                // PushParent, so the parent stack is back to where it was before the theme was
                // pushed.
                resources.PopParent();
                // The returned theme holds nine direct setters and three styles: ^:left with its
                // four mode styles, ^:open and ^:closed. Every resource and binding in it was
                // resolved against the context created at the top.
                return controlTheme;
            }
        }
    }
}
