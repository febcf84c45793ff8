/*
 * Builds the control theme for Expander in the Resources.axaml dictionary of Customizer.Base, plus
 * the visual tree its template produces. Build creates the theme's setters, resolving dynamic
 * resource keys through DynamicResourceSetter, and hands the template body to XamlClosure_83.Build
 * as a deferred factory that runs when the template is applied. That tree is a StackPanel holding
 * a header ToggleButton and a FABorder around the content presenter. The border starts hidden, and
 * a nested style shows it while the expander has the :expanded pseudo-class. Each builder keeps a
 * context whose parent stack must be pushed and popped in matching pairs around each element.
 */
using System;
using System.ComponentModel;
using global::Avalonia;
using global::Avalonia.Controls;
using global::Avalonia.Controls.Presenters;
using global::Avalonia.Controls.Primitives;
using global::Avalonia.Data;
using global::Avalonia.Input;
using global::Avalonia.Layout;
using global::Avalonia.Markup.Xaml;
using global::Avalonia.Markup.Xaml.MarkupExtensions;
using global::Avalonia.Markup.Xaml.XamlIl.Runtime;
using global::Avalonia.Media.Immutable;
using global::Avalonia.Styling;

namespace CompiledAvaloniaXaml
{
    public partial class os
    {
        class XamlClosure_82
        {
            public static object Build(global::System.IServiceProvider prov)
            {
                // The context carries the service provider, the resource URI and a parent stack
                // that markup extensions walk to find resources; os.ov.Singleton is passed in
                // unchanged.
                var xamlIlRoot = new XamlIlContext.Context<ResourceDictionary>(prov, new object[] { (object)os.ov.Singleton }, "avares://Customizer.Base/Styling/Resources.axaml");
                if (prov != null)
                {
                    // When built inside an enclosing load, that load's dictionary becomes the root
                    // object, so lookups start there; with a null provider, or no root provider
                    // service, RootObject is left unset.
                    var parentProvider = prov.GetService(typeof(IRootObjectProvider));
                    if (parentProvider != null) xamlIlRoot.RootObject = (ResourceDictionary)((IRootObjectProvider)parentProvider).RootObject;
                }

                var theme = new ControlTheme();
                // Pushed before any setter is built so the resource extensions below see the theme
                // as an ancestor; the matching PopParent runs just before the theme is returned.
                xamlIlRoot.PushParent(theme);
                theme.TargetType = typeof(Expander);

                theme.Add(new Setter { Property = TemplatedControl.BackgroundProperty, Value = new ImmutableSolidColorBrush(0x00FFFFFFu) });
                theme.Add(new Setter { Property = Layoutable.MinWidthProperty, Value = 0.0 });
                // These four values stay linked to the named resource keys rather than copied
                // once, so a later change to a resource reaches expanders already using this
                // theme.
                theme.Add(DynamicResourceSetter(xamlIlRoot, Layoutable.MinHeightProperty, "SettingsExpanderMinHeight"));
                theme.Add(DynamicResourceSetter(xamlIlRoot, TemplatedControl.BorderBrushProperty, "ExpanderContentBorderBrush"));
                theme.Add(DynamicResourceSetter(xamlIlRoot, TemplatedControl.BorderThicknessProperty, "ExpanderContentDownBorderThickness"));
                theme.Add(DynamicResourceSetter(xamlIlRoot, TemplatedControl.CornerRadiusProperty, "ControlCornerRadius"));

                var templateSetter = new Setter();
                xamlIlRoot.PushParent(templateSetter);
                templateSetter.Property = TemplatedControl.TemplateProperty;
                var template = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate();
                xamlIlRoot.PushParent(template);
                // The template body is not built here: the factory calls XamlClosure_83.Build with
                // this context as its provider when the template is applied, which is how the
                // inner builder inherits the root dictionary.
                template.Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(new Func<IServiceProvider, object>(XamlClosure_83.Build), (IServiceProvider)xamlIlRoot);
                xamlIlRoot.PopParent();
                templateSetter.Value = template;
                xamlIlRoot.PopParent();
                theme.Add(templateSetter);

                // Matches the FABorder named ExpanderContent inside the template of the themed
                // control while that control carries :expanded. The name must stay equal to the
                // one registered in XamlClosure_83, or the content border will never be shown.
                var expandedStyle = new Style
                {
                    Selector = Selectors.Name(
                        Selectors.OfType(
                            Selectors.Template(Selectors.Class(Selectors.Nesting(null), ":expanded")),
                            typeof(global::FluentAvalonia.UI.Controls.FABorder)),
                        "ExpanderContent")
                };
                expandedStyle.Add(new Setter { Property = Visual.IsVisibleProperty, Value = true });
                theme.Add(expandedStyle);

                xamlIlRoot.PopParent();
                return theme;
            }

            /// <summary>
            /// Returns a setter whose value comes from a DynamicResourceExtension for resourceKey.
            /// ProvideTargetProperty is set only around ProvideValue and then cleared, so later
            /// extensions on the shared context never see a stale target.
            /// </summary>
            private static Setter DynamicResourceSetter(XamlIlContext.Context<ResourceDictionary> xamlIlRoot, AvaloniaProperty property, string resourceKey)
            {
                var setter = new Setter();
                xamlIlRoot.PushParent(setter);
                setter.Property = property;
                var extension = new DynamicResourceExtension(resourceKey);
                xamlIlRoot.ProvideTargetProperty = XamlIlHelpers.dzn();
                IBinding value = extension.ProvideValue((IServiceProvider)xamlIlRoot);
                xamlIlRoot.ProvideTargetProperty = null;
                setter.Value = value;
                xamlIlRoot.PopParent();
                return setter;
            }

            private class XamlClosure_83
            {
                public static object Build(global::System.IServiceProvider prov)
                {
                    // Context setup mirrors the outer Build, so resources resolve against the same
                    // root dictionary when the template is applied.
                    var xamlIlRoot = new XamlIlContext.Context<ResourceDictionary>(prov, new object[] { (object)os.ov.Singleton }, "avares://Customizer.Base/Styling/Resources.axaml");
                    if (prov != null)
                    {
                        var parentProvider = prov.GetService(typeof(IRootObjectProvider));
                        if (parentProvider != null) xamlIlRoot.RootObject = (ResourceDictionary)((IRootObjectProvider)parentProvider).RootObject;
                    }

                    // Each BeginInit is matched by an EndInit once that element's properties and
                    // children are set; inner elements finish before their containers, and the
                    // panel finishes last.
                    var panel = new StackPanel();
                    xamlIlRoot.IntermediateRoot = panel;
                    ((ISupportInitialize)panel).BeginInit();
                    xamlIlRoot.PushParent(panel);

                    var toggleButton = new ToggleButton();
                    ((ISupportInitialize)toggleButton).BeginInit();
                    panel.Children.Add(toggleButton);
                    xamlIlRoot.PushParent(toggleButton);
                    toggleButton.Name = "ToggleButton";
                    // Registering names in the template scope lets the nested :expanded style and
                    // the Expander itself find these parts by name.
                    xamlIlRoot.AvaloniaNameScope.Register("ToggleButton", toggleButton);
                    TemplateBind(toggleButton, Layoutable.MinHeightProperty, Layoutable.MinHeightProperty);
                    TemplateBind(toggleButton, InputElement.IsEnabledProperty, InputElement.IsEnabledProperty);
                    // TwoWay keeps the toggle and the expander in step: clicking the button sets
                    // IsExpanded, and setting IsExpanded in code checks or unchecks the button.
                    AvaloniaObjectExtensions.Bind(toggleButton, ToggleButton.IsCheckedProperty, new TemplateBinding(Expander.IsExpandedProperty) { Mode = BindingMode.TwoWay }.ProvideValue(), null);
                    // The expander's Header becomes the toggle button's content, so the header is
                    // what the user clicks.
                    DynamicSetters_84.DynamicSetter_1(toggleButton, BindingPriority.Template, new TemplateBinding(HeaderedContentControl.HeaderProperty).ProvideValue());
                    TemplateBind(toggleButton, TemplatedControl.CornerRadiusProperty, TemplatedControl.CornerRadiusProperty);
                    // The toggle's theme is a static resource resolved once at build time; if the
                    // key yields something other than a ControlTheme or a binding, DynamicSetter_2
                    // throws InvalidCastException.
                    var themeResource = new StaticResourceExtension("NestedSettingsExpanderToggleButtonStyle");
                    xamlIlRoot.ProvideTargetProperty = StyledElement.ThemeProperty;
                    object themeValue = themeResource.ProvideValue((IServiceProvider)xamlIlRoot);
                    xamlIlRoot.ProvideTargetProperty = null;
                    DynamicSetters_84.DynamicSetter_2(toggleButton, BindingPriority.Template, themeValue);
                    xamlIlRoot.PopParent();
                    ((ISupportInitialize)toggleButton).EndInit();

                    var contentBorder = new global::FluentAvalonia.UI.Controls.FABorder();
                    ((ISupportInitialize)contentBorder).BeginInit();
                    panel.Children.Add(contentBorder);
                    contentBorder.Name = "ExpanderContent";
                    xamlIlRoot.AvaloniaNameScope.Register("ExpanderContent", contentBorder);
                    TemplateBind(contentBorder, global::FluentAvalonia.UI.Controls.FABorder.BackgroundProperty, TemplatedControl.BackgroundProperty);
                    TemplateBind(contentBorder, global::FluentAvalonia.UI.Controls.FABorder.BorderBrushProperty, TemplatedControl.BorderBrushProperty);
                    TemplateBind(contentBorder, global::FluentAvalonia.UI.Controls.FABorder.BorderThicknessProperty, TemplatedControl.BorderThicknessProperty);
                    TemplateBind(contentBorder, global::FluentAvalonia.UI.Controls.FABorder.CornerRadiusProperty, TemplatedControl.CornerRadiusProperty);
                    // Hidden by default at template priority; only the :expanded style in the
                    // outer theme sets it back to visible.
                    contentBorder.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);

                    var contentPresenter = new ContentPresenter();
                    ((ISupportInitialize)contentPresenter).BeginInit();
                    contentBorder.Child = contentPresenter;
                    contentPresenter.Name = "PART_ContentPresenter";
                    xamlIlRoot.AvaloniaNameScope.Register("PART_ContentPresenter", contentPresenter);
                    // The expander's Padding becomes the presenter's margin, placing the space
                    // inside the content border.
                    TemplateBind(contentPresenter, Layoutable.MarginProperty, TemplatedControl.PaddingProperty);
                    // The presenter also follows IsExpanded directly, so content is hidden even if
                    // the border's visibility were set elsewhere.
                    TemplateBind(contentPresenter, Visual.IsVisibleProperty, Expander.IsExpandedProperty);
                    TemplateBind(contentPresenter, ContentPresenter.ContentTemplateProperty, ContentControl.ContentTemplateProperty);
                    DynamicSetters_84.DynamicSetter_3(contentPresenter, BindingPriority.Template, new TemplateBinding(ContentControl.ContentProperty).ProvideValue());
                    TemplateBind(contentPresenter, ContentPresenter.HorizontalContentAlignmentProperty, ContentControl.HorizontalContentAlignmentProperty);
                    TemplateBind(contentPresenter, ContentPresenter.VerticalContentAlignmentProperty, ContentControl.VerticalContentAlignmentProperty);
                    ((ISupportInitialize)contentPresenter).EndInit();
                    ((ISupportInitialize)contentBorder).EndInit();

                    xamlIlRoot.PopParent();
                    ((ISupportInitialize)panel).EndInit();
                    return panel;
                }

                /// <summary>
                /// Binds property on target to the value of source on the templated parent; the
                /// binding stays live, so later changes on the expander flow into the part.
                /// </summary>
                private static void TemplateBind(AvaloniaObject target, AvaloniaProperty property, AvaloniaProperty source)
                {
                    AvaloniaObjectExtensions.Bind(target, property, new TemplateBinding(source).ProvideValue(), null);
                }

                private class DynamicSetters_84
                {
                    /// <summary>
                    /// A non-null binding is attached to Content; a null value sets Content to null
                    /// at the given priority instead of binding.
                    /// </summary>
                    public static void DynamicSetter_1(ContentControl target, BindingPriority priority, IBinding value)
                    {
                        if (value != null)
                        {
                            AvaloniaObjectExtensions.Bind(target, ContentControl.ContentProperty, value, null);
                            return;
                        }
                        target.SetValue(ContentControl.ContentProperty, (object)value, priority);
                    }

                    /// <summary>
                    /// Accepts three cases: a binding is attached to Theme, a ControlTheme or null
                    /// is set at the given priority, and any other value throws
                    /// InvalidCastException.
                    /// </summary>
                    public static void DynamicSetter_2(StyledElement target, BindingPriority priority, object value)
                    {
                        if (value is IBinding binding)
                        {
                            AvaloniaObjectExtensions.Bind(target, StyledElement.ThemeProperty, binding, null);
                            return;
                        }
                        if (value is ControlTheme || value == null)
                        {
                            target.SetValue(StyledElement.ThemeProperty, (ControlTheme)value, priority);
                            return;
                        }
                        throw new InvalidCastException();
                    }

                    /// <summary>
                    /// Same rule as DynamicSetter_1 but for the presenter's Content: bind when a
                    /// binding is given, otherwise set null at the priority.
                    /// </summary>
                    public static void DynamicSetter_3(ContentPresenter target, BindingPriority priority, IBinding value)
                    {
                        if (value != null)
                        {
                            AvaloniaObjectExtensions.Bind(target, ContentPresenter.ContentProperty, value, null);
                            return;
                        }
                        target.SetValue(ContentPresenter.ContentProperty, (object)value, priority);
                    }
                }
            }
        }
    }
}
