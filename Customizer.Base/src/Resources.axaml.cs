/*
 * Builds a ControlTheme for BreadcrumbItem that sets its font, colours, corner radius, padding and
 * content alignment from theme resources, and makes it a tab stop. The template content is
 * produced lazily by XamlClosure_98.Build, which receives the same service provider. Nested styles
 * then adjust the template parts by position and state: the chevron is mirrored in right-to-left
 * layouts and hidden on the first item, while the last item cannot take focus and stays fully
 * opaque. Other items dim when disabled and react to pointer hover and press.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media;
using Avalonia.Media.Transformation;
using Avalonia.Styling;
using Customizer.Models;
using FluentAvalonia.UI.Controls;

namespace CompiledAvaloniaXaml
{
    public partial class os
    {
        private partial class XamlClosure_97
        {
            public static object Build(IServiceProvider serviceProvider)
            {
                // The theme returned at the end is built fresh on each call, so no instance is
                // shared between callers.
                var theme = new ControlTheme { TargetType = typeof(BreadcrumbItem) };

                // DynamicResourceExtension looks these keys up at runtime, so the values follow
                // theme or resource changes without rebuilding the theme.
                theme.Add(new Setter(TemplatedControl.FontFamilyProperty, new DynamicResourceExtension("ContentControlThemeFontFamily")));
                theme.Add(new Setter(TemplatedControl.BackgroundProperty, new DynamicResourceExtension("ListViewItemBackground")));
                theme.Add(new Setter(TemplatedControl.CornerRadiusProperty, new DynamicResourceExtension("ControlCornerRadius")));
                theme.Add(new Setter(TemplatedControl.ForegroundProperty, new DynamicResourceExtension("ListViewItemForeground")));
                theme.Add(new Setter(TemplatedControl.PaddingProperty, new Thickness(0d, 3d, 0d, 3d)));
                theme.Add(new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch));
                theme.Add(new Setter(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center));
                theme.Add(new Setter(KeyboardNavigation.IsTabStopProperty, true));
                // DeferredTransformationFactoryV2 wraps the builder, so the visual tree is created
                // only when the template is applied, not when the theme is built.
                theme.Add(new Setter(TemplatedControl.TemplateProperty, new ControlTemplate
                {
                    Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(XamlClosure_98.Build, serviceProvider)
                }));

                // Only the glyph of the chevron named PART_ChevronTextBlock is replaced under
                // right-to-left flow, so the chevron points the other way.
                var rightToLeft = new Style(x => x.Nesting().PropertyEquals(Visual.FlowDirectionProperty, FlowDirection.RightToLeft));
                var rightToLeftChevron = new Style(x => x.Nesting().Template().OfType<FontIcon>().Name("PART_ChevronTextBlock"));
                rightToLeftChevron.Add(new Setter(FontIcon.GlyphProperty, new DynamicResourceExtension("BreadcrumbBarChevronRightToLeft")));
                rightToLeft.Add(rightToLeftChevron);
                theme.Add(rightToLeft);

                // NthLastChild(0, 1) uses step 0 and offset 1, so it matches only position 1
                // counted from the end, which is the last item.
                var lastChild = new Style(x => x.Nesting().NthLastChild(0, 1));
                lastChild.Add(new Setter(InputElement.FocusableProperty, false));
                var lastChildPresenter = new Style(x => x.Nesting().Template().OfType<ContentPresenter>().Name("PART_ContentPresenter"));
                lastChildPresenter.Add(new Setter(Visual.OpacityProperty, 1d));
                lastChild.Add(lastChildPresenter);
                theme.Add(lastChild);

                // NthChild(0, 1) matches only the first item, which has no earlier item to
                // separate from, so its chevron is hidden.
                var firstChild = new Style(x => x.Nesting().NthChild(0, 1));
                var firstChildChevron = new Style(x => x.Nesting().Template().OfType<FontIcon>().Name("PART_ChevronTextBlock"));
                firstChildChevron.Add(new Setter(Visual.IsVisibleProperty, false));
                firstChild.Add(firstChildChevron);
                theme.Add(firstChild);

                // Excluding the last item keeps it at the opacity of 1 set above even while it is
                // disabled.
                var disabled = new Style(x => x.Nesting().Not(y => y.NthLastChild(0, 1)).Class(":disabled").Template().OfType<ContentPresenter>().Name("PART_ContentPresenter"));
                disabled.Add(new Setter(Visual.OpacityProperty, 0.5d));
                theme.Add(disabled);

                // Hover effects apply only to items other than the last one.
                var pointerOver = new Style(x => x.Nesting().Class(":pointerover").Not(y => y.NthLastChild(0, 1)));
                var pointerOverPresenter = new Style(x => x.Nesting().Template().OfType<ContentPresenter>().Name("PART_ContentPresenter"));
                pointerOverPresenter.Add(new Setter(Visual.OpacityProperty, 1d));
                pointerOver.Add(pointerOverPresenter);
                var selectionIndicator = new Style(x => x.Nesting().Template().OfType<Border>().Name("PART_SelectionIndicator"));
                // The scaleX(1) transform stretches the selection indicator border to full width
                // while the pointer is over the item.
                selectionIndicator.Add(new Setter(Visual.RenderTransformProperty, TransformOperations.Parse("scaleX(1)")));
                pointerOver.Add(selectionIndicator);
                // The pressed style is added after the hover presenter style, so where both match,
                // its opacity of 0.7 takes precedence over 1.
                var pressedPresenter = new Style(x => x.Nesting().Class(":pressed").Template().OfType<ContentPresenter>().Name("PART_ContentPresenter"));
                pressedPresenter.Add(new Setter(Visual.OpacityProperty, 0.7d));
                pointerOver.Add(pressedPresenter);
                theme.Add(pointerOver);

                return theme;
            }
        }
    }
}
