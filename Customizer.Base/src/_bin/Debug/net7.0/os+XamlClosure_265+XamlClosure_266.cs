/*
 * Builds and returns a Button ControlTheme for a Styles resource. The theme holds base setters, a
 * template setter and nested state styles. The base setters take background and foreground from
 * dynamic resources and set no border, a fixed 46-unit width, the symbol font, focus and tab stop.
 * The template's content is a deferred factory around XamlClosure_266.Build. The state styles
 * animate the template's InnerAccountBorder, recolour its OuterAccountBorder, InnerAccountBorder
 * and FontIcon, and dim the button when disabled. One context object, parentContext, is shared by
 * every step: each object is pushed onto its parent stack before its properties are resolved and
 * popped afterwards, so the pushes and pops stay balanced.
 */
namespace CompiledAvaloniaXaml
{
    public partial class os
    {
        private partial class XamlClosure_265
        {
            /// <summary>
            /// Takes an optional service provider and returns a fully populated ControlTheme. When
            /// clo_arg is null, the context's RootObject is left unset, while the rest of the theme
            /// is built the same way.
            /// </summary>
            public static object Build(global::System.IServiceProvider clo_arg) {
                // The context gets the caller's provider, a seed array holding os.ow.Singleton and
                // the base URI of the styles resource. Markup extensions receive this context when
                // their values are provided.
                XamlIlContext.Context<global::Avalonia.Styling.Styles> parentContext = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(clo_arg, new object[]{((object)(global::CompiledAvaloniaXaml.os.ow.Singleton))}, "avares://Customizer.Base/Styling/Styles.axaml");
                object scan;
                // RootObject is copied only when a provider exists and it offers
                // IRootObjectProvider. A root object that is not a Styles makes the cast below
                // throw InvalidCastException.
                if (clo_arg != null) {
                    scan = clo_arg.GetService(typeof(global::Avalonia.Markup.Xaml.IRootObjectProvider));
                    if (scan != null) {
                        scan = ((global::Avalonia.Markup.Xaml.IRootObjectProvider)scan).RootObject;
                        parentContext.RootObject = (global::Avalonia.Styling.Styles)scan;
                    }
                }
                global::Avalonia.Styling.ControlTheme __ret1 = null;
                // The theme is pushed first and stays on the parent stack for the whole build. The
                // final PopParent before the return removes it.
                __ret1 = new global::Avalonia.Styling.ControlTheme();
                global::Avalonia.Styling.ControlTheme __ret = __ret1;
                parentContext.PushParent(__ret);
                // With Button as the target type, this theme is meant only for Button controls.
                __ret.TargetType = typeof(global::Avalonia.Controls.Button);
                global::Avalonia.Styling.ControlTheme __parent1 = __ret;
                global::Avalonia.Styling.ControlTheme __parent2 = __ret;
                // A setter that needs a markup extension is pushed as a parent while its value is
                // resolved, so the extension sees the setter as the object under construction.
                // Setters with plain values further down skip this.
                global::Avalonia.Styling.Setter __property_1 = new global::Avalonia.Styling.Setter();
                global::Avalonia.Styling.Setter __ret2 = null;
                __ret2 = __property_1;
                parentContext.PushParent(__ret2);
                __ret2.Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty;
                global::Avalonia.Styling.Setter __parent3 = __ret2;
                // A DynamicResource yields an IBinding that follows the resource key. If the
                // resource changes later, the Background of themed buttons updates with it.
                global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension __node_1 = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension((object)"FATitle_SysCaptionBackground");
                XamlIlContext.Context<global::Avalonia.Styling.Styles> __ctx1 = parentContext;
                // ProvideTargetProperty is set just for this ProvideValue call and cleared right
                // after, so a later extension never sees a stale target. The same set, call and
                // clear pattern repeats for every extension below.
                parentContext.ProvideTargetProperty = XamlIlHelpers.dzn();
                global::Avalonia.Data.IBinding __value = __node_1.ProvideValue(__ctx1);
                parentContext.ProvideTargetProperty = null;
                __parent3.Value = (object)(global::Avalonia.Data.IBinding)__value;
                // This pop matches the setter push above. Only after it is the setter added to the
                // theme's setter list.
                parentContext.PopParent();
                ((global::Avalonia.Styling.StyleBase)__parent2).Add((global::Avalonia.Styling.SetterBase)__property_1);
                ((global::Avalonia.Styling.StyleBase)__parent1).Add((global::Avalonia.Styling.SetterBase)new global::Avalonia.Styling.Setter {
                    // A null brush and a zero thickness together leave no visible border from the
                    // theme.
                    Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty,
                    Value = (object)null
                });
                ((global::Avalonia.Styling.StyleBase)__parent1).Add((global::Avalonia.Styling.SetterBase)new global::Avalonia.Styling.Setter {
                    Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty,
                    Value = (object)new global::Avalonia.Thickness(0.0, 0.0, 0.0, 0.0)
                });
                ((global::Avalonia.Styling.StyleBase)__parent1).Add((global::Avalonia.Styling.SetterBase)new global::Avalonia.Styling.Setter {
                    // A fixed width of 46, with vertical stretch below, lets the button fill the
                    // height of its row at a constant width.
                    Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Layout.Layoutable.WidthProperty,
                    Value = (object)46.0
                });
                // __parent4, __parent6, __parent8 and the other aliases all point to the same
                // theme object, so every Add goes into one ordered setter list.
                global::Avalonia.Styling.ControlTheme __parent4 = __parent1;
                global::Avalonia.Styling.Setter __property_2 = new global::Avalonia.Styling.Setter();
                __ret2 = __property_2;
                parentContext.PushParent(__ret2);
                __ret2.Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Primitives.TemplatedControl.ForegroundProperty;
                global::Avalonia.Styling.Setter __parent5 = __ret2;
                global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension __node_2 = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension((object)"FATitle_SysCaptionForeground");
                XamlIlContext.Context<global::Avalonia.Styling.Styles> __ctx2 = __ctx1;
                parentContext.ProvideTargetProperty = XamlIlHelpers.dzn();
                global::Avalonia.Data.IBinding __value1 = __node_2.ProvideValue(__ctx2);
                parentContext.ProvideTargetProperty = null;
                __parent5.Value = (object)(global::Avalonia.Data.IBinding)__value1;
                parentContext.PopParent();
                ((global::Avalonia.Styling.StyleBase)__parent4).Add((global::Avalonia.Styling.SetterBase)__property_2);
                ((global::Avalonia.Styling.StyleBase)__parent1).Add((global::Avalonia.Styling.SetterBase)new global::Avalonia.Styling.Setter {
                    // Stretch lets the button take the full height its container gives it.
                    Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty,
                    Value = (object)global::Avalonia.Layout.VerticalAlignment.Stretch
                });
                global::Avalonia.Styling.ControlTheme __parent6 = __parent1;
                global::Avalonia.Styling.Setter __property_3 = new global::Avalonia.Styling.Setter();
                __ret2 = __property_3;
                parentContext.PushParent(__ret2);
                __ret2.Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Primitives.TemplatedControl.FontFamilyProperty;
                global::Avalonia.Styling.Setter __parent7 = __ret2;
                // Unlike the DynamicResource setters, StaticResource resolves
                // SymbolThemeFontFamily once, at build time, and does not track later changes.
                global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension __node_3 = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension((object)"SymbolThemeFontFamily");
                XamlIlContext.Context<global::Avalonia.Styling.Styles> __ctx3 = __ctx2;
                parentContext.ProvideTargetProperty = XamlIlHelpers.dzn();
                object __value2 = __node_3.ProvideValue(__ctx3);
                parentContext.ProvideTargetProperty = null;
                __parent7.Value = (object)__value2;
                parentContext.PopParent();
                ((global::Avalonia.Styling.StyleBase)__parent6).Add((global::Avalonia.Styling.SetterBase)__property_3);
                ((global::Avalonia.Styling.StyleBase)__parent1).Add((global::Avalonia.Styling.SetterBase)new global::Avalonia.Styling.Setter {
                    // A font size of 14 applies to text and glyphs in the template that inherit
                    // the button's font settings.
                    Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Primitives.TemplatedControl.FontSizeProperty,
                    Value = (object)14.0
                });
                ((global::Avalonia.Styling.StyleBase)__parent1).Add((global::Avalonia.Styling.SetterBase)new global::Avalonia.Styling.Setter {
                    // Focusable and IsTabStop are both true, so the button can take keyboard focus
                    // and is reached by Tab navigation.
                    Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Input.InputElement.FocusableProperty,
                    Value = (object)true
                });
                ((global::Avalonia.Styling.StyleBase)__parent1).Add((global::Avalonia.Styling.SetterBase)new global::Avalonia.Styling.Setter {
                    Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Input.InputElement.IsTabStopProperty,
                    Value = (object)true
                });
                global::Avalonia.Styling.ControlTheme __parent8 = __parent1;
                global::Avalonia.Styling.Setter __property_4 = new global::Avalonia.Styling.Setter();
                __ret2 = __property_4;
                parentContext.PushParent(__ret2);
                // The Template setter's value is a ControlTemplate whose visual tree is not built
                // here.
                __ret2.Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty;
                global::Avalonia.Styling.Setter __parent9 = __ret2;
                global::Avalonia.Markup.Xaml.Templates.ControlTemplate __property_5 = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate();
                global::Avalonia.Markup.Xaml.Templates.ControlTemplate __ret3 = null;
                __ret3 = __property_5;
                parentContext.PushParent(__ret3);
                // Content is a factory: DeferredTransformationFactoryV2 wraps
                // XamlClosure_266.Build together with parentContext. The template tree is
                // therefore built later, each time the template is applied to a Button, and not
                // once while this theme is created.
                __ret3.Content = ((global::System.Func<global::System.IServiceProvider, object>)(global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>(new global::System.Func<global::System.IServiceProvider, object>(global::CompiledAvaloniaXaml.os.XamlClosure_265.XamlClosure_266.Build), parentContext)));
                parentContext.PopParent();
                // The template is assigned to the setter only after its own pop, which keeps the
                // parent stack in step with the object nesting.
                __parent9.Value = (object)(global::Avalonia.Markup.Xaml.Templates.ControlTemplate)__ret3;
                parentContext.PopParent();
                ((global::Avalonia.Styling.StyleBase)__parent8).Add((global::Avalonia.Styling.SetterBase)__property_4);
                global::Avalonia.Styling.ControlTheme __parent10 = __parent1;
                global::Avalonia.Styling.Style __selector_1 = new global::Avalonia.Styling.Style();
                global::Avalonia.Styling.Style __parent11 = __selector_1;
                // This is the resting style. It matches only when the button has none of
                // :pointerover, :pressed and :flyout-open. For example, a hovered button gains
                // :pointerover, the Or matches, the Not fails and this style stops applying; when
                // the pointer leaves, it matches again and its animation runs back.
                __parent11.Selector = (global::Avalonia.Styling.Selectors.Not(global::Avalonia.Styling.Selectors.Nesting(null), global::Avalonia.Styling.Selectors.Or(new global::System.Collections.Generic.List<global::Avalonia.Styling.Selector>{global::Avalonia.Styling.Selectors.Class(null, ":pointerover"), global::Avalonia.Styling.Selectors.Class(null, ":pressed"), global::Avalonia.Styling.Selectors.Class(null, ":flyout-open")})))
;
                global::Avalonia.Styling.Style __selector_2 = new global::Avalonia.Styling.Style();
                // Template(Nesting) limits the match to the button's own template tree, where it
                // targets the Border named InnerAccountBorder. The pointerover style below targets
                // the same Border.
                __selector_2.Selector = (global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Nesting(null)), typeof(global::Avalonia.Controls.Border)), "InnerAccountBorder"));
                global::System.Collections.Generic.IList<global::Avalonia.Animation.IAnimation> __prop_1 = ((global::Avalonia.Styling.StyleBase)__selector_2).Animations;
                global::Avalonia.Animation.Animation __animation_1 = new global::Avalonia.Animation.Animation();
                // 2,000,000 ticks at 100 ns each is 0.2 s. FillMode.Forward keeps the final
                // keyframe's values once the animation ends, so the border stays at its end state.
                __animation_1.Duration = global::System.TimeSpan.FromTicks(2000000L);
                __animation_1.FillMode = global::Avalonia.Animation.FillMode.Forward;
                global::Avalonia.Animation.KeyFrames __prop_2 = __animation_1.Children;
                global::Avalonia.Animation.KeyFrame __children_key_1 = new global::Avalonia.Animation.KeyFrame();
                // The single keyframe sits at 100%, so the animation moves from whatever values
                // the border has toward a corner radius of 25 and a size of 21 by 21.
                __children_key_1.Cue = (global::Avalonia.Animation.Cue.Parse("100%", global::System.Globalization.CultureInfo.InvariantCulture));
                __children_key_1.Setters.Add(new global::Avalonia.Styling.Setter {
                    Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Border.CornerRadiusProperty,
                    Value = (object)new global::Avalonia.CornerRadius(25.0, 25.0, 25.0, 25.0)
                });
                __children_key_1.Setters.Add(new global::Avalonia.Styling.Setter {
                    Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Layout.Layoutable.WidthProperty,
                    Value = (object)21.0
                });
                __children_key_1.Setters.Add(new global::Avalonia.Styling.Setter {
                    Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Layout.Layoutable.HeightProperty,
                    Value = (object)21.0
                });
                ((global::Avalonia.Collections.AvaloniaList<global::Avalonia.Animation.KeyFrame>)__prop_2).Add(__children_key_1);
                // Nothing in this block resolves a markup extension, so its objects are built
                // without pushing them onto the context.
                __prop_1.Add(__animation_1);
                ((global::Avalonia.Styling.StyleBase)__parent11).Add((global::Avalonia.Styling.IStyle)__selector_2);
                ((global::Avalonia.Styling.StyleBase)__parent10).Add((global::Avalonia.Styling.IStyle)__selector_1);
                global::Avalonia.Styling.ControlTheme __parent12 = __parent1;
                global::Avalonia.Styling.Style __selector_4 = new global::Avalonia.Styling.Style();
                global::Avalonia.Styling.Style __ret8 = null;
                __ret8 = __selector_4;
                parentContext.PushParent(__ret8);
                // This style applies while the button is under the pointer. Its objects are pushed
                // because the bindings deeper inside are resolved against the context.
                __ret8.Selector = (global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), ":pointerover"))
;
                global::Avalonia.Styling.Style __parent13 = __ret8;
                // __parent13 and __selector_3 both alias this style. The Border style and the
                // FontIcon style below are added to it through those two names.
                global::Avalonia.Styling.Style __selector_3 = __ret8;
                global::Avalonia.Styling.Style __selector_5 = new global::Avalonia.Styling.Style();
                __ret8 = __selector_5;
                parentContext.PushParent(__ret8);
                __ret8.Selector = (global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Nesting(null)), typeof(global::Avalonia.Controls.Border)), "InnerAccountBorder"))
;
                global::System.Collections.Generic.IList<global::Avalonia.Animation.IAnimation> __prop_5 = ((global::Avalonia.Styling.StyleBase)__ret8).Animations;
                global::Avalonia.Animation.Animation __animation_2 = new global::Avalonia.Animation.Animation();
                global::Avalonia.Animation.Animation __ret9 = null;
                __ret9 = __animation_2;
                // The animation and its keyframe are pushed in turn, so the bindings below resolve
                // with the keyframe, animation and style on the parent stack. They are popped in
                // reverse order further down.
                parentContext.PushParent(__ret9);
                ((global::Avalonia.Animation.Animation)__ret9).Duration = (global::System.TimeSpan.FromTicks(2000000L))
;
                ((global::Avalonia.Animation.Animation)__ret9).FillMode = global::Avalonia.Animation.FillMode.Forward;
                global::Avalonia.Animation.KeyFrames __prop_6 = ((global::Avalonia.Animation.Animation)__ret9).Children;
                global::Avalonia.Animation.KeyFrame __ret4 = new global::Avalonia.Animation.KeyFrame();
                global::Avalonia.Animation.KeyFrame __ret5 = null;
                __ret5 = __ret4;
                parentContext.PushParent(__ret5);
                ((global::Avalonia.Animation.KeyFrame)__ret5).Cue = (global::Avalonia.Animation.Cue.Parse("100%", global::System.Globalization.CultureInfo.InvariantCulture))
;
                global::Avalonia.Animation.KeyFrame __parent15 = __ret5;
                ((global::Avalonia.Animation.KeyFrame)__ret5).Setters.Add(new global::Avalonia.Styling.Setter {
                    // Corner radius animates to 0 over the same 0.2 s, so on hover the border
                    // loses the rounded corners the resting style gives it.
                    Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Border.CornerRadiusProperty,
                    Value = (object)new global::Avalonia.CornerRadius(0.0, 0.0, 0.0, 0.0)
                });
                global::Avalonia.Collections.AvaloniaList<global::Avalonia.Animation.IAnimationSetter> __prop_7 = ((global::Avalonia.Animation.KeyFrame)__parent15).Setters;
                global::Avalonia.Styling.Setter __property_6 = new global::Avalonia.Styling.Setter();
                global::Avalonia.Styling.Setter __ret6 = null;
                __ret6 = __property_6;
                parentContext.PushParent(__ret6);
                __ret6.Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Layout.Layoutable.WidthProperty;
                global::Avalonia.Styling.Setter __parent16 = __ret6;
                // The Width target is a compiled binding from the Border itself to its
                // TemplatedParent, then that control's Bounds, then the member that
                // XamlIlHelpers.dzy() selects, read through an INotifyPropertyChanged accessor.
                // The hovered border therefore animates toward a size taken from the button's own
                // bounds and not toward a fixed number.
                global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension __node_4 = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.CompiledBindingPathBuilder().Self().Property(global::Avalonia.StyledElement.TemplatedParentProperty, global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor).Property(global::Avalonia.Visual.BoundsProperty, global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor).Property(XamlIlHelpers.dzy(), global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
                XamlIlContext.Context<global::Avalonia.Styling.Styles> __ctx4 = __ctx3;
                parentContext.ProvideTargetProperty = XamlIlHelpers.dzn();
                global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension __value3 = __node_4.ProvideValue(__ctx4);
                parentContext.ProvideTargetProperty = null;
                // The binding extension itself becomes the setter's value, and the animation
                // evaluates it against its target.
                __parent16.Value = (object)(global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension)__value3;
                parentContext.PopParent();
                ((global::Avalonia.Collections.AvaloniaList<global::Avalonia.Animation.IAnimationSetter>)__prop_7).Add((global::Avalonia.Animation.IAnimationSetter)__property_6);
                global::Avalonia.Collections.AvaloniaList<global::Avalonia.Animation.IAnimationSetter> __prop_8 = ((global::Avalonia.Animation.KeyFrame)__parent15).Setters;
                global::Avalonia.Styling.Setter __property_7 = new global::Avalonia.Styling.Setter();
                __ret6 = __property_7;
                parentContext.PushParent(__ret6);
                __ret6.Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Layout.Layoutable.HeightProperty;
                global::Avalonia.Styling.Setter __parent17 = __ret6;
                // Height uses the same path as Width, except that the last member comes from
                // XamlIlHelpers.eaa().
                global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension __node_5 = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.CompiledBindingPathBuilder().Self().Property(global::Avalonia.StyledElement.TemplatedParentProperty, global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor).Property(global::Avalonia.Visual.BoundsProperty, global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor).Property(XamlIlHelpers.eaa(), global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build());
                XamlIlContext.Context<global::Avalonia.Styling.Styles> __ctx5 = __ctx4;
                parentContext.ProvideTargetProperty = XamlIlHelpers.dzn();
                global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension __value4 = __node_5.ProvideValue(__ctx5);
                parentContext.ProvideTargetProperty = null;
                __parent17.Value = (object)(global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension)__value4;
                parentContext.PopParent();
                ((global::Avalonia.Collections.AvaloniaList<global::Avalonia.Animation.IAnimationSetter>)__prop_8).Add((global::Avalonia.Animation.IAnimationSetter)__property_7);
                // These three pops remove, in order, the keyframe, the animation and the inner
                // Border style, which reverses their pushes above.
                parentContext.PopParent();
                ((global::Avalonia.Collections.AvaloniaList<global::Avalonia.Animation.KeyFrame>)__prop_6).Add((global::Avalonia.Animation.KeyFrame)__ret4);
                parentContext.PopParent();
                __prop_5.Add((global::Avalonia.Animation.IAnimation)__animation_2);
                parentContext.PopParent();
                ((global::Avalonia.Styling.StyleBase)__parent13).Add((global::Avalonia.Styling.IStyle)__selector_5);
                global::Avalonia.Styling.Style __selector_6 = new global::Avalonia.Styling.Style();
                __ret8 = __selector_6;
                parentContext.PushParent(__ret8);
                // This style targets any FontIcon in the button's template. Its setter uses
                // FAIconElement.ForegroundProperty, because that is the property that sets an icon
                // element's glyph colour.
                __ret8.Selector = (global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Nesting(null)), typeof(global::FluentAvalonia.UI.Controls.FontIcon)))
;
                global::Avalonia.Styling.Style __parent18 = __ret8;
                global::Avalonia.Styling.Setter __property_8 = new global::Avalonia.Styling.Setter();
                __ret6 = __property_8;
                parentContext.PushParent(__ret6);
                __ret6.Property = (global::Avalonia.AvaloniaProperty)global::FluentAvalonia.UI.Controls.FAIconElement.ForegroundProperty;
                global::Avalonia.Styling.Setter __parent19 = __ret6;
                // On hover, the icon takes the AccentButtonForegroundPointerOver resource,
                // resolved dynamically so later resource changes are followed.
                global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension __node_6 = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension((object)"AccentButtonForegroundPointerOver");
                XamlIlContext.Context<global::Avalonia.Styling.Styles> __ctx6 = __ctx5;
                parentContext.ProvideTargetProperty = XamlIlHelpers.dzn();
                global::Avalonia.Data.IBinding __value5 = __node_6.ProvideValue(__ctx6);
                parentContext.ProvideTargetProperty = null;
                __parent19.Value = (object)(global::Avalonia.Data.IBinding)__value5;
                parentContext.PopParent();
                ((global::Avalonia.Styling.StyleBase)__parent18).Add((global::Avalonia.Styling.SetterBase)__property_8);
                parentContext.PopParent();
                ((global::Avalonia.Styling.StyleBase)__selector_3).Add((global::Avalonia.Styling.IStyle)__selector_6);
                // This pop closes the pointerover style pushed earlier. Only then is the style
                // added to the theme.
                parentContext.PopParent();
                ((global::Avalonia.Styling.StyleBase)__parent12).Add((global::Avalonia.Styling.IStyle)__selector_4);
                global::Avalonia.Styling.ControlTheme __parent20 = __parent1;
                global::Avalonia.Styling.Style __selector_7 = new global::Avalonia.Styling.Style();
                parentContext.PushParent(__selector_7);
                // The pressed style matches if either :pressed or :flyout-open is present. A
                // button with an open flyout looks pressed even after it is released.
                __selector_7.Selector = (global::Avalonia.Styling.Selectors.Or(new global::System.Collections.Generic.List<global::Avalonia.Styling.Selector>{global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), ":pressed"), global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), ":flyout-open")}));
                global::Avalonia.Styling.Style __parent21 = __selector_7;
                global::Avalonia.Styling.Style __selector_8 = new global::Avalonia.Styling.Style();
                parentContext.PushParent(__selector_8);
                // While pressed, the Border named OuterAccountBorder takes its background from the
                // AccentButtonBackgroundPressed resource.
                __selector_8.Selector = (global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Nesting(null)), typeof(global::Avalonia.Controls.Border)), "OuterAccountBorder"));
                global::Avalonia.Styling.Style __parent22 = __selector_8;
                global::Avalonia.Styling.Setter __property_9 = new global::Avalonia.Styling.Setter();
                global::Avalonia.Styling.Setter __ret7 = null;
                __ret7 = __property_9;
                parentContext.PushParent(__ret7);
                __ret7.Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Border.BackgroundProperty;
                global::Avalonia.Styling.Setter __parent23 = __ret7;
                global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension __node_7 = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension((object)"AccentButtonBackgroundPressed");
                XamlIlContext.Context<global::Avalonia.Styling.Styles> __ctx7 = __ctx6;
                parentContext.ProvideTargetProperty = XamlIlHelpers.dzn();
                global::Avalonia.Data.IBinding __value6 = __node_7.ProvideValue(__ctx7);
                parentContext.ProvideTargetProperty = null;
                __parent23.Value = (object)(global::Avalonia.Data.IBinding)__value6;
                parentContext.PopParent();
                ((global::Avalonia.Styling.StyleBase)__parent22).Add((global::Avalonia.Styling.SetterBase)__property_9);
                parentContext.PopParent();
                ((global::Avalonia.Styling.StyleBase)__parent21).Add((global::Avalonia.Styling.IStyle)__selector_8);
                global::Avalonia.Styling.Style __parent24 = __parent21;
                global::Avalonia.Styling.Style __selector_9 = new global::Avalonia.Styling.Style();
                // The InnerAccountBorder gets a fixed immutable brush built from a packed colour
                // value. No resource is involved, so theme changes do not affect this colour.
                __selector_9.Selector = (global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Nesting(null)), typeof(global::Avalonia.Controls.Border)), "InnerAccountBorder"));
                __selector_9.Setters.Add(new global::Avalonia.Styling.Setter {
                    Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Border.BackgroundProperty,
                    Value = (object)new global::Avalonia.Media.Immutable.ImmutableSolidColorBrush(16777215u)
                });
                ((global::Avalonia.Styling.StyleBase)__parent24).Add((global::Avalonia.Styling.IStyle)__selector_9);
                global::Avalonia.Styling.Style __parent25 = __parent21;
                global::Avalonia.Styling.Style __selector_10 = new global::Avalonia.Styling.Style();
                parentContext.PushParent(__selector_10);
                // If a pressed button also matches :pointerover, both styles set the FontIcon
                // foreground. This style is added to the theme later in the list, so at equal
                // priority its value takes precedence.
                __selector_10.Selector = (global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Nesting(null)), typeof(global::FluentAvalonia.UI.Controls.FontIcon)))
;
                global::Avalonia.Styling.Style __parent26 = __selector_10;
                global::Avalonia.Styling.Setter __property_10 = new global::Avalonia.Styling.Setter();
                __ret7 = __property_10;
                parentContext.PushParent(__ret7);
                __ret7.Property = (global::Avalonia.AvaloniaProperty)global::FluentAvalonia.UI.Controls.FAIconElement.ForegroundProperty;
                global::Avalonia.Styling.Setter __parent27 = __ret7;
                global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension __node_8 = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension((object)"AccentButtonForegroundPressed");
                XamlIlContext.Context<global::Avalonia.Styling.Styles> __ctx8 = __ctx7;
                parentContext.ProvideTargetProperty = XamlIlHelpers.dzn();
                global::Avalonia.Data.IBinding __value7 = __node_8.ProvideValue(__ctx8);
                parentContext.ProvideTargetProperty = null;
                __parent27.Value = (object)(global::Avalonia.Data.IBinding)__value7;
                parentContext.PopParent();
                ((global::Avalonia.Styling.StyleBase)__parent26).Add((global::Avalonia.Styling.SetterBase)__property_10);
                parentContext.PopParent();
                ((global::Avalonia.Styling.StyleBase)__parent25).Add((global::Avalonia.Styling.IStyle)__selector_10);
                // This pop closes the pressed style, matching its push above.
                parentContext.PopParent();
                ((global::Avalonia.Styling.StyleBase)__parent20).Add((global::Avalonia.Styling.IStyle)__selector_7);
                global::Avalonia.Styling.Style __selector_11 = new global::Avalonia.Styling.Style();
                // When the button has the :disabled pseudo-class, the whole control, template
                // included, is drawn at half opacity: 0.5 times whatever opacity it would
                // otherwise have.
                __selector_11.Selector = (global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Nesting(null), ":disabled"))
;
                __selector_11.Setters.Add(new global::Avalonia.Styling.Setter {
                    Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Visual.OpacityProperty,
                    Value = (object)0.5
                });
                ((global::Avalonia.Styling.StyleBase)__parent1).Add((global::Avalonia.Styling.IStyle)__selector_11);
                // This last pop matches the push of the theme at the start, which leaves the
                // context's parent stack as Build found it before the theme is returned.
                parentContext.PopParent();
                return __ret;
            }
        }
    }
}
