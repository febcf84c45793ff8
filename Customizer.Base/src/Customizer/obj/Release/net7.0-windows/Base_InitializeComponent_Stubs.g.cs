namespace CompiledAvaloniaXaml
{
    public partial class os
    {
        private class XamlClosure_65
        {
            public static object Build(global::System.IServiceProvider serviceProvider)
            {
                global::Avalonia.Media.SolidColorBrush brush = new global::Avalonia.Media.SolidColorBrush();
                global::Avalonia.AvaloniaObjectExtensions.Bind(
                    brush,
                    global::Avalonia.Media.SolidColorBrush.ColorProperty,
                    new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("UpdateBannerIconBackground").ProvideValue(serviceProvider));
                return brush;
            }
        }

        private class XamlClosure_66
        {
            public static object Build(global::System.IServiceProvider serviceProvider)
            {
                return (object)"\xE974";
            }
        }

        private class XamlClosure_67
        {
            public static object Build(global::System.IServiceProvider serviceProvider)
            {
                return (object)"\xE973";
            }
        }

        private class XamlClosure_68
        {
            public static object Build(global::System.IServiceProvider serviceProvider)
            {
                global::Avalonia.Styling.ControlTheme controlTheme = new global::Avalonia.Styling.ControlTheme(typeof(global::Avalonia.Controls.Expander));
                controlTheme.Setters.Add(new global::Avalonia.Styling.Setter(global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty, new global::Avalonia.Media.Immutable.ImmutableSolidColorBrush(16777215U)));
                controlTheme.Setters.Add(new global::Avalonia.Styling.Setter(global::Avalonia.Layout.Layoutable.MinWidthProperty, 0.0));
                controlTheme.Setters.Add(new global::Avalonia.Styling.Setter(global::Avalonia.Layout.Layoutable.MinHeightProperty, new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("SettingsExpanderMinHeight")));
                controlTheme.Setters.Add(new global::Avalonia.Styling.Setter(global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty, new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("ExpanderContentBorderBrush")));
                controlTheme.Setters.Add(new global::Avalonia.Styling.Setter(global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty, new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("ExpanderContentDownBorderThickness")));
                controlTheme.Setters.Add(new global::Avalonia.Styling.Setter(global::Avalonia.Controls.Primitives.TemplatedControl.CornerRadiusProperty, new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("ControlCornerRadius")));
                controlTheme.Setters.Add(new global::Avalonia.Styling.Setter(
                    global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty,
                    new global::Avalonia.Controls.Templates.FuncControlTemplate<global::Avalonia.Controls.Expander>((expander, nameScope) => XamlClosure_69.Build(serviceProvider, nameScope))));

                global::Avalonia.Styling.Style expandedStyle = new global::Avalonia.Styling.Style(x => x.Nesting().Class(":expanded"));
                global::Avalonia.Styling.Style transitionContentStyle = new global::Avalonia.Styling.Style(x => x.Nesting().Template().OfType<global::Customizer.Components.Transitions.TransitioningContent>().Name("TransitionContent"));
                transitionContentStyle.Setters.Add(new global::Avalonia.Styling.Setter(global::Avalonia.Visual.IsVisibleProperty, true));
                expandedStyle.Children.Add(transitionContentStyle);
                controlTheme.Children.Add(expandedStyle);
                return controlTheme;
            }

            private class XamlClosure_69
            {
                public static global::Avalonia.Controls.Control Build(global::System.IServiceProvider serviceProvider, global::Avalonia.Controls.INameScope nameScope)
                {
                    global::Avalonia.Controls.Grid root = new global::Avalonia.Controls.Grid();
                    root.RowDefinitions = new global::Avalonia.Controls.RowDefinitions { new global::Avalonia.Controls.RowDefinition(new global::Avalonia.Controls.GridLength(0, global::Avalonia.Controls.GridUnitType.Auto)), new global::Avalonia.Controls.RowDefinition(new global::Avalonia.Controls.GridLength(1, global::Avalonia.Controls.GridUnitType.Star)) };

                    global::Avalonia.Controls.Primitives.ToggleButton toggleButton = new global::Avalonia.Controls.Primitives.ToggleButton();
                    root.Children.Add(toggleButton);
                    toggleButton.Name = "ToggleButton";
                    nameScope.Register("ToggleButton", toggleButton);
                    BindTemplate(toggleButton, global::Avalonia.Layout.Layoutable.MinHeightProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Layout.Layoutable.MinHeightProperty));
                    BindTemplate(toggleButton, global::Avalonia.Input.InputElement.IsEnabledProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Input.InputElement.IsEnabledProperty));
                    BindTemplate(toggleButton, global::Avalonia.Controls.Primitives.ToggleButton.IsCheckedProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Expander.IsExpandedProperty) { Mode = global::Avalonia.Data.BindingMode.TwoWay });
                    BindTemplate(toggleButton, global::Avalonia.Controls.ContentControl.ContentProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.HeaderedContentControl.HeaderProperty));
                    object toggleButtonTheme = new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("SettingsExpanderToggleButtonStyle").ProvideValue(serviceProvider);
                    if (toggleButtonTheme is global::Avalonia.Data.IBinding themeBinding)
                    {
                        global::Avalonia.AvaloniaObjectExtensions.Bind(toggleButton, global::Avalonia.StyledElement.ThemeProperty, themeBinding);
                    }
                    else
                    {
                        toggleButton.SetValue(global::Avalonia.StyledElement.ThemeProperty, (global::Avalonia.Styling.ControlTheme)toggleButtonTheme, global::Avalonia.Data.BindingPriority.Template);
                    }

                    global::Avalonia.Controls.Grid clipContainer = new global::Avalonia.Controls.Grid();
                    root.Children.Add(clipContainer);
                    clipContainer.Name = "ClipContainer";
                    nameScope.Register("ClipContainer", clipContainer);
                    clipContainer.SetValue(global::Avalonia.Controls.Grid.RowProperty, 1, global::Avalonia.Data.BindingPriority.Template);
                    clipContainer.SetValue(global::Avalonia.Visual.ClipToBoundsProperty, true, global::Avalonia.Data.BindingPriority.Template);

                    global::Customizer.Components.Transitions.TransitioningContent transitionContent = new global::Customizer.Components.Transitions.TransitioningContent();
                    clipContainer.Children.Add(transitionContent);
                    transitionContent.Name = "TransitionContent";
                    nameScope.Register("TransitionContent", transitionContent);
                    transitionContent.SetValue(global::Customizer.Components.Transitions.TransitioningContent.RunHintProperty, global::Customizer.Components.Transitions.TransitioningContentRunHint.Vertical, global::Avalonia.Data.BindingPriority.Template);
                    transitionContent.SetValue(global::Avalonia.Visual.IsVisibleProperty, false, global::Avalonia.Data.BindingPriority.Template);

                    global::Customizer.Components.Transitions.TransitionEffect fadeIn = new global::Customizer.Components.Transitions.TransitionEffect();
                    transitionContent.OpeningEffects.Add(fadeIn);
                    fadeIn.Kind = global::Customizer.Components.Transitions.TransitionEffectKind.FadeIn;
                    fadeIn.Duration = global::System.TimeSpan.FromMilliseconds(400);

                    global::Customizer.Components.Transitions.TransitionEffect slideIn = new global::Customizer.Components.Transitions.TransitionEffect();
                    transitionContent.OpeningEffects.Add(slideIn);
                    slideIn.Kind = global::Customizer.Components.Transitions.TransitionEffectKind.SlideInFromTop;
                    slideIn.Duration = global::System.TimeSpan.FromMilliseconds(200);

                    global::FluentAvalonia.UI.Controls.FABorder expanderContent = new global::FluentAvalonia.UI.Controls.FABorder();
                    transitionContent.Content = expanderContent;
                    expanderContent.Name = "ExpanderContent";
                    nameScope.Register("ExpanderContent", expanderContent);
                    BindTemplate(expanderContent, global::FluentAvalonia.UI.Controls.FABorder.BackgroundProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty));
                    BindTemplate(expanderContent, global::FluentAvalonia.UI.Controls.FABorder.BorderBrushProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty));
                    BindTemplate(expanderContent, global::FluentAvalonia.UI.Controls.FABorder.BorderThicknessProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty));
                    BindTemplate(expanderContent, global::FluentAvalonia.UI.Controls.FABorder.CornerRadiusProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.CornerRadiusProperty)
                    {
                        Converter = (global::Avalonia.Data.Converters.IValueConverter)new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("BottomCornerRadiusFilterConverter").ProvideValue(serviceProvider)
                    });

                    global::Avalonia.Controls.Presenters.ContentPresenter contentPresenter = new global::Avalonia.Controls.Presenters.ContentPresenter();
                    expanderContent.Child = contentPresenter;
                    contentPresenter.Name = "PART_ContentPresenter";
                    nameScope.Register("PART_ContentPresenter", contentPresenter);
                    BindTemplate(contentPresenter, global::Avalonia.Layout.Layoutable.MarginProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty));
                    BindTemplate(contentPresenter, global::Avalonia.Visual.IsVisibleProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Expander.IsExpandedProperty));
                    BindTemplate(contentPresenter, global::Avalonia.Controls.Presenters.ContentPresenter.ContentTemplateProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.ContentTemplateProperty));
                    BindTemplate(contentPresenter, global::Avalonia.Controls.Presenters.ContentPresenter.ContentProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.ContentProperty));
                    BindTemplate(contentPresenter, global::Avalonia.Controls.Presenters.ContentPresenter.HorizontalContentAlignmentProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.HorizontalContentAlignmentProperty));
                    BindTemplate(contentPresenter, global::Avalonia.Controls.Presenters.ContentPresenter.VerticalContentAlignmentProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.VerticalContentAlignmentProperty));

                    return root;
                }

                private static void BindTemplate(global::Avalonia.AvaloniaObject target, global::Avalonia.AvaloniaProperty property, global::Avalonia.Data.TemplateBinding binding)
                {
                    global::Avalonia.AvaloniaObjectExtensions.Bind(target, property, (global::Avalonia.Data.IBinding)binding);
                }
            }
        }
    }
}
