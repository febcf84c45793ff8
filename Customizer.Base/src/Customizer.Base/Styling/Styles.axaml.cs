/*
 * Builds an Avalonia ControlTheme for ToggleButton from the Styles.axaml resource. Base setters
 * take header brushes from dynamic resources and set border thickness, padding and corner radius
 * to zero. A control template supplies a bordered two-column header with a content area and a
 * chevron icon. Nested styles restyle the named template parts for pointer-over and pressed (both
 * only under :allowClick), disabled, checked and non-empty states. The outer Build assembles the
 * theme and pushes objects onto a shared context's parent stack while their values are resolved.
 * XamlClosure_211.Build creates the template tree only when the template is instantiated, and
 * DynamicSetters_212 binds the presenter's Content.
 */
using System;
using System.Linq;

namespace CompiledAvaloniaXaml
{
    public partial class XamlLoader
    {
        private class XamlClosure_210
        {
            /// <summary>
            /// Returns the finished ControlTheme typed as object. If serviceProvider is null, the
            /// root-object lookup is skipped and ctx.RootObject stays unset.
            /// </summary>
            public static object Build(IServiceProvider serviceProvider)
            {
                
                {
                    // The context carries the service provider, namespace info and the avares base
                    // URI. It also holds the parent stack, so every PushParent below needs a
                    // matching PopParent. The dynamic-resource extensions and the
                    // TransformConverter call read this context.
                    var ctx = new XamlIlContext.Context<Avalonia.Styling.Styles>(serviceProvider, new object[] { NamespaceInfo.Singleton }, "avares://Customizer.Base/Styling/Styles.axaml");
                    if (serviceProvider != null)
                    {
                        // If an enclosing loader exposes IRootObjectProvider, its root becomes
                        // this context's root. The direct cast throws if that root is not a Styles
                        // instance.
                        var service = serviceProvider.GetService(typeof(Avalonia.Markup.Xaml.IRootObjectProvider));
                        if (service != null)
                            ctx.RootObject = (Avalonia.Styling.Styles)((Avalonia.Markup.Xaml.IRootObjectProvider)service).RootObject;
                    }
                    // obj9 is the theme returned at the end. It stays on the parent stack until
                    // the final PopParent, so every nested setter and style is built with the
                    // theme as an ancestor.
                    Avalonia.Styling.ControlTheme obj9 = new Avalonia.Styling.ControlTheme();
                    var obj9Scope = obj9;
                    ctx.PushParent(obj9Scope);
                    // TargetType ties the theme to ToggleButton, and every ^ (nesting) selector
                    // below resolves against the control that uses the theme.
                    obj9.TargetType = typeof(Avalonia.Controls.Primitives.ToggleButton);
                    var property61 = obj9Scope;
                    // obj10, property61 and each later propertyNN taken from obj10 are aliases of
                    // the theme, so every Add on them goes into the same ControlTheme.
                    var obj10 = obj9Scope;
                    Avalonia.Styling.Setter obj12 = new Avalonia.Styling.Setter();
                    var obj12Scope = obj12;
                    // The setter is pushed as parent only while its DynamicResource is resolved.
                    // It is popped as soon as Value is assigned.
                    ctx.PushParent(obj12Scope);
                    obj12Scope.Property = Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty;
                    var property62 = obj12Scope;
                    Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension obj13 = new Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("ExpanderHeaderBackground");
                    var bind31 = ctx;
                    // The target property is set to Setter.Value only for the duration of
                    // ProvideValue and reset to null right after, so the next extension doesn't
                    // see a stale target.
                    ctx.ProvideTargetProperty = XamlIlHelpers.SetterValueProperty();
                    // A dynamic resource yields a reference to the key rather than a fixed brush.
                    // The brush is resolved where the theme is applied and follows resource
                    // changes.
                    var bindResult48 = obj13.ProvideValue(bind31);
                    ctx.ProvideTargetProperty = null;
                    property62.Value = bindResult48;
                    ctx.PopParent();
                    ((Avalonia.Styling.StyleBase)obj10).Add((Avalonia.Styling.SetterBase)obj12);
                    var property63 = obj10;
                    Avalonia.Styling.Setter obj14 = new Avalonia.Styling.Setter();
                    // obj12Scope is reused for each following base setter. It only enters the
                    // parent stack around setters whose value needs the context.
                    obj12Scope = obj14;
                    ctx.PushParent(obj12Scope);
                    obj12Scope.Property = Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty;
                    var property64 = obj12Scope;
                    Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension obj15 = new Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("ExpanderHeaderBorderBrush");
                    var bind32 = ctx;
                    ctx.ProvideTargetProperty = XamlIlHelpers.SetterValueProperty();
                    var bindResult49 = obj15.ProvideValue(bind32);
                    ctx.ProvideTargetProperty = null;
                    property64.Value = bindResult49;
                    ctx.PopParent();
                    ((Avalonia.Styling.StyleBase)property63).Add((Avalonia.Styling.SetterBase)obj14);
                    var property65 = obj10;
                    Avalonia.Styling.Setter obj16 = new Avalonia.Styling.Setter();
                    obj12Scope = obj16;
                    // Literal values such as thicknesses, alignments and corner radius need no
                    // markup context, so these setters are not pushed onto the parent stack.
                    obj12Scope.Property = Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty;
                    var property66 = obj12Scope;
                    // Zero on all four sides. The template binds Root's BorderThickness to this
                    // property, so no border shows unless the control sets its own value.
                    Avalonia.Thickness obj17 = new Avalonia.Thickness(0d, 0d, 0d, 0d);
                    property66.Value = obj17;
                    ((Avalonia.Styling.StyleBase)property65).Add((Avalonia.Styling.SetterBase)obj16);
                    var property67 = obj10;
                    Avalonia.Styling.Setter obj18 = new Avalonia.Styling.Setter();
                    obj12Scope = obj18;
                    obj12Scope.Property = Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty;
                    var property68 = obj12Scope;
                    Avalonia.Thickness obj19 = new Avalonia.Thickness(0d, 0d, 0d, 0d);
                    property68.Value = obj19;
                    ((Avalonia.Styling.StyleBase)property67).Add((Avalonia.Styling.SetterBase)obj18);
                    var property69 = obj10;
                    Avalonia.Styling.Setter obj20 = new Avalonia.Styling.Setter();
                    obj12Scope = obj20;
                    obj12Scope.Property = Avalonia.Controls.ContentControl.HorizontalContentAlignmentProperty;
                    var property70 = obj12Scope;
                    Avalonia.Layout.HorizontalAlignment obj21 = Avalonia.Layout.HorizontalAlignment.Left;
                    property70.Value = obj21;
                    ((Avalonia.Styling.StyleBase)property69).Add((Avalonia.Styling.SetterBase)obj20);
                    var property71 = obj10;
                    Avalonia.Styling.Setter obj22 = new Avalonia.Styling.Setter();
                    obj12Scope = obj22;
                    obj12Scope.Property = Avalonia.Controls.ContentControl.VerticalContentAlignmentProperty;
                    var property72 = obj12Scope;
                    Avalonia.Layout.VerticalAlignment obj23 = Avalonia.Layout.VerticalAlignment.Center;
                    property72.Value = obj23;
                    ((Avalonia.Styling.StyleBase)property71).Add((Avalonia.Styling.SetterBase)obj22);
                    var property73 = obj10;
                    Avalonia.Styling.Setter obj24 = new Avalonia.Styling.Setter();
                    obj12Scope = obj24;
                    obj12Scope.Property = Avalonia.Controls.Primitives.TemplatedControl.CornerRadiusProperty;
                    var property74 = obj12Scope;
                    // Zero radius. It reaches the Root border through the template's CornerRadius
                    // binding.
                    Avalonia.CornerRadius obj25 = new Avalonia.CornerRadius(0d, 0d, 0d, 0d);
                    property74.Value = obj25;
                    ((Avalonia.Styling.StyleBase)property73).Add((Avalonia.Styling.SetterBase)obj24);
                    var property75 = obj10;
                    Avalonia.Styling.Setter obj26 = new Avalonia.Styling.Setter();
                    obj12Scope = obj26;
                    ctx.PushParent(obj12Scope);
                    // This setter's value is a ControlTemplate whose Content is a factory rather
                    // than an already built control tree.
                    obj12Scope.Property = Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty;
                    var property76 = obj12Scope;
                    Avalonia.Markup.Xaml.Templates.ControlTemplate obj27 = new Avalonia.Markup.Xaml.Templates.ControlTemplate();
                    var obj27Scope = obj27;
                    ctx.PushParent(obj27Scope);
                    // The factory wraps XamlClosure_211.Build together with this context, so the
                    // FABorder tree is not created here. It is built each time the template is
                    // instantiated.
                    obj27Scope.Content = Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Avalonia.Controls.Control>(XamlClosure_211.Build, ctx);
                    // Pops the template and then the Template setter, mirroring the order in which
                    // they were pushed.
                    ctx.PopParent();
                    property76.Value = obj27;
                    ctx.PopParent();
                    ((Avalonia.Styling.StyleBase)property75).Add((Avalonia.Styling.SetterBase)obj26);
                    var property77 = obj10;
                    // obj28 starts as the ^:allowClick style. The obj28Scope variable is later
                    // reassigned to the pressed, disabled and checked styles, so what it refers to
                    // depends on its position in the method.
                    Avalonia.Styling.Style obj28 = new Avalonia.Styling.Style();
                    var obj28Scope = obj28;
                    ctx.PushParent(obj28Scope);
                    // Nesting(null) stands for the themed control. Adding the ":allowClick" class
                    // means this style and its children apply only while the ToggleButton has that
                    // pseudo-class.
                    obj28Scope.Selector = Avalonia.Styling.Selectors.Class(Avalonia.Styling.Selectors.Nesting((Avalonia.Styling.Selector)null), ":allowClick");
                    var property78 = obj28Scope;
                    var obj29 = obj28Scope;
                    Avalonia.Styling.Style obj31 = new Avalonia.Styling.Style();
                    var obj31Scope = obj31;
                    ctx.PushParent(obj31Scope);
                    // Read from the inside out, this is ^:pointerover /template/ FABorder#Root. It
                    // is nested under ^:allowClick, so the hover brushes reach the Root border
                    // only while both pseudo-classes hold.
                    obj31Scope.Selector = Avalonia.Styling.Selectors.Name(Avalonia.Styling.Selectors.OfType(Avalonia.Styling.Selectors.Template(Avalonia.Styling.Selectors.Class(Avalonia.Styling.Selectors.Nesting((Avalonia.Styling.Selector)null), ":pointerover")), typeof(FluentAvalonia.UI.Controls.FABorder)), "Root");
                    var property79 = obj31Scope;
                    var obj32 = obj31Scope;
                    Avalonia.Styling.Setter obj34 = new Avalonia.Styling.Setter();
                    var obj34Scope = obj34;
                    ctx.PushParent(obj34Scope);
                    // Targets FABorder's Background rather than TemplatedControl's, because the
                    // selector lands on the Root border inside the template, not on the
                    // ToggleButton.
                    obj34Scope.Property = FluentAvalonia.UI.Controls.FABorder.BackgroundProperty;
                    var property80 = obj34Scope;
                    Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension obj35 = new Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("ControlFillColorSecondaryBrush");
                    var bind33 = ctx;
                    ctx.ProvideTargetProperty = XamlIlHelpers.SetterValueProperty();
                    var bindResult50 = obj35.ProvideValue(bind33);
                    ctx.ProvideTargetProperty = null;
                    property80.Value = bindResult50;
                    ctx.PopParent();
                    ((Avalonia.Styling.StyleBase)obj32).Add((Avalonia.Styling.SetterBase)obj34);
                    Avalonia.Styling.Setter obj36 = new Avalonia.Styling.Setter();
                    obj34Scope = obj36;
                    ctx.PushParent(obj34Scope);
                    obj34Scope.Property = FluentAvalonia.UI.Controls.FABorder.BorderBrushProperty;
                    var property81 = obj34Scope;
                    Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension obj37 = new Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("ControlStrokeColorDefaultBrush");
                    var bind34 = ctx;
                    ctx.ProvideTargetProperty = XamlIlHelpers.SetterValueProperty();
                    var bindResult51 = obj37.ProvideValue(bind34);
                    ctx.ProvideTargetProperty = null;
                    property81.Value = bindResult51;
                    ctx.PopParent();
                    ((Avalonia.Styling.StyleBase)property79).Add((Avalonia.Styling.SetterBase)obj36);
                    // Pops the hover style before the pressed style is pushed, which leaves the
                    // stack at theme → allowClick.
                    ctx.PopParent();
                    ((Avalonia.Styling.StyleBase)obj29).Add((Avalonia.Styling.IStyle)obj31);
                    // obj38 reuses obj28Scope. Until the allowClick style is added, obj28Scope
                    // means the pressed style, while property78 and obj29 still hold the
                    // allowClick style.
                    Avalonia.Styling.Style obj38 = new Avalonia.Styling.Style();
                    obj28Scope = obj38;
                    ctx.PushParent(obj28Scope);
                    // Selects ^:pressed /template/ FABorder#Root. It is also nested under
                    // allowClick, so pressing changes Root's brushes only when :allowClick is
                    // present.
                    obj28Scope.Selector = Avalonia.Styling.Selectors.Name(Avalonia.Styling.Selectors.OfType(Avalonia.Styling.Selectors.Template(Avalonia.Styling.Selectors.Class(Avalonia.Styling.Selectors.Nesting((Avalonia.Styling.Selector)null), ":pressed")), typeof(FluentAvalonia.UI.Controls.FABorder)), "Root");
                    var property82 = obj28Scope;
                    var obj39 = obj28Scope;
                    Avalonia.Styling.Setter obj41 = new Avalonia.Styling.Setter();
                    obj34Scope = obj41;
                    ctx.PushParent(obj34Scope);
                    obj34Scope.Property = FluentAvalonia.UI.Controls.FABorder.BackgroundProperty;
                    var property83 = obj34Scope;
                    Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension obj42 = new Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("ControlFillColorTertiaryBrush");
                    var bind35 = ctx;
                    ctx.ProvideTargetProperty = XamlIlHelpers.SetterValueProperty();
                    var bindResult52 = obj42.ProvideValue(bind35);
                    ctx.ProvideTargetProperty = null;
                    property83.Value = bindResult52;
                    ctx.PopParent();
                    ((Avalonia.Styling.StyleBase)obj39).Add((Avalonia.Styling.SetterBase)obj41);
                    // property84 captures obj28Scope, which now refers to the pressed style, so
                    // this setter goes there too.
                    var property84 = obj28Scope;
                    Avalonia.Styling.Setter obj43 = new Avalonia.Styling.Setter();
                    obj34Scope = obj43;
                    ctx.PushParent(obj34Scope);
                    obj34Scope.Property = FluentAvalonia.UI.Controls.FABorder.BorderBrushProperty;
                    var property85 = obj34Scope;
                    Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension obj44 = new Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("ControlStrokeColorDefaultBrush");
                    var bind36 = ctx;
                    ctx.ProvideTargetProperty = XamlIlHelpers.SetterValueProperty();
                    var bindResult53 = obj44.ProvideValue(bind36);
                    ctx.ProvideTargetProperty = null;
                    property85.Value = bindResult53;
                    ctx.PopParent();
                    ((Avalonia.Styling.StyleBase)property84).Add((Avalonia.Styling.SetterBase)obj43);
                    Avalonia.Styling.Setter obj45 = new Avalonia.Styling.Setter();
                    obj34Scope = obj45;
                    ctx.PushParent(obj34Scope);
                    // TextElement.Foreground is an attached, inheritable property. Setting it on
                    // Root recolors the text inside the border while pressed.
                    obj34Scope.Property = Avalonia.Controls.Documents.TextElement.ForegroundProperty;
                    var property86 = obj34Scope;
                    Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension obj46 = new Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("TextFillColorSecondaryBrush");
                    var bind37 = ctx;
                    ctx.ProvideTargetProperty = XamlIlHelpers.SetterValueProperty();
                    var bindResult54 = obj46.ProvideValue(bind37);
                    ctx.ProvideTargetProperty = null;
                    property86.Value = bindResult54;
                    ctx.PopParent();
                    ((Avalonia.Styling.StyleBase)property82).Add((Avalonia.Styling.SetterBase)obj45);
                    ctx.PopParent();
                    ((Avalonia.Styling.StyleBase)property78).Add((Avalonia.Styling.IStyle)obj38);
                    ctx.PopParent();
                    ((Avalonia.Styling.StyleBase)property65).Add((Avalonia.Styling.IStyle)obj28);
                    var property87 = obj10;
                    Avalonia.Styling.Style obj47 = new Avalonia.Styling.Style();
                    obj28Scope = obj47;
                    ctx.PushParent(obj28Scope);
                    // Selects ^:disabled /template/ FABorder#Root. It sits directly under the
                    // theme, so it applies whether or not :allowClick is present.
                    obj28Scope.Selector = Avalonia.Styling.Selectors.Name(Avalonia.Styling.Selectors.OfType(Avalonia.Styling.Selectors.Template(Avalonia.Styling.Selectors.Class(Avalonia.Styling.Selectors.Nesting((Avalonia.Styling.Selector)null), ":disabled")), typeof(FluentAvalonia.UI.Controls.FABorder)), "Root");
                    var property88 = obj28Scope;
                    var obj48 = obj28Scope;
                    Avalonia.Styling.Setter obj50 = new Avalonia.Styling.Setter();
                    var obj50Scope = obj50;
                    obj50Scope.Property = FluentAvalonia.UI.Controls.FABorder.BackgroundProperty;
                    var property89 = obj50Scope;
                    // The disabled background and border brush share one fixed packed color
                    // literal instead of a dynamic resource, so neither follows resource changes.
                    // These setters need no context and are not pushed.
                    Avalonia.Media.Immutable.ImmutableSolidColorBrush obj51 = new Avalonia.Media.Immutable.ImmutableSolidColorBrush(16777215u);
                    property89.Value = obj51;
                    ((Avalonia.Styling.StyleBase)obj48).Add((Avalonia.Styling.SetterBase)obj50);
                    Avalonia.Styling.Setter obj52 = new Avalonia.Styling.Setter();
                    var obj52Scope = obj52;
                    obj52Scope.Property = FluentAvalonia.UI.Controls.FABorder.BorderBrushProperty;
                    var property91 = obj52Scope;
                    Avalonia.Media.Immutable.ImmutableSolidColorBrush obj53 = new Avalonia.Media.Immutable.ImmutableSolidColorBrush(16777215u);
                    property91.Value = obj53;
                    ((Avalonia.Styling.StyleBase)property88).Add((Avalonia.Styling.SetterBase)obj52);
                    Avalonia.Styling.Setter obj54 = new Avalonia.Styling.Setter();
                    var obj54Scope = obj54;
                    ctx.PushParent(obj54Scope);
                    obj54Scope.Property = Avalonia.Controls.Documents.TextElement.ForegroundProperty;
                    var property92 = obj54Scope;
                    // The disabled text brush still comes from a resource, unlike the two disabled
                    // brushes above.
                    Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension obj55 = new Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("TextFillColorDisabledBrush");
                    var bind38 = ctx;
                    ctx.ProvideTargetProperty = XamlIlHelpers.SetterValueProperty();
                    var bindResult55 = obj55.ProvideValue(bind38);
                    ctx.ProvideTargetProperty = null;
                    property92.Value = bindResult55;
                    ctx.PopParent();
                    ((Avalonia.Styling.StyleBase)property88).Add((Avalonia.Styling.SetterBase)obj54);
                    ctx.PopParent();
                    ((Avalonia.Styling.StyleBase)property87).Add((Avalonia.Styling.IStyle)obj47);
                    var property93 = obj10;
                    Avalonia.Styling.Style obj56 = new Avalonia.Styling.Style();
                    obj28Scope = obj56;
                    ctx.PushParent(obj28Scope);
                    // Selects ^:checked. This style holds only a nested template-part style and no
                    // setters of its own.
                    obj28Scope.Selector = Avalonia.Styling.Selectors.Class(Avalonia.Styling.Selectors.Nesting((Avalonia.Styling.Selector)null), ":checked");
                    var property94 = obj28Scope;
                    Avalonia.Styling.Style obj59 = new Avalonia.Styling.Style();
                    var obj59Scope = obj59;
                    ctx.PushParent(obj59Scope);
                    // Selects ^ /template/ SymbolIcon#ExpandCollapseChevron, that is, the chevron
                    // icon inside the template. Because it is nested in ^:checked, it applies only
                    // while the button is checked.
                    obj59Scope.Selector = Avalonia.Styling.Selectors.Name(Avalonia.Styling.Selectors.OfType(Avalonia.Styling.Selectors.Template(Avalonia.Styling.Selectors.Nesting((Avalonia.Styling.Selector)null)), typeof(FluentAvalonia.UI.Controls.SymbolIcon)), "ExpandCollapseChevron");
                    var obj60 = obj59Scope;
                    Avalonia.Styling.Setter obj62 = new Avalonia.Styling.Setter();
                    var obj62Scope = obj62;
                    ctx.PushParent(obj62Scope);
                    obj62Scope.Property = Avalonia.Visual.RenderTransformProperty;
                    // TransformConverter parses the string with the invariant culture and the
                    // context. It produces the 180-degree rotation applied to the chevron while
                    // the button is checked, in contrast to the "none" transform set in the
                    // template.
                    obj62Scope.Value = new global::Avalonia.Media.TransformConverter().ConvertFrom(ctx, 
                        global::System.Globalization.CultureInfo.InvariantCulture, 
                        "rotate(180deg)");
                    ctx.PopParent();
                    ((Avalonia.Styling.StyleBase)obj60).Add((Avalonia.Styling.SetterBase)obj62);
                    ctx.PopParent();
                    ((Avalonia.Styling.StyleBase)property94).Add((Avalonia.Styling.IStyle)obj59);
                    ctx.PopParent();
                    ((Avalonia.Styling.StyleBase)property93).Add((Avalonia.Styling.IStyle)obj56);
                    Avalonia.Styling.Style obj63 = new Avalonia.Styling.Style();
                    var obj63Scope = obj63;
                    // Builds ^:not(:empty) /template/ SymbolIcon#ExpandCollapseChevron. Not takes
                    // the nesting selector plus an ":empty" class test with a null base, so the
                    // setter applies whenever the button lacks :empty. This style is never pushed
                    // because its setter is a plain boolean.
                    obj63Scope.Selector = Avalonia.Styling.Selectors.Name(Avalonia.Styling.Selectors.OfType(Avalonia.Styling.Selectors.Template(Avalonia.Styling.Selectors.Not(Avalonia.Styling.Selectors.Nesting((Avalonia.Styling.Selector)null), Avalonia.Styling.Selectors.Class((Avalonia.Styling.Selector)null, ":empty"))), typeof(FluentAvalonia.UI.Controls.SymbolIcon)), "ExpandCollapseChevron");
                    var property96 = obj63Scope;
                    Avalonia.Styling.Setter obj65 = new Avalonia.Styling.Setter();
                    var obj65Scope = obj65;
                    obj65Scope.Property = Avalonia.Visual.IsVisibleProperty;
                    obj65Scope.Value = true;
                    property96.Add((Avalonia.Styling.SetterBase)obj65);
                    // property77 is the theme, so this style becomes the theme's last child, after
                    // the checked style.
                    property77.Add((Avalonia.Styling.IStyle)obj63);
                    // Pops the theme, which empties the stack this method filled, before returning
                    // it.
                    ctx.PopParent();
                    return obj9;
                }
            }

            private class XamlClosure_211
            {
                /// <summary>
                /// Builds one instance of the template tree and returns its FABorder root. It runs
                /// through the deferred factory, with serviceProvider supplied at instantiation
                /// time.
                /// </summary>
                public static object Build(IServiceProvider serviceProvider)
                {
                    // A fresh context for each build keeps this tree's parent stack separate from
                    // the theme's, which was emptied before Build returned.
                    var ctx = new XamlIlContext.Context<Avalonia.Styling.Styles>(serviceProvider, new object[] { NamespaceInfo.Singleton }, "avares://Customizer.Base/Styling/Styles.axaml");
                    if (serviceProvider != null)
                    {
                        var rootProvider = serviceProvider.GetService(typeof(Avalonia.Markup.Xaml.IRootObjectProvider));
                        if (rootProvider != null)
                            ctx.RootObject = (Avalonia.Styling.Styles)((Avalonia.Markup.Xaml.IRootObjectProvider)rootProvider).RootObject;
                    }
                    // The FABorder becomes the intermediate root before any child exists and is
                    // also the value returned at the end.
                    var BuildRes = ctx.IntermediateRoot = new global::FluentAvalonia.UI.Controls.FABorder();
                    global::FluentAvalonia.UI.Controls.FABorder XamlRoot_NSS_2 = null;
                    XamlRoot_NSS_2 = (global::FluentAvalonia.UI.Controls.FABorder)BuildRes;
                    ((global::System.ComponentModel.ISupportInitialize)XamlRoot_NSS_2).BeginInit();
                    ctx.PushParent(XamlRoot_NSS_2);
                    var NameScopeRoot_216 = XamlRoot_NSS_2;
                    var NameScopeRoot_217 = XamlRoot_NSS_2;
                    // The Name "Root" is what the theme's FABorder#Root selectors match.
                    // Registering it also makes the border findable by name within this template's
                    // scope.
                    NameScopeRoot_217.Name = "Root";
                    ctx.AvaloniaNameScope.Register("Root", NameScopeRoot_217);
                    // Each TemplateBinding links a Root property to the same property on the
                    // templated ToggleButton. The theme's base setters (brushes, zero thickness
                    // and radius, padding) reach the border this way.
                    Avalonia.AvaloniaObjectExtensions.Bind(NameScopeRoot_217, global::FluentAvalonia.UI.Controls.FABorder.BackgroundProperty, new Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue());
                    Avalonia.AvaloniaObjectExtensions.Bind(NameScopeRoot_217, global::FluentAvalonia.UI.Controls.FABorder.BorderBrushProperty, new Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty).ProvideValue());
                    Avalonia.AvaloniaObjectExtensions.Bind(NameScopeRoot_217, global::FluentAvalonia.UI.Controls.FABorder.BorderThicknessProperty, new Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty).ProvideValue());
                    Avalonia.AvaloniaObjectExtensions.Bind(NameScopeRoot_217, global::FluentAvalonia.UI.Controls.FABorder.CornerRadiusProperty, new Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.CornerRadiusProperty).ProvideValue());
                    Avalonia.AvaloniaObjectExtensions.Bind(NameScopeRoot_217, global::Avalonia.Controls.Decorator.PaddingProperty, new Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty).ProvideValue());
                    // Background and BorderBrush changes animate over 0.083 seconds, parsed from
                    // the XML duration "PT0.083S". Hover, press and disabled brush swaps on Root
                    // therefore blend instead of switching at once. The transitions are set at
                    // Template priority.
                    NameScopeRoot_217.SetValue(global::Avalonia.Animation.Animatable.TransitionsProperty, new global::Avalonia.Animation.Transitions
                    {
                        new Avalonia.Animation.BrushTransition
                        {
                            Duration = global::System.Xml.XmlConvert.ToTimeSpan("PT0.083S"),
                            Property = global::FluentAvalonia.UI.Controls.FABorder.BackgroundProperty
                        }
                        , new Avalonia.Animation.BrushTransition
                        {
                            Duration = global::System.Xml.XmlConvert.ToTimeSpan("PT0.083S"),
                            Property = global::FluentAvalonia.UI.Controls.FABorder.BorderBrushProperty
                        }
                    }
                    , global::Avalonia.Data.BindingPriority.Template);
                    // The Grid becomes the border's single child and is attached before its
                    // columns and children are filled in.
                    var BuildRes_220 = new global::Avalonia.Controls.Grid();
                    global::Avalonia.Controls.Grid XamlRoot_NSS_3 = null;
                    XamlRoot_NSS_3 = (global::Avalonia.Controls.Grid)BuildRes_220;
                    ((global::System.ComponentModel.ISupportInitialize)XamlRoot_NSS_3).BeginInit();
                    NameScopeRoot_216.Child = XamlRoot_NSS_3;
                    ctx.PushParent(XamlRoot_NSS_3);
                    var NameScopeRoot_222 = XamlRoot_NSS_3;
                    var NameScopeRoot_223 = XamlRoot_NSS_3;
                    // The first column takes all leftover width and the second only what its
                    // content measures. For example, a 300-wide header whose chevron needs 40 with
                    // margin gives the content area 260.
                    NameScopeRoot_223.ColumnDefinitions = new global::Avalonia.Controls.ColumnDefinitions()
                    {
                        new global::Avalonia.Controls.ColumnDefinition(new global::Avalonia.Controls.GridLength(1d, global::Avalonia.Controls.GridUnitType.Star))
                        , new global::Avalonia.Controls.ColumnDefinition(new global::Avalonia.Controls.GridLength(0d, global::Avalonia.Controls.GridUnitType.Auto))
                    };
                    var BuildRes_225 = NameScopeRoot_223.Children;
                    var BuildRes_226 = new global::Avalonia.Controls.Presenters.ContentPresenter();
                    global::Avalonia.Controls.Presenters.ContentPresenter XamlRoot_NSS_4 = null;
                    XamlRoot_NSS_4 = (global::Avalonia.Controls.Presenters.ContentPresenter)BuildRes_226;
                    ((global::System.ComponentModel.ISupportInitialize)XamlRoot_NSS_4).BeginInit();
                    // The presenter is added to the grid before its Content binding is set. With
                    // no Grid.Column set, it lands in the star column 0.
                    BuildRes_225.Add(XamlRoot_NSS_4);
                    var NameScopeRoot_229 = XamlRoot_NSS_4;
                    // The Content binding is routed through DynamicSetter_1 with the property
                    // typed as StyledProperty<object>, rather than bound directly.
                    DynamicSetters_212.DynamicSetter_1(NameScopeRoot_229, global::Avalonia.Data.BindingPriority.Template, new Avalonia.Data.TemplateBinding((global::Avalonia.StyledProperty<object>)global::Avalonia.Controls.ContentControl.ContentProperty).ProvideValue());
                    ((global::System.ComponentModel.ISupportInitialize)NameScopeRoot_229).EndInit();
                    var BuildRes_232 = NameScopeRoot_223.Children;
                    var BuildRes_233 = new global::FluentAvalonia.UI.Controls.SymbolIcon();
                    global::FluentAvalonia.UI.Controls.SymbolIcon XamlRoot_NSS_5 = null;
                    XamlRoot_NSS_5 = (global::FluentAvalonia.UI.Controls.SymbolIcon)BuildRes_233;
                    ((global::System.ComponentModel.ISupportInitialize)XamlRoot_NSS_5).BeginInit();
                    BuildRes_232.Add(XamlRoot_NSS_5);
                    var NameScopeRoot_236 = XamlRoot_NSS_5;
                    ctx.PushParent(XamlRoot_NSS_5);
                    var NameScopeRoot_237 = XamlRoot_NSS_5;
                    NameScopeRoot_237.Name = "ExpandCollapseChevron";
                    ctx.AvaloniaNameScope.Register("ExpandCollapseChevron", NameScopeRoot_237);
                    // The icon shows ChevronDown at font size 18. Both values are set at Template
                    // priority, so local values on the icon take precedence.
                    NameScopeRoot_237.SetValue(global::FluentAvalonia.UI.Controls.SymbolIcon.SymbolProperty, global::FluentAvalonia.UI.Controls.Symbol.ChevronDown, global::Avalonia.Data.BindingPriority.Template);
                    NameScopeRoot_237.SetValue(global::FluentAvalonia.UI.Controls.SymbolIcon.FontSizeProperty, 18d, global::Avalonia.Data.BindingPriority.Template);
                    // Same pattern as the theme setters: the target property is exposed only
                    // during ProvideValue. Here the result is bound directly to the icon's
                    // Foreground.
                    ctx.ProvideTargetProperty = global::FluentAvalonia.UI.Controls.FAIconElement.ForegroundProperty;
                    var foregroundBinding = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("ExpanderChevronForeground").ProvideValue(ctx);
                    ctx.ProvideTargetProperty = null;
                    Avalonia.AvaloniaObjectExtensions.Bind(NameScopeRoot_237, global::FluentAvalonia.UI.Controls.FAIconElement.ForegroundProperty, foregroundBinding);
                    // "none" parses to no transform. The theme's checked style is what supplies
                    // the 180-degree rotation.
                    NameScopeRoot_237.SetValue(global::Avalonia.Visual.RenderTransformProperty, (global::Avalonia.Media.ITransform)new global::Avalonia.Media.TransformConverter().ConvertFrom(ctx, 
                        global::System.Globalization.CultureInfo.InvariantCulture, 
                        "none"), 
                        global::Avalonia.Data.BindingPriority.Template);
                    // The chevron margin also comes from a dynamic resource, so it follows
                    // resource changes like the brushes do.
                    ctx.ProvideTargetProperty = global::Avalonia.Layout.Layoutable.MarginProperty;
                    var marginBinding = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("SettingsExpanderExpandCollapseChevronMargin").ProvideValue(ctx);
                    ctx.ProvideTargetProperty = null;
                    Avalonia.AvaloniaObjectExtensions.Bind(NameScopeRoot_237, global::Avalonia.Layout.Layoutable.MarginProperty, marginBinding);
                    // Column 1 is the auto-sized column, which keeps the chevron at the trailing
                    // edge.
                    NameScopeRoot_237.SetValue(global::Avalonia.Controls.Grid.ColumnProperty, 1, global::Avalonia.Data.BindingPriority.Template);
                    // Hidden by default. In the theme, only the :not(:empty) style sets IsVisible
                    // to true, so no chevron is shown for a button marked :empty.
                    NameScopeRoot_237.SetValue(global::Avalonia.Visual.IsVisibleProperty, false, global::Avalonia.Data.BindingPriority.Template);
                    // Pops the icon and ends its initialization, then unwinds the grid and the
                    // border in the reverse of the order they were pushed.
                    ctx.PopParent();
                    ((global::System.ComponentModel.ISupportInitialize)BuildRes_233).EndInit();
                    ctx.PopParent();
                    ((global::System.ComponentModel.ISupportInitialize)BuildRes_220).EndInit();
                    ctx.PopParent();
                    ((global::System.ComponentModel.ISupportInitialize)BuildRes).EndInit();
                    return BuildRes;
                }
                
                /// <summary>
                /// Holds the setter used for the presenter's Content property.
                /// </summary>
                private class DynamicSetters_212
                {
                    /// <summary>
                    /// Applies value to ContentPresenter.Content. Since the parameter is typed
                    /// IBinding, any non-null value matches the pattern and is bound. A null value
                    /// fails the match and is written with SetValue at the given priority.
                    /// </summary>
                    public static void DynamicSetter_1(global::Avalonia.Controls.Presenters.ContentPresenter inst, global::Avalonia.Data.BindingPriority priority, global::Avalonia.Data.IBinding value)
                    {
                        {
                            global::Avalonia.Controls.Presenters.ContentPresenter styleTarget = (global::Avalonia.Controls.Presenters.ContentPresenter)inst;
                            if (value is global::Avalonia.Data.IBinding xamlIlBinding)
                                global::Avalonia.AvaloniaObjectExtensions.Bind(styleTarget, (global::Avalonia.StyledProperty<object>)global::Avalonia.Controls.Presenters.ContentPresenter.ContentProperty, xamlIlBinding);
                            else
                                ((global::Avalonia.AvaloniaObject)styleTarget).SetValue((global::Avalonia.StyledProperty<object>)global::Avalonia.Controls.Presenters.ContentPresenter.ContentProperty, value, priority);
                        }
                        return;
                    }
                }
            }
        }
    }
}
