/*
 * Builds Avalonia UI objects for a styles resource: two panels with fixed spacing, a control theme
 * and template for DataValidationErrors, and a ComboBox theme layered on an existing one. Each
 * public builder takes an IServiceProvider and returns a new object. The DataValidationErrors
 * template builder runs once for each control the theme's template is applied to, and it registers
 * its named parts in the name scope it is given. Every object is built between BeginInit and
 * EndInit, so its properties and children are set before initialization completes.
 */
#nullable enable
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Styling;
using FluentAvalonia.UI.Controls.Primitives;

namespace CompiledAvaloniaXaml
{
    public partial class os
    {
        public static object BuildSpacedStackPanel(IServiceProvider serviceProvider)
        {
            var panel = new StackPanel();
            panel.BeginInit();
            // Setting Spacing at BindingPriority.Template lets a style or local value on the panel
            // replace the 2-unit gap.
            panel.SetValue(StackPanel.SpacingProperty, 2d, BindingPriority.Template);
            panel.EndInit();

            return panel;
        }

        public static object BuildTaskDialogButtonsPanel(IServiceProvider serviceProvider)
        {
            var panel = new TaskDialogButtonsPanel();
            panel.BeginInit();
            // Unlike the panel above, Spacing here is a plain local value.
            panel.Spacing = 8d;
            panel.EndInit();

            return panel;
        }

        public static object BuildDataValidationErrorsTheme(IServiceProvider serviceProvider)
        {
            var theme = new ControlTheme();
            theme.TargetType = typeof(DataValidationErrors);

            // The FuncControlTemplate runs BuildDataValidationErrorsTemplate again for each
            // control it is applied to, so no two controls share one visual tree.
            theme.Setters.Add(new Setter
            {
                Property = TemplatedControl.TemplateProperty,
                Value = new FuncControlTemplate<DataValidationErrors>(BuildDataValidationErrorsTemplate)
            });
            theme.Setters.Add(new Setter
            {
                Property = DataValidationErrors.ErrorTemplateProperty,
                Value = new DataTemplate()
            });

            return theme;
        }

        /// <summary>
        /// Lays out the error display docked at the bottom and the content presenter filling the
        /// rest; LastChildFill makes the presenter, added last, take the remaining space, so the
        /// two children must stay in this order.
        /// </summary>
        private static Control BuildDataValidationErrorsTemplate(DataValidationErrors owner, INameScope scope)
        {
            var dockPanel = new DockPanel();
            dockPanel.BeginInit();
            dockPanel.SetValue(DockPanel.LastChildFillProperty, true, BindingPriority.Template);

            var inlineErrors = new ContentControl();
            inlineErrors.BeginInit();
            dockPanel.Children.Add(inlineErrors);
            inlineErrors.Name = "InlineDataValidationContentControl";
            // The name given to Register must match Name so lookups by name in the template scope
            // find this control.
            scope.Register("InlineDataValidationContentControl", inlineErrors);
            inlineErrors.SetValue(Layoutable.MarginProperty, new Thickness(0d, 0d, 0d, 0d), BindingPriority.Template);
            // The compiled path reads DataValidationErrors.Errors from this control's DataContext,
            // which the binding below sets to the Owner, so the content is the owner's error list.
            AvaloniaObjectExtensions.Bind(inlineErrors, ContentControl.ContentProperty,
                new CompiledBindingExtension(new CompiledBindingPathBuilder()
                    .Property(DataValidationErrors.ErrorsProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor)
                    .Build()));
            AvaloniaObjectExtensions.Bind(inlineErrors, ContentControl.ContentTemplateProperty, new TemplateBinding(DataValidationErrors.ErrorTemplateProperty));
            AvaloniaObjectExtensions.Bind(inlineErrors, StyledElement.DataContextProperty, new TemplateBinding(DataValidationErrors.OwnerProperty));
            inlineErrors.SetValue(DockPanel.DockProperty, Dock.Bottom, BindingPriority.Template);
            // Hidden at template priority, so a style can make the error list visible without a
            // local value blocking it.
            inlineErrors.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);
            inlineErrors.EndInit();

            var contentPresenter = new ContentPresenter();
            contentPresenter.BeginInit();
            dockPanel.Children.Add(contentPresenter);
            contentPresenter.Name = "PART_ContentPresenter";
            scope.Register("PART_ContentPresenter", contentPresenter);
            // Each TemplateBinding copies a property of the templated control onto the presenter,
            // so padding, background, border, content and corner radius set on the control appear
            // here.
            AvaloniaObjectExtensions.Bind(contentPresenter, ContentPresenter.PaddingProperty, new TemplateBinding(TemplatedControl.PaddingProperty));
            AvaloniaObjectExtensions.Bind(contentPresenter, ContentPresenter.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty));
            AvaloniaObjectExtensions.Bind(contentPresenter, ContentPresenter.BorderThicknessProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty));
            AvaloniaObjectExtensions.Bind(contentPresenter, ContentPresenter.ContentProperty, new TemplateBinding(ContentControl.ContentProperty));
            AvaloniaObjectExtensions.Bind(contentPresenter, ContentPresenter.ContentTemplateProperty, new TemplateBinding(ContentControl.ContentTemplateProperty));
            AvaloniaObjectExtensions.Bind(contentPresenter, ContentPresenter.CornerRadiusProperty, new TemplateBinding(TemplatedControl.CornerRadiusProperty));
            contentPresenter.EndInit();

            dockPanel.EndInit();

            return dockPanel;
        }

        public static object BuildComboBoxTheme(IServiceProvider serviceProvider)
        {
            var theme = new ControlTheme();
            theme.TargetType = typeof(ComboBox);
            // BasedOn resolves the resource keyed by the ComboBox type through the service
            // provider when the theme is built, so the theme keeps that theme's setters and
            // replaces only Template.
            theme.BasedOn = (ControlTheme?)new StaticResourceExtension(typeof(ComboBox)).ProvideValue(serviceProvider);

            theme.Setters.Add(new Setter
            {
                Property = TemplatedControl.TemplateProperty,
                Value = new FuncControlTemplate<ComboBox>(BuildComboBoxTemplate)
            });

            return theme;
        }
    }
}
