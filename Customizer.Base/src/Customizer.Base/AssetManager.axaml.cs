/*
 * Builds Avalonia control themes and typed property setters. XamlClosure_131 builds a ComboBox
 * theme that starts from the ComboBox theme found in resources, takes its width limits from
 * dynamic resources, stretches the control, and shows string items through a single-line TextBlock
 * made by XamlClosure_132. XamlClosure_133 gives EditableComboBox the FAComboBox theme unchanged.
 * The DynamicSetter methods route a value to a binding or a direct set depending on its runtime
 * type.
 */
namespace CompiledAvaloniaXaml
{
    public partial class os
    {
        partial class XamlClosure_128
        {
            partial class XamlClosure_129
            {
                class DynamicSetters_130
                {
                    /// <summary>
                    /// A non-null binding is bound to Content and the priority argument is not
                    /// passed on. Only a null value reaches SetValue, which stores null as Content
                    /// at the given priority.
                    /// </summary>
                    static public void DynamicSetter_1(global::Avalonia.Controls.Presenters.ContentPresenter instance, global::Avalonia.Data.BindingPriority priority, global::Avalonia.Data.IBinding binding) { if ((object)binding != null) { global::Avalonia.AvaloniaObjectExtensions.Bind((global::Avalonia.AvaloniaObject)instance, global::Avalonia.Controls.Presenters.ContentPresenter.ContentProperty, binding); } else { instance.SetValue(global::Avalonia.Controls.Presenters.ContentPresenter.ContentProperty, (global::System.Object)binding, priority); } }
                    /// <summary>
                    /// Checks are ordered: an IBinding is bound, a Control is set directly, and
                    /// null is stored as the placement target. Any other type, such as a string,
                    /// throws InvalidCastException instead of being ignored.
                    /// </summary>
                    static public void DynamicSetter_2(global::Avalonia.Controls.Primitives.Popup instance, global::Avalonia.Data.BindingPriority priority, global::System.Object target) { if (target is global::Avalonia.Data.IBinding r0) { global::Avalonia.AvaloniaObjectExtensions.Bind((global::Avalonia.AvaloniaObject)instance, global::Avalonia.Controls.Primitives.Popup.PlacementTargetProperty, r0); } else if (target is global::Avalonia.Controls.Control r1) { instance.SetValue(global::Avalonia.Controls.Primitives.Popup.PlacementTargetProperty, r1, priority); } else { if (target == null) { instance.SetValue(global::Avalonia.Controls.Primitives.Popup.PlacementTargetProperty, (global::Avalonia.Controls.Control)target, priority); } else throw new global::System.InvalidCastException(); } }
                }
            }
        }

        class XamlClosure_131
        {
            public static object Build(global::System.IServiceProvider _)
            {
                var top = new global::Avalonia.Styling.ControlTheme();
                {
                    // pop5, pop6 and pop7 all refer to the same theme object; the setters below
                    // are added to it through pop6.Add.
                    var pop5 = top;
                    pop5.TargetType = typeof(global::Avalonia.Controls.ComboBox);
                    var pop6 = pop5;
                    {
                        var pop7 = pop5;
                        // The base theme is looked up once, at build time, under the ComboBox type
                        // key. If that resource is not a ControlTheme, the cast throws while the
                        // theme is being built.
                        pop7.BasedOn = (global::Avalonia.Styling.ControlTheme)new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension(typeof(global::Avalonia.Controls.ComboBox)).ProvideValue(_);
                    }
                    {
                        var pop8 = new global::Avalonia.Styling.Setter();
                        {
                            var pop9 = pop8;
                            pop9.Property = global::Avalonia.Layout.Layoutable.MinWidthProperty;
                            // A dynamic resource is used rather than a fixed number, so the
                            // minimum width follows later changes to the EventActionItemMinWidth
                            // resource.
                            pop9.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("EventActionItemMinWidth").ProvideValue(_);
                        };
                        pop6.Add(pop8);
                    }
                    {
                        var pop10 = new global::Avalonia.Styling.Setter();
                        {
                            var pop11 = pop10;
                            pop11.Property = global::Avalonia.Layout.Layoutable.MaxWidthProperty;
                            // Paired with the minimum above; if the resources give a maximum
                            // smaller than the minimum, layout resolves the conflict, not this
                            // theme.
                            pop11.Value = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("EventActionItemMaxWidth").ProvideValue(_);
                        };
                        pop6.Add(pop10);
                    }
                    pop6.Add(new global::Avalonia.Styling.Setter()
                    {
                        Property = global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty,
                        Value = global::Avalonia.Layout.HorizontalAlignment.Stretch
                    });
                    // Stretching both the control and its content lets the item template below
                    // fill the full width between the two limits.
                    pop6.Add(new global::Avalonia.Styling.Setter()
                    {
                        Property = global::Avalonia.Controls.ComboBox.HorizontalContentAlignmentProperty,
                        Value = global::Avalonia.Layout.HorizontalAlignment.Stretch
                    });
                    pop6.Add(new global::Avalonia.Styling.Setter()
                    {
                        Property = global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty,
                        Value = global::Avalonia.Layout.VerticalAlignment.Stretch
                    });
                    pop6.Add(new global::Avalonia.Styling.Setter()
                    {
                        // Content is centred vertically even though the control itself stretches
                        // to the height of its slot.
                        Property = global::Avalonia.Controls.ComboBox.VerticalContentAlignmentProperty,
                        Value = global::Avalonia.Layout.VerticalAlignment.Center
                    });
                    pop6.Add(new global::Avalonia.Styling.Setter()
                    {
                        Property = global::Avalonia.Controls.ItemsControl.ItemTemplateProperty,
                        Value = new global::Avalonia.Markup.Xaml.Templates.DataTemplate()
                        {
                            // The template applies only to items that are strings; items of other
                            // types fall back to the default display.
                            DataType = typeof(string),
                            Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>(XamlClosure_132.Build, _)
                        }
                    });
                }
                return top;
            }

            class XamlClosure_132
            {
                public static object Build(global::System.IServiceProvider _)
                {
                    var area = new global::Avalonia.Controls.TextBlock();
                    {
                        var pop0 = area;
                        ((global::System.ComponentModel.ISupportInitialize)pop0).BeginInit();
                        pop0.TextWrapping = global::Avalonia.Media.TextWrapping.NoWrap;
                        // With wrapping off, a long string stays on one line and is cut at a
                        // character boundary with an ellipsis at the width limit.
                        pop0.TextTrimming = global::Avalonia.Media.TextTrimming.CharacterEllipsis;
                        ((global::System.ComponentModel.ISupportInitialize)pop0).EndInit();
                    }
                    return area;
                }
            }
        }

        class XamlClosure_133
        {
            public static object Build(global::System.IServiceProvider _)
            {
                var top = new global::Avalonia.Styling.ControlTheme();
                {
                    var pop1 = top;
                    pop1.TargetType = typeof(global::Customizer.Components.EditableComboBox);
                    {
                        var pop3 = pop1;
                        // No setters are added, so EditableComboBox looks exactly like the theme
                        // stored under the FAComboBox type key. As at the ComboBox theme, that
                        // resource must be a ControlTheme or the cast throws.
                        pop3.BasedOn = (global::Avalonia.Styling.ControlTheme)new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension(typeof(global::FluentAvalonia.UI.Controls.FAComboBox)).ProvideValue(_);
                    }
                }
                return top;
            }
        }
    }
}
