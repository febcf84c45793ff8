/*
 * Builds the visual tree for a split view template and returns its root grid. The grid's first
 * column width follows the pane column length from the templated parent's template settings, and
 * the second column takes the remaining width. A clipped, left-aligned border holds the pane
 * presenter and a one-unit-wide edge rectangle. A content panel holds the content presenter and a
 * hidden transparent rectangle. Named parts go into the INameScope taken from the service
 * provider, and DynamicSetters_95 and DynamicSetters_96 route values to properties as bindings or
 * direct assignments.
 */
using System;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using Avalonia.Media.Immutable;

namespace CompiledAvaloniaXaml
{
    public partial class os
    {
        private partial class XamlClosure_93
        {
            private class XamlClosure_94
            {
                public static object Build(IServiceProvider serviceProvider)
                {
                    // The provider must supply an INameScope: if it does not, nameScope is null
                    // and the first Register call throws NullReferenceException.
                    var nameScope = serviceProvider?.GetService(typeof(INameScope)) as INameScope;

                    var container = new Grid { Name = "Container" };
                    nameScope.Register("Container", container);
                    AvaloniaObjectExtensions.Bind(container, Panel.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty));

                    var paneColumn = new ColumnDefinition();
                    // The binding walks from the column itself to TemplatedParent, then
                    // TemplateSettings, then PaneColumnGridLength, so the pane column resizes
                    // whenever the split view recalculates that length.
                    paneColumn.Bind(ColumnDefinition.WidthProperty, new CompiledBindingExtension
                    {
                        Path = new CompiledBindingPathBuilder()
                            .Self()
                            .Property(StyledElement.TemplatedParentProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor)
                            .Property(SplitView.TemplateSettingsProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor)
                            .Property(SplitViewTemplateSettings.PaneColumnGridLengthProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor)
                            .Build()
                    }, container);
                    container.ColumnDefinitions.Add(paneColumn);

                    var contentColumn = new ColumnDefinition();
                    // A one-star width gives this column all space left after the pane column;
                    // Template priority lets styles or local values override it.
                    contentColumn.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Star), BindingPriority.Template);
                    container.ColumnDefinitions.Add(contentColumn);

                    var borderRoot = new Border();
                    // Neither child of the grid sets a column here, so both sit in column 0 and
                    // overlap.
                    container.Children.Add(borderRoot);
                    AvaloniaObjectExtensions.Bind(borderRoot, Border.CornerRadiusProperty, new DynamicResourceExtension("CustomSplitViewMinimalContentGridCornerRadius"));
                    // ZIndex 100 draws the pane border above ContentRoot, which keeps the default
                    // ZIndex, wherever the two overlap.
                    borderRoot.SetValue(Visual.ZIndexProperty, 100, BindingPriority.Template);
                    borderRoot.Name = "PART_BorderRoot";
                    nameScope.Register("PART_BorderRoot", borderRoot);
                    // Clipping keeps pane content inside the border's bounds and rounded corners.
                    borderRoot.SetValue(Visual.ClipToBoundsProperty, true, BindingPriority.Template);
                    // With left alignment the border takes its content's width instead of
                    // stretching across the cell.
                    borderRoot.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left, BindingPriority.Template);

                    var paneRoot = new Panel();
                    borderRoot.Child = paneRoot;
                    AvaloniaObjectExtensions.Bind(paneRoot, Panel.BackgroundProperty, new TemplateBinding(SplitView.PaneBackgroundProperty));
                    paneRoot.SetValue(Visual.ZIndexProperty, 100, BindingPriority.Template);
                    paneRoot.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch, BindingPriority.Template);

                    var panePresenter = new ContentPresenter();
                    paneRoot.Children.Add(panePresenter);
                    panePresenter.Name = "PART_PanePresenter";
                    nameScope.Register("PART_PanePresenter", panePresenter);
                    // Because a TemplateBinding is never null, this call always takes the Bind
                    // branch and links Content to the split view's Pane.
                    DynamicSetters_95.DynamicSetter_1(panePresenter, BindingPriority.Template, new TemplateBinding(SplitView.PaneProperty));
                    AvaloniaObjectExtensions.Bind(panePresenter, ContentPresenter.ContentTemplateProperty, new TemplateBinding(SplitView.PaneTemplateProperty));

                    var paneBorder = new Rectangle();
                    paneRoot.Children.Add(paneBorder);
                    paneBorder.Name = "HCPaneBorder";
                    nameScope.Register("HCPaneBorder", paneBorder);
                    AvaloniaObjectExtensions.Bind(paneBorder, Shape.FillProperty, new DynamicResourceExtension("SystemControlForegroundTransparentBrush"));
                    // The one-unit-wide rectangle, aligned right, draws a thin edge on the pane's
                    // right side using the resource brush.
                    paneBorder.SetValue(Layoutable.WidthProperty, 1d, BindingPriority.Template);
                    paneBorder.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Right, BindingPriority.Template);

                    var contentRoot = new Panel();
                    container.Children.Add(contentRoot);
                    contentRoot.Name = "ContentRoot";
                    nameScope.Register("ContentRoot", contentRoot);

                    var contentPresenter = new ContentPresenter();
                    contentRoot.Children.Add(contentPresenter);
                    contentPresenter.Name = "PART_ContentPresenter";
                    nameScope.Register("PART_ContentPresenter", contentPresenter);
                    DynamicSetters_95.DynamicSetter_1(contentPresenter, BindingPriority.Template, new TemplateBinding(ContentControl.ContentProperty));
                    AvaloniaObjectExtensions.Bind(contentPresenter, ContentPresenter.ContentTemplateProperty, new TemplateBinding(ContentControl.ContentTemplateProperty));

                    var lightDismissLayer = new Rectangle();
                    contentRoot.Children.Add(lightDismissLayer);
                    lightDismissLayer.Name = "LightDismissLayer";
                    nameScope.Register("LightDismissLayer", lightDismissLayer);
                    // The colour 0x00FFFFFF has zero alpha, so the rectangle paints nothing
                    // visible while still having a non-null fill.
                    lightDismissLayer.SetValue(Shape.FillProperty, new ImmutableSolidColorBrush(0x00FFFFFF), BindingPriority.Template);
                    // The layer starts hidden; it appears only if something later sets IsVisible
                    // to true.
                    lightDismissLayer.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);

                    return container;
                }

                private class DynamicSetters_95
                {
                    /// <summary>
                    /// A non-null binding is attached with Bind and the method returns. Only a null
                    /// binding reaches SetValue, which stores null as Content at the given
                    /// priority.
                    /// </summary>
                    public static void DynamicSetter_1(ContentPresenter presenter, BindingPriority priority, IBinding binding)
                    {
                        if (binding != null)
                        {
                            AvaloniaObjectExtensions.Bind(presenter, ContentPresenter.ContentProperty, binding);
                            return;
                        }

                        presenter.SetValue(ContentPresenter.ContentProperty, binding, priority);
                    }
                }
            }

            private class DynamicSetters_96
            {
                /// <summary>
                /// The value is dispatched on its runtime type. UnsetValueType clears Duration so
                /// it falls back to its default. An IBinding is attached as a binding. A TimeSpan
                /// is assigned directly, so TimeSpan.FromMilliseconds(200) sets Duration to 0.2 s.
                /// Null throws NullReferenceException, and any other type throws
                /// InvalidCastException.
                /// </summary>
                public static void DynamicSetter_1(TransitionBase instance, object value)
                {
                    if (value is UnsetValueType)
                    {
                        instance.ClearValue(TransitionBase.DurationProperty);
                        return;
                    }
                    else if (value is IBinding binding)
                    {
                        AvaloniaObjectExtensions.Bind(instance, TransitionBase.DurationProperty, binding);
                        return;
                    }
                    else if (value is TimeSpan typedValue)
                    {
                        instance.Duration = typedValue;
                        return;
                    }
                    else if (value is null)
                    {
                        throw new NullReferenceException();
                    }
                    else
                    {
                        throw new InvalidCastException();
                    }
                }
            }
        }
    }
}
