/*
 * Builds five visual trees for templated controls, each through its own static Build method: a
 * FABorder holding a ContentPresenter, a Border holding a ContentPresenter fed by compiled
 * bindings, an empty Grid, a Border holding an ItemsPresenter whose visibility follows the
 * selected index, and a horizontal StackPanel with one input-inert Button. Every Build creates a
 * context from the service provider, adopts the provider's Styles root object when one is offered,
 * then creates the root element between BeginInit and EndInit and attaches its children. Named
 * parts are registered in the context's name scope, and most properties are bound to the templated
 * parent. PushParent and PopParent calls nest strictly, so resource and binding lookups made
 * during construction see the correct ancestor chain. The DynamicSetters helpers decide at run
 * time whether a supplied value is bound or stored directly.
 */
namespace CompiledAvaloniaXaml
{
    public partial class os
    {
        partial class XamlClosure_268
        {
            /// <summary>
            /// Holds the builder for the FABorder-based tree; the DynamicSetters_270 helper it uses
            /// is nested inside it.
            /// </summary>
            class XamlClosure_269
            {
                /// <summary>
                /// Returns a FABorder named "Root" whose Child is a ContentPresenter named
                /// "PART_ContentPresenter". Unlike the other builders in this class, it never calls
                /// PushParent, so the context's parent stack stays as it was created for the whole
                /// build.
                /// </summary>
                public static object Build(global::System.IServiceProvider prov)
                {
                    // The context is typed to Styles and receives an object array plus a resource
                    // identifier. All five builders create their context identically, so each call
                    // to Build works with a fresh, independent context.
                    var ctx = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(prov, new object[] { os.ow.Singleton }
                    , "avares://Customizer.Base/Styling/Styles.axaml");
                    // ctx_top is the same object as ctx; it is used only to reach the name scope
                    // when parts are registered.
                    var ctx_top = ctx;
                    // A null provider is allowed; RootObject then stays unset and the tree is
                    // still built.
                    if (prov != null)
                    {
                        // The as-cast yields null when the provider does not offer
                        // IRootObjectProvider, and that case is skipped rather than failing.
                        var rootProvider = prov.GetService(typeof(global::Avalonia.Markup.Xaml.IRootObjectProvider)) as global::Avalonia.Markup.Xaml.IRootObjectProvider;
                        if (rootProvider != null)
                        {
                            // This is a direct cast, so a non-null root object that is not a
                            // Styles throws InvalidCastException and aborts the build.
                            ctx.RootObject = (global::Avalonia.Styling.Styles)rootProvider.RootObject;
                        }
                    }
                    // The new element is stored as IntermediateRoot before any property is set, so
                    // anything consulting the context during construction can already reach the
                    // tree's root.
                    ctx.IntermediateRoot = new global::FluentAvalonia.UI.Controls.FABorder();
                    var xamlIlIntermediateRoot = (global::FluentAvalonia.UI.Controls.FABorder)ctx.IntermediateRoot;
                    ((global::System.ComponentModel.ISupportInitialize)(xamlIlIntermediateRoot)).BeginInit();                
                    ((global::Avalonia.StyledElement)xamlIlIntermediateRoot).Name = "Root";
                    // "Root" is registered in the context's name scope right after the name is
                    // assigned, so lookups by that name resolve to this FABorder.
                    var avaloniaNameRegister = ctx_top.AvaloniaNameScope;
                    {
                        var xamlIlNameReferenceValue = xamlIlIntermediateRoot;
                        avaloniaNameRegister.Register("Root", xamlIlNameReferenceValue);
                    }                
                    {
                        // target is declared in this block and reassigned further down to the
                        // presenter; the four Binds below therefore apply to the FABorder.
                        var target = (global::Avalonia.AvaloniaObject)(xamlIlIntermediateRoot);
                        // Each TemplateBinding here reads the matching property of the templated
                        // parent. For example, a Background change on the parent's
                        // TemplatedControl flows to the FABorder without the tree being rebuilt.
                        target.Bind(global::FluentAvalonia.UI.Controls.FABorder.BackgroundProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue(), null);
                        target.Bind(global::FluentAvalonia.UI.Controls.FABorder.BorderBrushProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty).ProvideValue(), null);
                        target.Bind(global::FluentAvalonia.UI.Controls.FABorder.BorderThicknessProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty).ProvideValue(), null);
                        // CornerRadius is forwarded only in this FABorder tree; the Border-based
                        // builders bind just Background, BorderBrush and BorderThickness.
                        target.Bind(global::FluentAvalonia.UI.Controls.FABorder.CornerRadiusProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.CornerRadiusProperty).ProvideValue(), null);
                        {
                            // The presenter gets BeginInit before it is attached as Child, and
                            // EndInit only after all of its properties are set, so the whole
                            // configuration falls inside its initialization bracket.
                            var xamlIlProperty0 = new global::Avalonia.Controls.Presenters.ContentPresenter();
                            ((global::System.ComponentModel.ISupportInitialize)(xamlIlProperty0)).BeginInit();
                            ((global::Avalonia.Controls.Decorator)xamlIlIntermediateRoot).Child = (global::Avalonia.Controls.Control)xamlIlProperty0;
                            {
                                // The aliases below all point at the same presenter instance.
                                var xamlIlIntermediateRoot7 = xamlIlProperty0;
                                var xamlIlTargetType11 = xamlIlIntermediateRoot7;
                                ((global::Avalonia.StyledElement)xamlIlIntermediateRoot7).Name = "PART_ContentPresenter";
                                // The presenter is registered in the same name scope as "Root", so
                                // both names must stay distinct within this tree.
                                var avaloniaNameRegister8 = ctx_top.AvaloniaNameScope;
                                {
                                    var xamlIlNameReferenceValue9 = xamlIlIntermediateRoot7;
                                    // The part name "PART_ContentPresenter" is what code looking
                                    // up this part by name will find.
                                    avaloniaNameRegister8.Register("PART_ContentPresenter", xamlIlNameReferenceValue9);
                                }                            
                                // Content goes through DynamicSetter_1 instead of a direct Bind. A
                                // non-null binding takes the Bind branch; only a null value falls
                                // back to SetValue at TemplatedParent priority.
                                DynamicSetters_270.DynamicSetter_1(xamlIlTargetType11, global::Avalonia.Data.BindingPriority.TemplatedParent, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.ContentProperty).ProvideValue());
                                // The outer target variable is reused here, so every following
                                // Bind or SetValue call hits the presenter, not the FABorder.
                                target = (global::Avalonia.AvaloniaObject)(xamlIlTargetType11);
                                // ContentTemplate, Padding and both content alignments follow the
                                // templated parent's ContentControl or TemplatedControl properties
                                // through template bindings.
                                target.Bind(global::Avalonia.Controls.Presenters.ContentPresenter.ContentTemplateProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.ContentTemplateProperty).ProvideValue(), null);
                                target.Bind(global::Avalonia.Controls.Presenters.ContentPresenter.PaddingProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty).ProvideValue(), null);
                                // RecognizesAccessKey is fixed to true at TemplatedParent priority
                                // rather than as a local value, so a local value set on the
                                // presenter still takes precedence over it.
                                target.SetValue(global::Avalonia.Controls.Presenters.ContentPresenter.RecognizesAccessKeyProperty, true, global::Avalonia.Data.BindingPriority.TemplatedParent);
                                target.Bind(global::Avalonia.Controls.Presenters.ContentPresenter.HorizontalContentAlignmentProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.HorizontalContentAlignmentProperty).ProvideValue(), null);
                                target.Bind(global::Avalonia.Controls.Presenters.ContentPresenter.VerticalContentAlignmentProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.VerticalContentAlignmentProperty).ProvideValue(), null);
                                ((global::System.ComponentModel.ISupportInitialize)(xamlIlTargetType11)).EndInit();
                            }                        
                        }                    
                    }                
                    ((global::System.ComponentModel.ISupportInitialize)(xamlIlIntermediateRoot)).EndInit();
                    // The FABorder is returned as object; callers must cast it back.
                    return xamlIlIntermediateRoot;
                }
                /// <summary>
                /// Holds the setter used for the presenter's Content in the FABorder tree.
                /// </summary>
                class DynamicSetters_270
                {
                    /// <summary>
                    /// Binds Content when bn is non-null. Otherwise it stores null at the given
                    /// priority, which clears Content explicitly rather than leaving it unset. The
                    /// priority argument is used only in that null branch.
                    /// </summary>
                    public static void DynamicSetter_1(global::Avalonia.Controls.Presenters.ContentPresenter target, global::Avalonia.Data.BindingPriority priority, global::Avalonia.Data.IBinding bn)
                    {
                        if (bn != null) target.Bind(global::Avalonia.Controls.Presenters.ContentPresenter.ContentProperty, bn, null);
                        else target.SetValue(global::Avalonia.Controls.Presenters.ContentPresenter.ContentProperty, (object)bn, priority);
                    }
                }
            }
        }
        /// <summary>
        /// Builds a Border named "border" around a ContentPresenter. The presenter's Margin follows
        /// the parent's Padding, and its Content and ContentTemplate come from compiled bindings
        /// rather than template bindings.
        /// </summary>
        class XamlClosure_271
        {
            /// <summary>
            /// Returns the Border. The context's parent stack is pushed twice and popped twice, so
            /// the stack is back to its starting depth when the method returns.
            /// </summary>
            public static object Build(global::System.IServiceProvider prov)
            {
                // Same context setup as the other builders; root-object adoption below follows the
                // same null rules.
                var ctx = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(prov, new object[] { os.ow.Singleton }
                , "avares://Customizer.Base/Styling/Styles.axaml");
                var ctx_top = ctx;
                if (prov != null)
                {
                    var rootProvider = prov.GetService(typeof(global::Avalonia.Markup.Xaml.IRootObjectProvider)) as global::Avalonia.Markup.Xaml.IRootObjectProvider;
                    if (rootProvider != null)
                    {
                        ctx.RootObject = (global::Avalonia.Styling.Styles)rootProvider.RootObject;
                    }
                }
                // The Border is recorded as IntermediateRoot before any configuration, as in the
                // other builders.
                ctx.IntermediateRoot = new global::Avalonia.Controls.Border();
                var xamlIlIntermediateRoot = (global::Avalonia.Controls.Border)ctx.IntermediateRoot;
                ((global::System.ComponentModel.ISupportInitialize)(xamlIlIntermediateRoot)).BeginInit();
                // Pushes the Border so that markup extensions resolved while building its child
                // see it as an ancestor. The final PopParent, run before EndInit, removes it.
                ctx.PushParent(xamlIlIntermediateRoot);
                {
                    var target = (global::Avalonia.AvaloniaObject)(xamlIlIntermediateRoot);
                    // As in the last Border builder, only Background, BorderBrush and
                    // BorderThickness are forwarded from the templated parent here.
                    target.Bind(global::Avalonia.Controls.Border.BackgroundProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue(), null);
                    target.Bind(global::Avalonia.Controls.Border.BorderBrushProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty).ProvideValue(), null);
                    target.Bind(global::Avalonia.Controls.Border.BorderThicknessProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty).ProvideValue(), null);
                    ((global::Avalonia.StyledElement)xamlIlIntermediateRoot).Name = "border";
                    // The name "border" is registered after the bindings; neither step depends on
                    // the other.
                    var avaloniaNameRegister = ctx_top.AvaloniaNameScope;
                    {
                        var xamlIlNameReferenceValue = xamlIlIntermediateRoot;
                        avaloniaNameRegister.Register("border", xamlIlNameReferenceValue);
                    }                
                    {
                        // The ContentPresenter becomes the Border's single Child through
                        // Decorator.Child.
                        var xamlIlProperty1 = new global::Avalonia.Controls.Presenters.ContentPresenter();
                        ((global::System.ComponentModel.ISupportInitialize)(xamlIlProperty1)).BeginInit();
                        ((global::Avalonia.Controls.Decorator)xamlIlIntermediateRoot).Child = (global::Avalonia.Controls.Control)xamlIlProperty1;
                        // With the presenter pushed, the stack holds Border then presenter while
                        // the compiled bindings below are provided.
                        ctx.PushParent(xamlIlProperty1);
                        var xamlIlIntermediateRoot5 = xamlIlProperty1;
                        var xamlIlTargetType10 = xamlIlIntermediateRoot5;
                        ((global::Avalonia.StyledElement)xamlIlIntermediateRoot5).Name = "PART_ContentPresenter";
                        // Registers the presenter under "PART_ContentPresenter" in the same scope
                        // as "border".
                        var avaloniaNameRegister6 = ctx_top.AvaloniaNameScope;
                        {
                            var xamlIlNameReferenceValue7 = xamlIlIntermediateRoot5;
                            avaloniaNameRegister6.Register("PART_ContentPresenter", xamlIlNameReferenceValue7);
                        }                    
                        ((global::Avalonia.AvaloniaObject)xamlIlTargetType10).Bind(global::Avalonia.Layout.Layoutable.MarginProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty).ProvideValue(), null);
                        // The path starts at the presenter itself, reads its TemplatedParent, then
                        // reads ContentControl.Content from that object. If the templated parent
                        // is a ContentControl whose Content is "OK", the presenter's Content
                        // resolves to "OK".
                        var xamlIlContentBinding = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.CompiledBindingPathBuilder().Self().Property(global::Avalonia.StyledElement.TemplatedParentProperty, global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor).Property(global::Avalonia.Controls.ContentControl.ContentProperty, global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor)
                        .Build());
                        // ProvideTargetProperty is set only for this ProvideValue call and then
                        // reset to null, so the next extension does not see a stale target
                        // property.
                        ctx.ProvideTargetProperty = global::Avalonia.Controls.Presenters.ContentPresenter.ContentProperty;
                        var xamlIlContentBindingValue = xamlIlContentBinding.ProvideValue(ctx);
                        ctx.ProvideTargetProperty = null;
                        // The provided value is passed typed as CompiledBindingExtension.
                        // DynamicSetter_1 binds it when it is an IBinding, and otherwise stores it
                        // at TemplatedParent priority.
                        DynamicSetters_272.DynamicSetter_1(xamlIlTargetType10, global::Avalonia.Data.BindingPriority.TemplatedParent, xamlIlContentBindingValue);
                        // Same path shape as the Content binding, but ending at
                        // ContentControl.ContentTemplate.
                        var xamlIlContentTemplateBinding = new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.CompiledBindingPathBuilder().Self().Property(global::Avalonia.StyledElement.TemplatedParentProperty, global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor).Property(global::Avalonia.Controls.ContentControl.ContentTemplateProperty, global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor)
                        .Build());
                        // The target property is set to ContentTemplate for this one ProvideValue
                        // call and cleared again right after.
                        ctx.ProvideTargetProperty = global::Avalonia.Controls.Presenters.ContentPresenter.ContentTemplateProperty;
                        var xamlIlContentTemplateBindingValue = xamlIlContentTemplateBinding.ProvideValue(ctx);
                        ctx.ProvideTargetProperty = null;
                        ((global::Avalonia.AvaloniaObject)xamlIlTargetType10).Bind(global::Avalonia.Controls.Presenters.ContentPresenter.ContentTemplateProperty, (global::Avalonia.Data.IBinding)xamlIlContentTemplateBindingValue, null);
                        ((global::Avalonia.AvaloniaObject)xamlIlTargetType10).SetValue(global::Avalonia.Visual.RenderTransformOriginProperty, global::Avalonia.RelativePoint.Center, global::Avalonia.Data.BindingPriority.TemplatedParent);
                        // Pops the presenter before its EndInit, leaving only the Border on the
                        // stack.
                        ctx.PopParent();
                        ((global::System.ComponentModel.ISupportInitialize)(xamlIlProperty1)).EndInit();
                    }                
                }            
                // Removes the Border, balancing the first PushParent.
                ctx.PopParent();
                ((global::System.ComponentModel.ISupportInitialize)(xamlIlIntermediateRoot)).EndInit();
                // The Border is returned as object.
                return xamlIlIntermediateRoot;
            }
            /// <summary>
            /// Holds the Content setter for the compiled-binding presenter.
            /// </summary>
            class DynamicSetters_272
            {
                /// <summary>
                /// Uses a type test instead of a null test. Any value that is not an IBinding,
                /// including null, is stored with SetValue at the given priority.
                /// </summary>
                public static void DynamicSetter_1(global::Avalonia.Controls.Presenters.ContentPresenter target, global::Avalonia.Data.BindingPriority priority, global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension bn)
                {
                    if (bn is global::Avalonia.Data.IBinding) target.Bind(global::Avalonia.Controls.Presenters.ContentPresenter.ContentProperty, bn as global::Avalonia.Data.IBinding, null);
                    else target.SetValue(global::Avalonia.Controls.Presenters.ContentPresenter.ContentProperty, bn, priority);
                }            
            }
        }
        /// <summary>
        /// Builds a plain Grid with no children, names or bindings.
        /// </summary>
        class XamlClosure_273
        {
            /// <summary>
            /// Only the Grid is created, so no name scope or parent stack is touched.
            /// </summary>
            public static object Build(global::System.IServiceProvider prov)
            {
                // The context is still created and the root object adopted, even though nothing in
                // this tree consults them afterward.
                var ctx = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(prov, new object[] { os.ow.Singleton }
                , "avares://Customizer.Base/Styling/Styles.axaml");
                // A null provider leaves RootObject unset, as in the other builders.
                if (prov != null)
                {
                    var rootProvider = prov.GetService(typeof(global::Avalonia.Markup.Xaml.IRootObjectProvider)) as global::Avalonia.Markup.Xaml.IRootObjectProvider;
                    if (rootProvider != null)
                    {
                        ctx.RootObject = (global::Avalonia.Styling.Styles)rootProvider.RootObject;
                    }
                }
                // The Grid is stored as IntermediateRoot before its empty BeginInit/EndInit pair.
                ctx.IntermediateRoot = new global::Avalonia.Controls.Grid();
                var xamlIlIntermediateRoot = (global::Avalonia.Controls.Grid)ctx.IntermediateRoot;
                ((global::System.ComponentModel.ISupportInitialize)(xamlIlIntermediateRoot)).BeginInit();                
                ((global::System.ComponentModel.ISupportInitialize)(xamlIlIntermediateRoot)).EndInit();
                // Returns the empty Grid as object.
                return xamlIlIntermediateRoot;
            }
        }
        /// <summary>
        /// Builds a Border named "border" around an ItemsPresenter named "ItemsPresenter". The
        /// presenter takes its ItemsPanel from the templated parent, and its IsVisible follows the
        /// parent's SelectedIndex through a converter.
        /// </summary>
        class XamlClosure_274
        {
            /// <summary>
            /// The parent stack goes Border, then ItemsPresenter, then the binding object, and is
            /// unwound in reverse order before each matching EndInit.
            /// </summary>
            public static object Build(global::System.IServiceProvider prov)
            {
                // Context creation and root-object adoption match the other builders.
                var ctx = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(prov, new object[] { os.ow.Singleton }
                , "avares://Customizer.Base/Styling/Styles.axaml");
                var ctx_top = ctx;
                if (prov != null)
                {
                    var rootProvider = prov.GetService(typeof(global::Avalonia.Markup.Xaml.IRootObjectProvider)) as global::Avalonia.Markup.Xaml.IRootObjectProvider;
                    if (rootProvider != null)
                    {
                        ctx.RootObject = (global::Avalonia.Styling.Styles)rootProvider.RootObject;
                    }
                }
                // The Border is created and recorded as IntermediateRoot first.
                ctx.IntermediateRoot = new global::Avalonia.Controls.Border();
                var xamlIlIntermediateRoot = (global::Avalonia.Controls.Border)ctx.IntermediateRoot;
                ((global::System.ComponentModel.ISupportInitialize)(xamlIlIntermediateRoot)).BeginInit();
                // The Border is pushed before it is named and bound, so it is on the stack for
                // every lookup made while its child is built.
                ctx.PushParent(xamlIlIntermediateRoot);
                ((global::Avalonia.StyledElement)xamlIlIntermediateRoot).Name = "border";
                // Registers the Border under "border" in the context's name scope.
                var avaloniaNameRegister = ctx_top.AvaloniaNameScope;
                {
                    var xamlIlNameReferenceValue = xamlIlIntermediateRoot;
                    avaloniaNameRegister.Register("border", xamlIlNameReferenceValue);
                }            
                {
                    var target = (global::Avalonia.AvaloniaObject)(xamlIlIntermediateRoot);
                    // Background, BorderBrush and BorderThickness follow the templated parent.
                    target.Bind(global::Avalonia.Controls.Border.BackgroundProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue(), null);
                    target.Bind(global::Avalonia.Controls.Border.BorderBrushProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty).ProvideValue(), null);
                    target.Bind(global::Avalonia.Controls.Border.BorderThicknessProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty).ProvideValue(), null);
                    {
                        // The ItemsPresenter is the Border's single Child.
                        var xamlIlProperty2 = new global::Avalonia.Controls.Presenters.ItemsPresenter();
                        ((global::System.ComponentModel.ISupportInitialize)(xamlIlProperty2)).BeginInit();
                        ((global::Avalonia.Controls.Decorator)xamlIlIntermediateRoot).Child = (global::Avalonia.Controls.Control)xamlIlProperty2;
                        // Pushes the presenter so that the resource lookup below resolves with it
                        // as the nearest element.
                        ctx.PushParent(xamlIlProperty2);
                        var xamlIlIntermediateRoot3 = xamlIlProperty2;
                        var xamlIlTargetType9 = xamlIlIntermediateRoot3;
                        ((global::Avalonia.StyledElement)xamlIlIntermediateRoot3).Name = "ItemsPresenter";
                        // Registers the presenter under "ItemsPresenter" in the same scope as
                        // "border".
                        var avaloniaNameRegister5 = ctx_top.AvaloniaNameScope;
                        {
                            var xamlIlNameReferenceValue6 = xamlIlIntermediateRoot3;
                            avaloniaNameRegister5.Register("ItemsPresenter", xamlIlNameReferenceValue6);
                        }                        
                        ((global::Avalonia.AvaloniaObject)xamlIlTargetType9).Bind(global::Avalonia.Controls.Presenters.ItemsPresenter.ItemsPanelProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ItemsControl.ItemsPanelProperty).ProvideValue(), null);
                        // The TemplateBinding on SelectingItemsControl.SelectedIndex is kept as an
                        // object, so its Converter can be assigned before the binding is applied
                        // to IsVisible.
                        var xamlIlIsVisibleBinding = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.SelectingItemsControl.SelectedIndexProperty);
                        // The binding object itself is pushed as a parent while the converter
                        // resource is resolved, then popped before the binding is used.
                        ctx.PushParent(xamlIlIsVisibleBinding);
                        // Looks up the resource keyed "IsValidIndexConverter" once, during
                        // construction.
                        var xamlIlConverterResource = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("IsValidIndexConverter");
                        // The target property comes from XamlIlHelpers.dzq and is reset to null
                        // right after the lookup.
                        ctx.ProvideTargetProperty = XamlIlHelpers.dzq();
                        var xamlIlConverterValue = xamlIlConverterResource.ProvideValue(ctx);
                        ctx.ProvideTargetProperty = null;
                        // This is a direct cast, so a resource that is not an IValueConverter
                        // throws InvalidCastException. A null result leaves the binding without a
                        // converter.
                        xamlIlIsVisibleBinding.Converter = (global::Avalonia.Data.Converters.IValueConverter)xamlIlConverterValue;
                        ctx.PopParent();
                        ((global::Avalonia.AvaloniaObject)xamlIlTargetType9).Bind(global::Avalonia.Visual.IsVisibleProperty, xamlIlIsVisibleBinding.ProvideValue(), null);
                        // Pops the presenter after its IsVisible binding is in place; only the
                        // Border remains on the stack.
                        ctx.PopParent();
                        ((global::System.ComponentModel.ISupportInitialize)(xamlIlProperty2)).EndInit();
                    }                
                }            
                // Removes the Border, restoring the starting stack depth.
                ctx.PopParent();
                ((global::System.ComponentModel.ISupportInitialize)(xamlIlIntermediateRoot)).EndInit();
                // The Border is returned as object.
                return xamlIlIntermediateRoot;
            }
        }
        /// <summary>
        /// Builds a horizontal StackPanel holding one Button that shows a fixed character string in
        /// a symbol font and takes a button theme from resources. The Button is made non-focusable,
        /// is not a tab stop and is ignored by hit testing.
        /// </summary>
        class XamlClosure_275
        {
            /// <summary>
            /// The stack goes StackPanel, then Button, and both are popped before the StackPanel's
            /// EndInit.
            /// </summary>
            public static object Build(global::System.IServiceProvider prov)
            {
                // Context setup and root-object adoption match the other builders.
                var ctx = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(prov, new object[] { os.ow.Singleton }
                , "avares://Customizer.Base/Styling/Styles.axaml");
                if (prov != null)
                {
                    var rootProvider = prov.GetService(typeof(global::Avalonia.Markup.Xaml.IRootObjectProvider)) as global::Avalonia.Markup.Xaml.IRootObjectProvider;
                    if (rootProvider != null)
                    {
                        ctx.RootObject = (global::Avalonia.Styling.Styles)rootProvider.RootObject;
                    }
                }
                // The StackPanel is stored as IntermediateRoot.
                ctx.IntermediateRoot = new global::Avalonia.Controls.StackPanel();
                var xamlIlIntermediateRoot = (global::Avalonia.Controls.StackPanel)ctx.IntermediateRoot;
                ((global::System.ComponentModel.ISupportInitialize)(xamlIlIntermediateRoot)).BeginInit();
                // The panel is pushed before its Orientation and child are set, so resource
                // lookups for the child see it as an ancestor.
                ctx.PushParent(xamlIlIntermediateRoot);
                ((global::Avalonia.AvaloniaObject)xamlIlIntermediateRoot).SetValue(global::Avalonia.Controls.StackPanel.OrientationProperty, global::Avalonia.Layout.Orientation.Horizontal, global::Avalonia.Data.BindingPriority.TemplatedParent);
                // The Children collection is read once; the Button is added to it through a cast
                // to AvaloniaList<Control>.
                var xamlIlProperty3 = ((global::Avalonia.Controls.Panel)xamlIlIntermediateRoot).Children;
                {
                    // The Button gets BeginInit before it is added to Children, and EndInit after
                    // it is fully configured.
                    var xamlIlProperty3_Item0 = new global::Avalonia.Controls.Button();
                    var xamlIlProperty3_Item0_Value = xamlIlProperty3_Item0;
                    ((global::System.ComponentModel.ISupportInitialize)(xamlIlProperty3_Item0)).BeginInit();
                    ((global::Avalonia.Collections.AvaloniaList<global::Avalonia.Controls.Control>)xamlIlProperty3).Add((global::Avalonia.Controls.Control)xamlIlProperty3_Item0_Value);
                    // With the Button pushed, the StaticResource lookups below start from the
                    // Button and walk outward.
                    ctx.PushParent(xamlIlProperty3_Item0_Value);
                    var xamlIlIntermediateRoot4 = xamlIlProperty3_Item0_Value;
                    var xamlIlTargetType8 = xamlIlIntermediateRoot4;
                    ((global::Avalonia.AvaloniaObject)xamlIlTargetType8).SetValue(global::Avalonia.Controls.ContentControl.ContentProperty, "\uE721", global::Avalonia.Data.BindingPriority.TemplatedParent);
                    // The FontFamily is resolved from the resource keyed "SymbolThemeFontFamily"
                    // at build time.
                    var xamlIlFontFamilyResource = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("SymbolThemeFontFamily");
                    // FontFamily is set as the target property only during this lookup and cleared
                    // right after.
                    ctx.ProvideTargetProperty = global::Avalonia.Controls.Primitives.TemplatedControl.FontFamilyProperty;
                    var xamlIlFontFamilyValue = xamlIlFontFamilyResource.ProvideValue(ctx);
                    ctx.ProvideTargetProperty = null;
                    // DynamicSetter_1 accepts a binding, a FontFamily or null, and rejects any
                    // other resource type.
                    DynamicSetters_276.DynamicSetter_1(xamlIlTargetType8, global::Avalonia.Data.BindingPriority.TemplatedParent, xamlIlFontFamilyValue);
                    // The control theme comes from the resource keyed "TransparentButton".
                    var xamlIlThemeResource = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("TransparentButton");
                    // ThemeProperty is the target property only while this resource is resolved.
                    ctx.ProvideTargetProperty = global::Avalonia.StyledElement.ThemeProperty;
                    var xamlIlThemeValue = xamlIlThemeResource.ProvideValue(ctx);
                    ctx.ProvideTargetProperty = null;
                    // DynamicSetter_2 applies the theme under the same binding, typed-value or
                    // null rules.
                    DynamicSetters_276.DynamicSetter_2(xamlIlTargetType8, global::Avalonia.Data.BindingPriority.TemplatedParent, xamlIlThemeValue);
                    // These three values use TemplatedParent priority, so the Button cannot take
                    // focus, is skipped by tab navigation and receives no pointer hits.
                    xamlIlTargetType8.SetValue(global::Avalonia.Input.InputElement.FocusableProperty, false, global::Avalonia.Data.BindingPriority.TemplatedParent);
                    xamlIlTargetType8.SetValue(global::Avalonia.Input.InputElement.IsTabStopProperty, false, global::Avalonia.Data.BindingPriority.TemplatedParent);
                    xamlIlTargetType8.SetValue(global::Avalonia.Input.InputElement.IsHitTestVisibleProperty, false, global::Avalonia.Data.BindingPriority.TemplatedParent);
                    // Pops the Button before its EndInit, leaving the StackPanel on the stack.
                    ctx.PopParent();
                    ((global::System.ComponentModel.ISupportInitialize)(xamlIlProperty3_Item0)).EndInit();
                }            
                // Removes the StackPanel, restoring the starting stack depth.
                ctx.PopParent();
                ((global::System.ComponentModel.ISupportInitialize)(xamlIlIntermediateRoot)).EndInit();
                // The StackPanel is returned as object.
                return xamlIlIntermediateRoot;
            }
            /// <summary>
            /// Holds the type-checked setters for the Button's FontFamily and Theme.
            /// </summary>
            class DynamicSetters_276
            {
                /// <summary>
                /// An IBinding is bound; a FontFamily or null is stored at the given priority; any
                /// other type throws InvalidCastException. A resource of the wrong type under the
                /// font key therefore aborts the whole build.
                /// </summary>
                public static void DynamicSetter_1(global::Avalonia.Controls.Primitives.TemplatedControl target, global::Avalonia.Data.BindingPriority priority, object bn)
                {
                    if (bn is global::Avalonia.Data.IBinding) target.Bind(global::Avalonia.Controls.Primitives.TemplatedControl.FontFamilyProperty, bn as global::Avalonia.Data.IBinding, null);
                    else if (bn is global::Avalonia.Media.FontFamily) target.SetValue(global::Avalonia.Controls.Primitives.TemplatedControl.FontFamilyProperty, (global::Avalonia.Media.FontFamily)(bn), priority);
                    else if (bn == null) target.SetValue(global::Avalonia.Controls.Primitives.TemplatedControl.FontFamilyProperty, (global::Avalonia.Media.FontFamily)(bn), priority);
                    else throw new global::System.InvalidCastException();
                }            
                /// <summary>
                /// Same three-way check for StyledElement.ThemeProperty: a binding is bound, a
                /// ControlTheme or null is stored at the given priority, and any other value throws
                /// InvalidCastException.
                /// </summary>
                public static void DynamicSetter_2(global::Avalonia.StyledElement target, global::Avalonia.Data.BindingPriority priority, object bn)
                {
                    if (bn is global::Avalonia.Data.IBinding) ((global::Avalonia.AvaloniaObject)target).Bind(global::Avalonia.StyledElement.ThemeProperty, bn as global::Avalonia.Data.IBinding, null);
                    else if (bn is global::Avalonia.Styling.ControlTheme) target.SetValue(global::Avalonia.StyledElement.ThemeProperty, (global::Avalonia.Styling.ControlTheme)(bn), priority);
                    else if (bn == null) target.SetValue(global::Avalonia.StyledElement.ThemeProperty, (global::Avalonia.Styling.ControlTheme)(bn), priority);
                    else throw new global::System.InvalidCastException();
                }
            }
        }
    }
}
