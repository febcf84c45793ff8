using System;
using System.ComponentModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using FluentAvalonia.UI.Controls;

namespace CompiledAvaloniaXaml {
    public partial class os {
        /// <summary>
        /// Creates the context that markup extensions resolve against, passing ov.Singleton as the
        /// only extra object and the dictionary's resource URI as base. When the provider supplies
        /// an IRootObjectProvider, its root becomes the context's RootObject so resource lookups
        /// can start from the containing dictionary. The cast throws if that root is not a
        /// ResourceDictionary.
        /// </summary>
        private static XamlIlContext.Context<ResourceDictionary> CreateStylingResourcesContext(IServiceProvider prov)
        {
            var context = new XamlIlContext.Context<ResourceDictionary>(prov, new object[] { ov.Singleton }, "avares://Customizer.Base/Styling/Resources.axaml");
            // A null provider, or one without an IRootObjectProvider, leaves RootObject unset.
            var rootProvider = prov == null ? null : (IRootObjectProvider)prov.GetService(typeof(IRootObjectProvider));
            if (rootProvider != null)
                context.RootObject = (ResourceDictionary)rootProvider.RootObject;
            return context;
        }

        /// <summary>
        /// Resolves the theme keyed by the control type through StaticResourceExtension while
        /// ProvideTargetProperty names ControlTheme.BasedOn, so the extension knows its target. The
        /// target is cleared afterwards so later extension calls on the shared context do not see a
        /// stale property. Callers cast the result to ControlTheme.
        /// </summary>
        private static object ProvideBasedOnTheme(XamlIlContext.Context<ResourceDictionary> context, Type controlType)
        {
            context.ProvideTargetProperty = typeof(ControlTheme).GetProperty(nameof(ControlTheme.BasedOn));
            var basedOn = new StaticResourceExtension(controlType).ProvideValue(context);
            context.ProvideTargetProperty = null;
            return basedOn;
        }

        private class XamlClosure_71 {
            public static object Build(IServiceProvider prov)
            {
                var context = CreateStylingResourcesContext(prov);
                var theme = new ControlTheme();
                context.PushParent(theme);
                theme.TargetType = typeof(SettingsExpander);
                // The new theme extends the existing SettingsExpander theme, so only the setters
                // below override it.
                theme.BasedOn = (ControlTheme)ProvideBasedOnTheme(context, typeof(SettingsExpander));
                // The panel is built through a deferred factory, so BuildItemsPanel creates a
                // fresh StackPanel for each templated control instead of sharing one.
                theme.Add(new Setter { Property = ItemsControl.ItemsPanelProperty, Value = new ItemsPanelTemplate { Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(BuildItemsPanel, context) } });

                var headerTemplateSetter = new Setter();
                // The setter and then its DataTemplate are pushed while the template content is
                // set, so the parent stack mirrors the nesting, and each is popped before the
                // setter is added to the theme.
                context.PushParent(headerTemplateSetter);
                headerTemplateSetter.Property = HeaderedItemsControl.HeaderTemplateProperty;
                var headerTemplate = new DataTemplate();
                context.PushParent(headerTemplate);
                // This header template applies only when the header value is a string.
                headerTemplate.DataType = typeof(string);
                headerTemplate.Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(BuildHeaderText, context);
                context.PopParent();
                headerTemplateSetter.Value = headerTemplate;
                context.PopParent();
                theme.Add(headerTemplateSetter);

                var templateSetter = new Setter();
                context.PushParent(templateSetter);
                templateSetter.Property = TemplatedControl.TemplateProperty;
                var controlTemplate = new ControlTemplate();
                context.PushParent(controlTemplate);
                controlTemplate.Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(BuildTemplate, context);
                context.PopParent();
                templateSetter.Value = controlTemplate;
                context.PopParent();
                theme.Add(templateSetter);
                // Matches the PushParent of the theme, leaving the context's parent stack empty.
                context.PopParent();
                return theme;
            }

            private static object BuildItemsPanel(IServiceProvider prov)
            {
                var context = CreateStylingResourcesContext(prov);
                context.IntermediateRoot = new StackPanel();
                var panel = (StackPanel)context.IntermediateRoot;
                ((ISupportInitialize)panel).BeginInit();
                // Zero spacing puts items edge to edge, and the 1-unit bottom margin in the item
                // themes below provides the gap between them.
                panel.Spacing = 0;
                ((ISupportInitialize)panel).EndInit();
                return panel;
            }

            /// <summary>
            /// Builds the header text block. Both bindings are created with no path, so each binds
            /// to the data context itself, the string header.
            /// </summary>
            private static object BuildHeaderText(IServiceProvider prov)
            {
                var context = CreateStylingResourcesContext(prov);
                context.IntermediateRoot = new TextBlock();
                var textBlock = (TextBlock)context.IntermediateRoot;
                ((ISupportInitialize)textBlock).BeginInit();
                context.PushParent(textBlock);
                // A long header is cut with an ellipsis, while the tooltip bound below still shows
                // the full text.
                textBlock.TextTrimming = TextTrimming.CharacterEllipsis;

                context.ProvideTargetProperty = ToolTip.TipProperty;
                var tipBinding = new CompiledBindingExtension().ProvideValue(context);
                context.ProvideTargetProperty = null;
                // When the extension yields no binding, the tip is cleared with SetTip instead of
                // calling Bind.
                if (tipBinding != null)
                    AvaloniaObjectExtensions.Bind(textBlock, ToolTip.TipProperty, tipBinding, null);
                else
                    ToolTip.SetTip(textBlock, null);

                context.ProvideTargetProperty = TextBlock.TextProperty;
                var textBinding = new CompiledBindingExtension().ProvideValue(context);
                context.ProvideTargetProperty = null;
                AvaloniaObjectExtensions.Bind(textBlock, TextBlock.TextProperty, textBinding, null);

                context.PopParent();
                ((ISupportInitialize)textBlock).EndInit();
                return textBlock;
            }

            /// <summary>
            /// Builds the expander's template: an Expander named "Expander" with a custom theme, a
            /// SettingsExpanderItem named "ContentHost" as its header, and an ItemsPresenter as its
            /// collapsible content.
            /// </summary>
            private static object BuildTemplate(IServiceProvider prov)
            {
                var context = CreateStylingResourcesContext(prov);
                context.IntermediateRoot = new Expander();
                var expander = (Expander)context.IntermediateRoot;
                ((ISupportInitialize)expander).BeginInit();
                context.PushParent(expander);
                expander.Name = "Expander";
                // Registering the name in the template's name scope lets the part be found by
                // "Expander".
                context.AvaloniaNameScope.Register("Expander", expander);

                context.ProvideTargetProperty = StyledElement.ThemeProperty;
                var expanderTheme = new StaticResourceExtension("SettingsExpanderExpanderCustomStyle").ProvideValue(context);
                context.ProvideTargetProperty = null;
                // The static resource may resolve to a binding or to a theme, and SetTheme handles
                // both.
                SetTheme(expander, expanderTheme);
                // TwoWay makes a user toggle write back to SettingsExpander.IsExpanded, and
                // setting that property opens or closes the inner Expander.
                AvaloniaObjectExtensions.Bind(expander, Expander.IsExpandedProperty, new TemplateBinding(SettingsExpander.IsExpandedProperty) { Mode = BindingMode.TwoWay }.ProvideValue(), null);

                var header = new SettingsExpanderItem();
                ((ISupportInitialize)header).BeginInit();
                // The header item is set at Template priority, then filled in through the template
                // bindings that follow.
                expander.SetValue(HeaderedContentControl.HeaderProperty, header, BindingPriority.Template);
                context.PushParent(header);
                // These bindings forward header, header template, description, click state, icons
                // and footer from the templated SettingsExpander to the header item.
                AvaloniaObjectExtensions.Bind(header, ContentControl.ContentProperty, new TemplateBinding(HeaderedItemsControl.HeaderProperty).ProvideValue(), null);
                AvaloniaObjectExtensions.Bind(header, ContentControl.ContentTemplateProperty, new TemplateBinding(HeaderedItemsControl.HeaderTemplateProperty).ProvideValue(), null);
                AvaloniaObjectExtensions.Bind(header, SettingsExpanderItem.DescriptionProperty, new TemplateBinding(SettingsExpander.DescriptionProperty).ProvideValue(), null);
                AvaloniaObjectExtensions.Bind(header, SettingsExpanderItem.IsClickEnabledProperty, new TemplateBinding(SettingsExpander.IsClickEnabledProperty).ProvideValue(), null);
                AvaloniaObjectExtensions.Bind(header, SettingsExpanderItem.IconSourceProperty, new TemplateBinding(SettingsExpander.IconSourceProperty).ProvideValue(), null);
                AvaloniaObjectExtensions.Bind(header, SettingsExpanderItem.ActionIconSourceProperty, new TemplateBinding(SettingsExpander.ActionIconSourceProperty).ProvideValue(), null);
                AvaloniaObjectExtensions.Bind(header, SettingsExpanderItem.FooterProperty, new TemplateBinding(SettingsExpander.FooterProperty).ProvideValue(), null);
                AvaloniaObjectExtensions.Bind(header, SettingsExpanderItem.FooterTemplateProperty, new TemplateBinding(SettingsExpander.FooterTemplateProperty).ProvideValue(), null);

                context.ProvideTargetProperty = TemplatedControl.PaddingProperty;
                // A dynamic resource lets the padding follow later changes to
                // "SettingsExpanderPadding".
                var padding = new DynamicResourceExtension("SettingsExpanderPadding").ProvideValue(context);
                context.ProvideTargetProperty = null;
                AvaloniaObjectExtensions.Bind(header, TemplatedControl.PaddingProperty, padding, null);
                // 0x00FFFFFF has alpha 0, so the header background is fully transparent white.
                header.SetValue(TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(0x00FFFFFFu), BindingPriority.Template);
                header.Name = "ContentHost";
                context.AvaloniaNameScope.Register("ContentHost", header);
                context.PopParent();
                ((ISupportInitialize)header).EndInit();

                var itemsPresenter = new ItemsPresenter();
                ((ISupportInitialize)itemsPresenter).BeginInit();
                // The ItemsPresenter becomes the expander's content, so the items appear inside
                // the collapsible area.
                expander.Content = itemsPresenter;
                // Takes its panel from the ItemsPanel set by the theme, the zero-spacing
                // StackPanel from BuildItemsPanel.
                AvaloniaObjectExtensions.Bind(itemsPresenter, ItemsPresenter.ItemsPanelProperty, new TemplateBinding(ItemsControl.ItemsPanelProperty).ProvideValue(), null);
                ((ISupportInitialize)itemsPresenter).EndInit();
                // Pops the expander pushed before its name was set.
                context.PopParent();
                ((ISupportInitialize)expander).EndInit();
                return expander;
            }

            /// <summary>
            /// A binding result is bound to ThemeProperty. Any other value is cast to ControlTheme
            /// and set at Template priority, where null simply clears it and a value of another
            /// type throws.
            /// </summary>
            private static void SetTheme(StyledElement element, object value)
            {
                if (value is IBinding binding)
                    AvaloniaObjectExtensions.Bind(element, StyledElement.ThemeProperty, binding, null);
                else
                    element.SetValue(StyledElement.ThemeProperty, (ControlTheme)value, BindingPriority.Template);
            }
        }
        /// <summary>
        /// Theme for SettingsExpanderItem that gives each item a 1-unit bottom margin, except the
        /// last.
        /// </summary>
        private class XamlClosure_77 {
            public static object Build(IServiceProvider prov)
            {
                var context = CreateStylingResourcesContext(prov);
                var theme = new ControlTheme();
                context.PushParent(theme);
                theme.TargetType = typeof(SettingsExpanderItem);
                theme.BasedOn = (ControlTheme)ProvideBasedOnTheme(context, typeof(SettingsExpanderItem));
                theme.Add(new Setter { Property = Layoutable.MarginProperty, Value = new Thickness(0, 0, 0, 1) });
                // NthLastChild with step 0 and offset 1 matches only the last child. With three
                // items, the first two keep a bottom margin of 1 and the third gets 0, so no gap
                // trails the final item.
                var lastChildStyle = new Style { Selector = Selectors.NthLastChild(Selectors.Nesting(null), 0, 1) };
                lastChildStyle.Add(new Setter { Property = Layoutable.MarginProperty, Value = new Thickness(0, 0, 0, 0) });
                theme.Add(lastChildStyle);
                context.PopParent();
                return theme;
            }
        }
        /// <summary>
        /// Second SettingsExpanderItem theme, using the same margin rules plus clipping, a
        /// transparent background, zero padding and a minimum height from a resource.
        /// </summary>
        private class XamlClosure_78 {
            public static object Build(IServiceProvider prov)
            {
                var context = CreateStylingResourcesContext(prov);
                var theme = new ControlTheme();
                context.PushParent(theme);
                theme.TargetType = typeof(SettingsExpanderItem);
                theme.BasedOn = (ControlTheme)ProvideBasedOnTheme(context, typeof(SettingsExpanderItem));
                // Content drawn outside the item's bounds is clipped.
                theme.Add(new Setter { Property = Visual.ClipToBoundsProperty, Value = true });
                theme.Add(new Setter { Property = TemplatedControl.BackgroundProperty, Value = new ImmutableSolidColorBrush(0x00FFFFFFu) });
                theme.Add(new Setter { Property = TemplatedControl.PaddingProperty, Value = new Thickness(0, 0, 0, 0) });

                var minHeightSetter = new Setter();
                // The setter is pushed as parent while the dynamic resource is resolved, so the
                // extension sees it as its owner.
                context.PushParent(minHeightSetter);
                minHeightSetter.Property = Layoutable.MinHeightProperty;
                context.ProvideTargetProperty = Layoutable.MinHeightProperty;
                // The setter stores the resource reference, so the minimum height follows
                // "SettingsExpanderItemMinHeight" when the style is applied and when the resource
                // changes.
                var minHeight = new DynamicResourceExtension("SettingsExpanderItemMinHeight").ProvideValue(context);
                context.ProvideTargetProperty = null;
                minHeightSetter.Value = minHeight;
                context.PopParent();
                theme.Add(minHeightSetter);

                theme.Add(new Setter { Property = Layoutable.MarginProperty, Value = new Thickness(0, 0, 0, 1) });
                var lastChildStyle = new Style { Selector = Selectors.NthLastChild(Selectors.Nesting(null), 0, 1) };
                lastChildStyle.Add(new Setter { Property = Layoutable.MarginProperty, Value = new Thickness(0, 0, 0, 0) });
                theme.Add(lastChildStyle);
                context.PopParent();
                return theme;
            }
        }
    }
}
