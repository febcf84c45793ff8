/*
 * Builds two pieces of Avalonia styling in code rather than from markup. The first Build method
 * creates a template tree: a two-column grid holds a chevron icon on the left and, on the right, a
 * vertical stack with a content presenter above a thin selection bar. Each named part is
 * registered in the name scope, if the service provider supplies one, so the control using the
 * template can look the parts up by name. Most values track the templated control through template
 * bindings or follow theme resources through dynamic resources. The second Build method returns a
 * ScrollViewer control theme that layers a new template on top of the theme already registered for
 * that type.
 */
using System;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media;
using Avalonia.Media.Transformation;
using Avalonia.Styling;
using FluentAvalonia.UI.Controls;
namespace CompiledAvaloniaXaml {
    public partial class os {
        private partial class XamlClosure_97 {
            private class XamlClosure_98 {
                /// <summary>
                /// Returns the grid root as object. The nameScope lookup may yield null, and every
                /// Register call is then skipped through the null-conditional operator, so the tree
                /// still builds without names.
                /// </summary>
                public static object Build(global::System.IServiceProvider provider) {
                    var nameScope = provider?.GetService(typeof(INameScope)) as INameScope;

                    var layoutRoot = new Grid();
                    // Every BeginInit in this method is matched by an EndInit after that element's
                    // children and values are in place. Inner elements end before their parents,
                    // and the root ends just before it is returned.
                    layoutRoot.BeginInit();
                    layoutRoot.Name = "PART_LayoutRoot";
                    nameScope?.Register("PART_LayoutRoot", layoutRoot);
                    layoutRoot.Bind(Layoutable.HorizontalAlignmentProperty, new TemplateBinding(Layoutable.HorizontalAlignmentProperty));

                    // The Auto column is only as wide as the chevron, and the Star column (1*)
                    // takes all the remaining width for the item stack.
                    var autoColumn = new ColumnDefinition();
                    autoColumn.SetValue(ColumnDefinition.WidthProperty, new GridLength(0.0, GridUnitType.Auto), BindingPriority.Template);
                    layoutRoot.ColumnDefinitions.Add(autoColumn);
                    var starColumn = new ColumnDefinition();
                    starColumn.SetValue(ColumnDefinition.WidthProperty, new GridLength(1.0, GridUnitType.Star), BindingPriority.Template);
                    layoutRoot.ColumnDefinitions.Add(starColumn);

                    var chevron = new FontIcon();
                    chevron.BeginInit();
                    layoutRoot.Children.Add(chevron);
                    chevron.Name = "PART_ChevronTextBlock";
                    nameScope?.Register("PART_ChevronTextBlock", chevron);
                    chevron.SetValue(Grid.ColumnProperty, 0, BindingPriority.Template);
                    // Dynamic resources are looked up again whenever the named resource changes,
                    // so a theme switch updates the margin, font and glyph without rebuilding the
                    // tree.
                    chevron.Bind(Layoutable.MarginProperty, new DynamicResourceExtension("BreadcrumbBarChevronPadding"));
                    chevron.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center, BindingPriority.Template);
                    chevron.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
                    // The chevron neither takes pointer hits nor receives focus, so clicks and
                    // keyboard focus reach the item stack instead.
                    chevron.SetValue(InputElement.IsHitTestVisibleProperty, false, BindingPriority.Template);
                    chevron.SetValue(InputElement.FocusableProperty, false, BindingPriority.Template);
                    chevron.SetValue(Visual.OpacityProperty, 0.7, BindingPriority.Template);
                    chevron.Bind(FontIcon.FontWeightProperty, new TemplateBinding(TemplatedControl.FontWeightProperty));
                    chevron.Bind(FontIcon.FontSizeProperty, new TemplateBinding(TemplatedControl.FontSizeProperty));
                    chevron.Bind(FontIcon.FontFamilyProperty, new DynamicResourceExtension("SymbolThemeFontFamily"));
                    chevron.Bind(FontIcon.GlyphProperty, new DynamicResourceExtension("BreadcrumbBarChevronLeftToRight"));
                    chevron.EndInit();

                    var itemPanel = new StackPanel();
                    itemPanel.BeginInit();
                    layoutRoot.Children.Add(itemPanel);
                    itemPanel.SetValue(Grid.ColumnProperty, 1, BindingPriority.Template);
                    itemPanel.SetValue(StackPanel.OrientationProperty, Orientation.Vertical, BindingPriority.Template);
                    itemPanel.SetValue(StackPanel.SpacingProperty, 0.0, BindingPriority.Template);
                    // The hand cursor and focus target are set on the stack, not the grid, so only
                    // the content column shows the pointer and draws focus.
                    itemPanel.SetValue(InputElement.CursorProperty, new Cursor(StandardCursorType.Hand), BindingPriority.Template);
                    itemPanel.SetValue(TemplatedControl.IsTemplateFocusTargetProperty, true, BindingPriority.Template);

                    var contentPresenter = new ContentPresenter();
                    contentPresenter.BeginInit();
                    itemPanel.Children.Add(contentPresenter);
                    contentPresenter.Name = "PART_ContentPresenter";
                    nameScope?.Register("PART_ContentPresenter", contentPresenter);
                    contentPresenter.Bind(ContentPresenter.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty));
                    contentPresenter.Bind(ContentPresenter.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty));
                    contentPresenter.Bind(ContentPresenter.BorderThicknessProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty));
                    contentPresenter.Bind(ContentPresenter.ForegroundProperty, new TemplateBinding(TemplatedControl.ForegroundProperty));
                    contentPresenter.Bind(ContentPresenter.CornerRadiusProperty, new TemplateBinding(TemplatedControl.CornerRadiusProperty));
                    contentPresenter.Bind(ContentPresenter.ContentTemplateProperty, new TemplateBinding(ContentControl.ContentTemplateProperty));
                    contentPresenter.Bind(ContentPresenter.FontFamilyProperty, new TemplateBinding(TemplatedControl.FontFamilyProperty));
                    contentPresenter.Bind(ContentPresenter.ContentProperty, new TemplateBinding(ContentControl.ContentProperty));
                    contentPresenter.Bind(ContentPresenter.PaddingProperty, new TemplateBinding(TemplatedControl.PaddingProperty));
                    // Values set at template priority are overridden by local values on these
                    // elements, while template bindings keep them following the templated control.
                    contentPresenter.SetValue(Visual.OpacityProperty, 0.7, BindingPriority.Template);
                    contentPresenter.Bind(ContentPresenter.VerticalContentAlignmentProperty, new TemplateBinding(ContentControl.VerticalContentAlignmentProperty));
                    contentPresenter.Bind(ContentPresenter.HorizontalContentAlignmentProperty, new TemplateBinding(ContentControl.HorizontalContentAlignmentProperty));
                    // Styles added to a control apply to it and its descendants, so any TextBlock
                    // produced inside the presenter is cut off with an ellipsis when it is wider
                    // than its space.
                    var textTrimmingStyle = new Style(selector => selector.OfType<TextBlock>());
                    textTrimmingStyle.Setters.Add(new Setter(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis));
                    contentPresenter.Styles.Add(textTrimmingStyle);
                    contentPresenter.EndInit();

                    var selectionIndicator = new Border();
                    selectionIndicator.BeginInit();
                    itemPanel.Children.Add(selectionIndicator);
                    selectionIndicator.Name = "PART_SelectionIndicator";
                    nameScope?.Register("PART_SelectionIndicator", selectionIndicator);
                    selectionIndicator.Bind(Border.BackgroundProperty, new DynamicResourceExtension("NavigationViewSelectionIndicatorForeground"));
                    selectionIndicator.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch, BindingPriority.Template);
                    // scaleX(0) collapses the bar to zero width around its centre, so it is
                    // invisible until something changes RenderTransform.
                    selectionIndicator.SetValue(Visual.RenderTransformProperty, TransformOperations.Parse("scaleX(0)"), BindingPriority.Template);
                    // The height comes from the NavigationViewSelectionIndicatorWidth resource and
                    // the corner radius from its own resource, so both follow the active theme.
                    selectionIndicator.Bind(Layoutable.HeightProperty, new DynamicResourceExtension("NavigationViewSelectionIndicatorWidth"));
                    selectionIndicator.Bind(Border.CornerRadiusProperty, new DynamicResourceExtension("NavigationViewSelectionIndicatorRadius"));
                    selectionIndicator.SetValue(Animatable.TransitionsProperty, new Transitions {
                        new TransformOperationsTransition {
                            // 830000 ticks at 100 ns each is 83 ms, the time taken to animate
                            // between transform values, for example from scaleX(0) to a full-width
                            // scale.
                            Duration = TimeSpan.FromTicks(830000),
                            Property = Visual.RenderTransformProperty
                        }
                    }, BindingPriority.Template);
                    selectionIndicator.EndInit();

                    itemPanel.EndInit();
                    layoutRoot.EndInit();
                    return layoutRoot;
                }
            }
        }
        private partial class XamlClosure_100 {
            /// <summary>
            /// The base theme is looked up once, through the given provider, under the ScrollViewer
            /// type key. The cast throws if that resource is not a ControlTheme.
            /// </summary>
            public static object Build(global::System.IServiceProvider provider) {
                var theme = new ControlTheme(typeof(ScrollViewer)) {
                    BasedOn = (ControlTheme)new StaticResourceExtension(typeof(ScrollViewer)).ProvideValue(provider)
                };
                // The template content is wrapped in a deferred factory, so XamlClosure_101.Build
                // is called with the captured provider to make a fresh tree each time the template
                // is applied, instead of sharing one tree.
                theme.Setters.Add(new Setter(TemplatedControl.TemplateProperty, new ControlTemplate {
                    Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(XamlClosure_101.Build, provider)
                }));
                // The new theme keeps every setter of its BasedOn theme except the template, which
                // this setter replaces.
                return theme;
            }
        }
    }
}
