/*
 * Builds a control theme for FluentAvalonia's TabViewItem. It inherits the theme already
 * registered under that type, swaps in a new control template and restyles the selected state. The
 * service provider passed to Build resolves every static and dynamic resource. While the item is
 * selected, two named parts inside its template change: a Path is shown and filled, and a Border
 * takes its margin, border, padding and background from resources.
 */
namespace CompiledAvaloniaXaml {
    using System;
    using Avalonia.Markup.Xaml.MarkupExtensions;
    using Avalonia.Styling;

    public partial class os {
        private partial class XamlClosure_108 {
            public static object Build(IServiceProvider param) {
                ControlTheme controlTheme = new ControlTheme();
                // The resource keyed by the TabViewItem type is looked up once, at build time; the
                // cast throws if that key holds anything other than a ControlTheme.
                controlTheme.BasedOn = (ControlTheme)new StaticResourceExtension(typeof(FluentAvalonia.UI.Controls.TabViewItem)).ProvideValue(param);
                controlTheme.TargetType = typeof(FluentAvalonia.UI.Controls.TabViewItem);

                Avalonia.Markup.Xaml.Templates.ControlTemplate controlTemplate = new Avalonia.Markup.Xaml.Templates.ControlTemplate();
                // The factory defers creating the template's visual tree until the template is
                // applied, so each templated item gets its own tree from XamlClosure_109.Build.
                controlTemplate.Content = Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Avalonia.Controls.Control>(
                    new Func<IServiceProvider, object>(XamlClosure_109.Build), param);
                controlTheme.Add(new Setter() {
                    Property = Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty,
                    Value = controlTemplate});

                Style selectedStyle = new Style();
                // Nesting(null) stands for the themed control itself, so this matches a
                // TabViewItem carrying the ":selected" pseudoclass.
                selectedStyle.Selector = Selectors.Class(Selectors.Nesting(null), ":selected");

                Style pathStyle = new Style();
                // Template(...) restricts the match to parts inside the control's own template
                // named SelectedBackgroundPath, not Paths in its content.
                pathStyle.Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Nesting(null)), typeof(Avalonia.Controls.Shapes.Path)), "SelectedBackgroundPath");
                pathStyle.Add(new Setter() {
                    Property = Avalonia.Visual.IsVisibleProperty,
                    Value = true});
                // Dynamic resources follow resource changes at runtime; the same key fills the
                // Path and the Border background below, keeping them in step.
                pathStyle.Add(new Setter() {
                    Property = Avalonia.Controls.Shapes.Shape.FillProperty,
                    Value = new DynamicResourceExtension("TabViewItemHeaderBackgroundSelected").ProvideValue(param)});
                selectedStyle.Add(pathStyle);

                Style borderStyle = new Style();
                borderStyle.Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Nesting(null)), typeof(Avalonia.Controls.Border)), "TabContainerBorder");
                borderStyle.Add(new Setter() {
                    Property = Avalonia.Layout.Layoutable.MarginProperty,
                    Value = new DynamicResourceExtension("TabViewSelectedItemHeaderMargin").ProvideValue(param)});
                borderStyle.Add(new Setter() {
                    Property = Avalonia.Controls.Border.BorderBrushProperty,
                    Value = new DynamicResourceExtension("TabViewSelectedItemBorderBrush").ProvideValue(param)});
                borderStyle.Add(new Setter() {
                    Property = Avalonia.Controls.Border.BorderThicknessProperty,
                    Value = new DynamicResourceExtension("TabViewSelectedItemBorderThickness").ProvideValue(param)});
                borderStyle.Add(new Setter() {
                    Property = Avalonia.Controls.Decorator.PaddingProperty,
                    Value = new DynamicResourceExtension("TabViewSelectedItemHeaderPadding").ProvideValue(param)});
                borderStyle.Add(new Setter() {
                    Property = Avalonia.Controls.Border.BackgroundProperty,
                    Value = new DynamicResourceExtension("TabViewItemHeaderBackgroundSelected").ProvideValue(param)});
                selectedStyle.Add(borderStyle);

                controlTheme.Add(selectedStyle);
                return controlTheme;
            }
        }
    }
}
