/*
 * Builds two pieces of Avalonia UI in code: XamlClosure_229.Build creates a new visual tree on
 * each call, and XamlClosure_231.Build creates a ScrollViewer control theme. The tree is a
 * two-column Grid holding a chevron icon beside a vertical stack, and the stack holds a content
 * presenter over a bar used as a selection indicator. Its elements take values from the templated
 * parent through TemplateBinding and from theme resources through resource observables, mostly at
 * Template priority. Four parts are named and registered in the name scope taken from the service
 * provider, so lookups by name through that scope can find them. The theme's template content is
 * produced later by XamlClosure_232.Build.
 */
namespace CompiledAvaloniaXaml
{
    public partial class os
    {
        private partial class XamlClosure_228
        {
            private class XamlClosure_229
            {
                /// <summary>
                /// Takes the service provider only to look up a name scope, and returns the root
                /// Grid typed as object.
                /// </summary>
                public static object Build(global::System.IServiceProvider _)
                {
                    // A null provider, or one without the service, leaves nameScope null. The
                    // null-conditional Register calls below then skip registration, although each
                    // element's Name is still set.
                    var nameScope = _?.GetService(typeof(global::Avalonia.Controls.INameScope)) as global::Avalonia.Controls.INameScope;

                    // BeginInit here and EndInit last, after every child has closed its own
                    // BeginInit/EndInit pair, so the root finishes initialization only after its
                    // whole subtree is configured.
                    var layoutRoot = new global::Avalonia.Controls.Grid();
                    ((global::System.ComponentModel.ISupportInitialize)layoutRoot).BeginInit();
                    layoutRoot.Name = "PART_LayoutRoot";
                    // Registering the part under its PART_ name lets code that searches this scope
                    // find the element. A duplicate name in the same scope would make Register
                    // fail.
                    nameScope?.Register("PART_LayoutRoot", layoutRoot);
                    // The Grid follows the templated parent's HorizontalAlignment, so the whole
                    // tree aligns the way the owning control is aligned.
                    global::Avalonia.AvaloniaObjectExtensions.Bind(layoutRoot, global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty).ProvideValue(), null);

                    var chevronColumn = new global::Avalonia.Controls.ColumnDefinition();
                    // For an Auto column the numeric value 0 is ignored, and the column is sized
                    // to its content, which is the chevron plus its margin.
                    chevronColumn.SetValue(global::Avalonia.Controls.ColumnDefinition.WidthProperty, new global::Avalonia.Controls.GridLength(0d, global::Avalonia.Controls.GridUnitType.Auto), global::Avalonia.Data.BindingPriority.Template);
                    layoutRoot.ColumnDefinitions.Add(chevronColumn);
                    var contentColumn = new global::Avalonia.Controls.ColumnDefinition();
                    // The 1-star column takes whatever width is left. For example, a 200-wide grid
                    // whose chevron column measures 20 leaves 180 for the content stack.
                    contentColumn.SetValue(global::Avalonia.Controls.ColumnDefinition.WidthProperty, new global::Avalonia.Controls.GridLength(1d, global::Avalonia.Controls.GridUnitType.Star), global::Avalonia.Data.BindingPriority.Template);
                    layoutRoot.ColumnDefinitions.Add(contentColumn);

                    var chevron = new global::FluentAvalonia.UI.Controls.FontIcon();
                    ((global::System.ComponentModel.ISupportInitialize)chevron).BeginInit();
                    // The chevron is added to the Grid before its properties are set, so later
                    // calls such as GetResourceObservable run on an element that already has a
                    // parent.
                    layoutRoot.Children.Add(chevron);
                    chevron.Name = "PART_ChevronTextBlock";
                    nameScope?.Register("PART_ChevronTextBlock", chevron);
                    chevron.SetValue(global::Avalonia.Controls.Grid.ColumnProperty, 0, global::Avalonia.Data.BindingPriority.Template);
                    // The margin comes from the resource as an observable, so it is re-read
                    // whenever the resource is resolved again, for example after a theme change,
                    // rather than being fixed once.
                    chevron.Bind(global::Avalonia.Layout.Layoutable.MarginProperty, global::Avalonia.Controls.ResourceNodeExtensions.GetResourceObservable(chevron, "BreadcrumbBarChevronPadding"), global::Avalonia.Data.BindingPriority.Template);
                    chevron.SetValue(global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty, global::Avalonia.Layout.HorizontalAlignment.Center, global::Avalonia.Data.BindingPriority.Template);
                    chevron.SetValue(global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty, global::Avalonia.Layout.VerticalAlignment.Center, global::Avalonia.Data.BindingPriority.Template);
                    // Pointer hit-testing and focus are both turned off for the icon, so it never
                    // becomes the pointer or keyboard target.
                    chevron.SetValue(global::Avalonia.Input.InputElement.IsHitTestVisibleProperty, false, global::Avalonia.Data.BindingPriority.Template);
                    chevron.SetValue(global::Avalonia.Input.InputElement.FocusableProperty, false, global::Avalonia.Data.BindingPriority.Template);
                    chevron.SetValue(global::Avalonia.Visual.OpacityProperty, 0.7, global::Avalonia.Data.BindingPriority.Template);
                    // The icon's weight and size follow the templated parent's FontWeight and
                    // FontSize, so the chevron scales with the control's text.
                    global::Avalonia.AvaloniaObjectExtensions.Bind(chevron, global::FluentAvalonia.UI.Controls.FontIcon.FontWeightProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.FontWeightProperty).ProvideValue(), null);
                    global::Avalonia.AvaloniaObjectExtensions.Bind(chevron, global::FluentAvalonia.UI.Controls.FontIcon.FontSizeProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.FontSizeProperty).ProvideValue(), null);
                    chevron.Bind(global::FluentAvalonia.UI.Controls.FontIcon.FontFamilyProperty, global::Avalonia.Controls.ResourceNodeExtensions.GetResourceObservable(chevron, "SymbolThemeFontFamily"), global::Avalonia.Data.BindingPriority.Template);
                    // Both the glyph and its font family come from resources, so the symbol and
                    // the font that draws it change together when those resources change.
                    chevron.Bind(global::FluentAvalonia.UI.Controls.FontIcon.GlyphProperty, global::Avalonia.Controls.ResourceNodeExtensions.GetResourceObservable(chevron, "BreadcrumbBarChevronLeftToRight"), global::Avalonia.Data.BindingPriority.Template);
                    ((global::System.ComponentModel.ISupportInitialize)chevron).EndInit();

                    // The stack fills column 1 and holds the presenter above the indicator with no
                    // spacing between them.
                    var contentStack = new global::Avalonia.Controls.StackPanel();
                    ((global::System.ComponentModel.ISupportInitialize)contentStack).BeginInit();
                    layoutRoot.Children.Add(contentStack);
                    contentStack.SetValue(global::Avalonia.Controls.Grid.ColumnProperty, 1, global::Avalonia.Data.BindingPriority.Template);
                    contentStack.SetValue(global::Avalonia.Controls.StackPanel.OrientationProperty, global::Avalonia.Layout.Orientation.Vertical, global::Avalonia.Data.BindingPriority.Template);
                    contentStack.SetValue(global::Avalonia.Controls.StackPanel.SpacingProperty, 0d, global::Avalonia.Data.BindingPriority.Template);
                    // The hand cursor and the focus-target flag apply to the stack only, so the
                    // chevron column shows neither.
                    contentStack.SetValue(global::Avalonia.Input.InputElement.CursorProperty, new global::Avalonia.Input.Cursor(global::Avalonia.Input.StandardCursorType.Hand), global::Avalonia.Data.BindingPriority.Template);
                    // IsTemplateFocusTarget marks this stack, not the whole Grid, as the template
                    // element where focus is shown.
                    contentStack.SetValue(global::Avalonia.Controls.Primitives.TemplatedControl.IsTemplateFocusTargetProperty, true, global::Avalonia.Data.BindingPriority.Template);

                    var contentPresenter = new global::Avalonia.Controls.Presenters.ContentPresenter();
                    ((global::System.ComponentModel.ISupportInitialize)contentPresenter).BeginInit();
                    contentStack.Children.Add(contentPresenter);
                    contentPresenter.Name = "PART_ContentPresenter";
                    nameScope?.Register("PART_ContentPresenter", contentPresenter);
                    // The TemplateBindings that follow forward the templated parent's visual and
                    // content properties to the presenter, so changes on the parent reach the
                    // displayed content.
                    global::Avalonia.AvaloniaObjectExtensions.Bind(contentPresenter, global::Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue(), null);
                    global::Avalonia.AvaloniaObjectExtensions.Bind(contentPresenter, global::Avalonia.Controls.Presenters.ContentPresenter.BorderBrushProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty).ProvideValue(), null);
                    global::Avalonia.AvaloniaObjectExtensions.Bind(contentPresenter, global::Avalonia.Controls.Presenters.ContentPresenter.BorderThicknessProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty).ProvideValue(), null);
                    global::Avalonia.AvaloniaObjectExtensions.Bind(contentPresenter, global::Avalonia.Controls.Presenters.ContentPresenter.ForegroundProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.ForegroundProperty).ProvideValue(), null);
                    global::Avalonia.AvaloniaObjectExtensions.Bind(contentPresenter, global::Avalonia.Controls.Presenters.ContentPresenter.CornerRadiusProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.CornerRadiusProperty).ProvideValue(), null);
                    global::Avalonia.AvaloniaObjectExtensions.Bind(contentPresenter, global::Avalonia.Controls.Presenters.ContentPresenter.ContentTemplateProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.ContentTemplateProperty).ProvideValue(), null);
                    global::Avalonia.AvaloniaObjectExtensions.Bind(contentPresenter, global::Avalonia.Controls.Presenters.ContentPresenter.FontFamilyProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.FontFamilyProperty).ProvideValue(), null);
                    // Content goes through DynamicSetter_1 rather than a direct Bind, and that
                    // helper handles a binding that may be null.
                    DynamicSetters_230.DynamicSetter_1(contentPresenter, global::Avalonia.Data.BindingPriority.Template, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.ContentProperty).ProvideValue());
                    global::Avalonia.AvaloniaObjectExtensions.Bind(contentPresenter, global::Avalonia.Controls.Presenters.ContentPresenter.PaddingProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty).ProvideValue(), null);
                    // This 0.7 opacity is set at Template priority, like the chevron's, so both
                    // parts start equally dimmed unless a higher-priority value replaces it.
                    contentPresenter.SetValue(global::Avalonia.Visual.OpacityProperty, 0.7, global::Avalonia.Data.BindingPriority.Template);
                    global::Avalonia.AvaloniaObjectExtensions.Bind(contentPresenter, global::Avalonia.Controls.Presenters.ContentPresenter.VerticalContentAlignmentProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.VerticalContentAlignmentProperty).ProvideValue(), null);
                    global::Avalonia.AvaloniaObjectExtensions.Bind(contentPresenter, global::Avalonia.Controls.Presenters.ContentPresenter.HorizontalContentAlignmentProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.HorizontalContentAlignmentProperty).ProvideValue(), null);
                    // OfType matches TextBlock exactly, not subclasses. The style sits in the
                    // presenter's own Styles, so it reaches TextBlocks inside the presenter, for
                    // example one created to show plain string content.
                    var textBlockStyle = new global::Avalonia.Styling.Style() { Selector = global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.TextBlock)) };
                    // Text that is too wide for the star column is cut at a character boundary and
                    // ends with an ellipsis instead of overflowing.
                    textBlockStyle.Setters.Add(new global::Avalonia.Styling.Setter() { Property = global::Avalonia.Controls.TextBlock.TextTrimmingProperty, Value = global::Avalonia.Media.TextTrimming.CharacterEllipsis });
                    contentPresenter.Styles.Add(textBlockStyle);
                    ((global::System.ComponentModel.ISupportInitialize)contentPresenter).EndInit();

                    var selectionIndicator = new global::Avalonia.Controls.Border();
                    ((global::System.ComponentModel.ISupportInitialize)selectionIndicator).BeginInit();
                    contentStack.Children.Add(selectionIndicator);
                    selectionIndicator.Name = "PART_SelectionIndicator";
                    nameScope?.Register("PART_SelectionIndicator", selectionIndicator);
                    // The bar's colour, thickness and corner radius all come from resources. The
                    // resource named for a width is used here as the Height of a horizontal bar.
                    selectionIndicator.Bind(global::Avalonia.Controls.Border.BackgroundProperty, global::Avalonia.Controls.ResourceNodeExtensions.GetResourceObservable(selectionIndicator, "NavigationViewSelectionIndicatorForeground"), global::Avalonia.Data.BindingPriority.Template);
                    selectionIndicator.SetValue(global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty, global::Avalonia.Layout.HorizontalAlignment.Stretch, global::Avalonia.Data.BindingPriority.Template);
                    // A scaleX(0) transform squashes the stretched bar to zero width, so it is
                    // invisible until some other code sets a different RenderTransform.
                    selectionIndicator.SetValue(global::Avalonia.Visual.RenderTransformProperty, (global::Avalonia.Media.ITransform)new global::Avalonia.Media.TransformConverter().ConvertFrom(null, global::System.Globalization.CultureInfo.InvariantCulture, "scaleX(0)"), global::Avalonia.Data.BindingPriority.Template);
                    selectionIndicator.Bind(global::Avalonia.Layout.Layoutable.HeightProperty, global::Avalonia.Controls.ResourceNodeExtensions.GetResourceObservable(selectionIndicator, "NavigationViewSelectionIndicatorWidth"), global::Avalonia.Data.BindingPriority.Template);
                    selectionIndicator.Bind(global::Avalonia.Controls.Border.CornerRadiusProperty, global::Avalonia.Controls.ResourceNodeExtensions.GetResourceObservable(selectionIndicator, "NavigationViewSelectionIndicatorRadius"), global::Avalonia.Data.BindingPriority.Template);
                    var indicatorTransitions = new global::Avalonia.Animation.Transitions();
                    // 830000 ticks of 100 ns each is 83 ms. Any later change to RenderTransform,
                    // such as from scaleX(0) to scaleX(1), animates over that time instead of
                    // jumping.
                    indicatorTransitions.Add(new global::Avalonia.Animation.TransformOperationsTransition { Duration = global::System.TimeSpan.FromTicks(830000L), Property = global::Avalonia.Visual.RenderTransformProperty });
                    // The transitions must be in place before RenderTransform changes again, or
                    // the first change would not animate.
                    selectionIndicator.SetValue(global::Avalonia.Animation.Animatable.TransitionsProperty, indicatorTransitions, global::Avalonia.Data.BindingPriority.Template);
                    ((global::System.ComponentModel.ISupportInitialize)selectionIndicator).EndInit();

                    ((global::System.ComponentModel.ISupportInitialize)contentStack).EndInit();
                    ((global::System.ComponentModel.ISupportInitialize)layoutRoot).EndInit();
                    // The contentStack and layoutRoot EndInit calls above close the nested init
                    // scopes innermost-first, so the root returned here has finished
                    // initialization.
                    return layoutRoot;
                }

                private class DynamicSetters_230
                {
                    /// <summary>
                    /// Only the null path uses priority. A non-null binding is attached through
                    /// Bind with a null anchor, which carries no priority argument.
                    /// </summary>
                    public static void DynamicSetter_1(global::Avalonia.Controls.Presenters.ContentPresenter target, global::Avalonia.Data.BindingPriority priority, global::Avalonia.Data.IBinding binding)
                    {
                        // A null binding clears the presenter's Content by storing null at the
                        // given priority, instead of passing null to Bind.
                        if (binding != null)
                            global::Avalonia.AvaloniaObjectExtensions.Bind(target, global::Avalonia.Controls.Presenters.ContentPresenter.ContentProperty, binding, null);
                        else
                            target.SetValue(global::Avalonia.Controls.Presenters.ContentPresenter.ContentProperty, (object)binding, priority);
                    }
                }
            }
        }

        private partial class XamlClosure_231
        {
            /// <summary>
            /// Each call builds a new theme object, using the provider both to resolve the base
            /// theme and to build the template later.
            /// </summary>
            public static object Build(global::System.IServiceProvider _)
            {
                var scrollViewerTheme = new global::Avalonia.Styling.ControlTheme();
                scrollViewerTheme.TargetType = typeof(global::Avalonia.Controls.ScrollViewer);
                // The base theme is looked up as a static resource keyed by the ScrollViewer type
                // and resolved once, now. If it cannot be found, theme building fails here rather
                // than later. Setters in this theme are layered over the base theme's setters.
                scrollViewerTheme.BasedOn = (global::Avalonia.Styling.ControlTheme)new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension(typeof(global::Avalonia.Controls.ScrollViewer)).ProvideValue(_);

                var templateSetter = new global::Avalonia.Styling.Setter();
                templateSetter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty;
                var template = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate();
                // The content is a deferred factory, so XamlClosure_232.Build runs with the same
                // provider each time the template is applied, not while the theme is built.
                template.Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>(XamlClosure_232.Build, _);
                templateSetter.Value = template;

                // Only the Template setter is added, so this theme changes the template and takes
                // every other setter from the base theme.
                scrollViewerTheme.Setters.Add(templateSetter);
                return scrollViewerTheme;
            }
        }
    }
}
