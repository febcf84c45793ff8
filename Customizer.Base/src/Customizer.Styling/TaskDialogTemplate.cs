/*
 * Builds, in code, the visual tree a TaskDialog uses as its control template: a root panel holding
 * a bordered grid with a header, a sub header, scrolling content and a button row. Create wraps
 * Build in a FuncControlTemplate, so a fresh tree is built each time the template is applied.
 * Build registers every named part in the supplied name scope. Values come from three sources:
 * template bindings to the dialog's own properties, dynamic resources that follow resource
 * changes, and SetStaticResource, which reads a resource from the dialog once and throws if it is
 * missing. Most optional parts start hidden.
 */
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Styling;
using Customizer.Extensions;
using FluentAvalonia.UI.Controls;

namespace Customizer.Styling;

/// <summary>
/// Control template for the FluentAvalonia TaskDialog, using the custom
/// min/max width properties from TaskDialogExtensions.
/// </summary>
public static partial class TaskDialogTemplate
{
    /// <summary>
    /// Returns a new template object on each call; that template calls Build once for each dialog
    /// it is applied to, passing in that dialog and its name scope.
    /// </summary>
    public static FuncControlTemplate<TaskDialog> Create() =>
        new FuncControlTemplate<TaskDialog>(Build);

    /// <summary>
    /// Builds the tree from the top down. Each part gets a Name and is registered in scope under
    /// the same string, so it can be found by name once the template is applied. Values are set at
    /// Template priority, so local values and style triggers on a part override them, but plain
    /// style setters do not.
    /// </summary>
    private static Control Build(TaskDialog dialog, INameScope scope)
    {
        var layoutRoot = new Panel { Name = "LayoutRoot" };
        scope.Register("LayoutRoot", layoutRoot);
        // A null background gives the root panel no fill, so the ContentRoot border is what paints
        // the dialog surface.
        layoutRoot.SetValue(Panel.BackgroundProperty, null, BindingPriority.Template);

        var contentRoot = new FABorder();
        layoutRoot.Children.Add(contentRoot);
        // The border takes its fill from the dialog's own Background, so setting Background on the
        // dialog recolours the whole surface.
        contentRoot[!FABorder.BackgroundProperty] = new TemplateBinding(TemplatedControl.BackgroundProperty);
        // Width limits come from the attached properties in TaskDialogExtensions, read from the
        // dialog. With the defaults, content that asks for 1200 units is capped at 1024, and a
        // nearly empty dialog still spans 585.
        contentRoot[!Layoutable.MinWidthProperty] = new TemplateBinding(TaskDialogExtensions.DialogMinWidthProperty);
        contentRoot[!Layoutable.MaxWidthProperty] = new TemplateBinding(TaskDialogExtensions.DialogMaxWidthProperty);
        // Height limits are dynamic resources, so they follow resource changes without rebuilding
        // the template; unlike the widths, they are not set per dialog.
        contentRoot[!Layoutable.MinHeightProperty] = new DynamicResourceExtension("TaskDialogMinHeight");
        contentRoot[!Layoutable.MaxHeightProperty] = new DynamicResourceExtension("TaskDialogMaxHeight");
        contentRoot.Name = "ContentRoot";
        scope.Register("ContentRoot", contentRoot);
        contentRoot.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch, BindingPriority.Template);
        contentRoot.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Stretch, BindingPriority.Template);

        var grid = new Grid();
        contentRoot.Child = grid;
        // Rows are 0 header, 1 sub header, 2 scrolling content taking the remaining height, and 3
        // button area.
        grid.RowDefinitions = new RowDefinitions("Auto,Auto,*,Auto");

        // Header
        var headerHost = new Panel();
        grid.Children.Add(headerHost);
        headerHost.SetValue(Grid.RowProperty, 0, BindingPriority.Template);
        headerHost.Name = "HeaderHost";
        scope.Register("HeaderHost", headerHost);
        headerHost[!Panel.BackgroundProperty] = new TemplateBinding(TaskDialog.HeaderBackgroundProperty);
        // The header starts hidden at Template priority, as do the icon, the header and sub header
        // texts, the progress bar, the commands, the details panel, its button and the footer
        // below.
        headerHost.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);

        var iconHost = new Viewbox { Name = "IconHost" };
        headerHost.Children.Add(iconHost);
        scope.Register("IconHost", iconHost);
        // The same key sizes both axes, so the icon box is square; SetStaticResource throws
        // KeyNotFoundException if the key cannot be resolved from the dialog.
        SetStaticResource(iconHost, Layoutable.WidthProperty, dialog, "TaskDialogIconSize");
        SetStaticResource(iconHost, Layoutable.HeightProperty, dialog, "TaskDialogIconSize");
        iconHost.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
        iconHost.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left, BindingPriority.Template);
        iconHost[!Layoutable.MarginProperty] = new DynamicResourceExtension("TaskDialogIconMargin");
        iconHost.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);

        // The Viewbox scales this icon element to fill the square icon box, whatever the icon's
        // natural size.
        var iconElement = new IconSourceElement();
        iconHost.Child = iconElement;
        iconElement[!IconSourceElement.IconSourceProperty] = new TemplateBinding(TaskDialog.IconSourceProperty);
        iconElement.Name = "IconElement";
        scope.Register("IconElement", iconElement);

        var headerText = new TextBlock();
        headerHost.Children.Add(headerText);
        headerText[!TextBlock.TextProperty] = new TemplateBinding(TaskDialog.HeaderProperty);
        headerText.SetValue(TextBlock.TextWrappingProperty, TextWrapping.Wrap, BindingPriority.Template);
        headerText[!TextBlock.FontSizeProperty] = new DynamicResourceExtension("TaskDialogHeaderFontSize");
        SetStaticResource(headerText, TextBlock.FontWeightProperty, dialog, "TaskDialogHeaderFontWeight");
        headerText.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
        headerText.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left, BindingPriority.Template);
        headerText[!Layoutable.MarginProperty] = new DynamicResourceExtension("TaskDialogHeaderPadding");
        headerText.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);
        headerText.Name = "HeaderText";
        scope.Register("HeaderText", headerText);

        // Sub header
        var subHeaderText = new TextBlock { Name = "SubHeaderText" };
        grid.Children.Add(subHeaderText);
        scope.Register("SubHeaderText", subHeaderText);
        subHeaderText[!TextBlock.TextProperty] = new TemplateBinding(TaskDialog.SubHeaderProperty);
        SetStaticResource(subHeaderText, TextBlock.FontWeightProperty, dialog, "TaskDialogSubHeaderFontWeight");
        subHeaderText.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left, BindingPriority.Template);
        subHeaderText.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
        subHeaderText.SetValue(TextBlock.TextWrappingProperty, TextWrapping.Wrap, BindingPriority.Template);
        SetStaticResource(subHeaderText, TextBlock.FontSizeProperty, dialog, "TaskDialogSubHeaderFontSize");
        subHeaderText[!Layoutable.MarginProperty] = new DynamicResourceExtension("TaskDialogSubHeaderPadding");
        subHeaderText.SetValue(Grid.RowProperty, 1, BindingPriority.Template);
        subHeaderText.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);

        // Content area
        var scrollViewer = new ScrollViewer();
        grid.Children.Add(scrollViewer);
        // Disabling horizontal scrolling makes content measure at the viewport width, which is
        // what lets the text wrapping below take effect. A vertical scroll bar appears only when
        // content is taller than the space left under ContentRoot's maximum height.
        scrollViewer.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled, BindingPriority.Template);
        scrollViewer.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Auto, BindingPriority.Template);
        scrollViewer.SetValue(Grid.RowProperty, 2, BindingPriority.Template);
        SetStaticResource(scrollViewer, Layoutable.MarginProperty, dialog, "TaskDialogContentMargin");

        var contentStack = new StackPanel();
        scrollViewer.Content = contentStack;
        // There are 18 units of space between the content, progress bar, commands list and details
        // panel.
        contentStack.SetValue(StackPanel.SpacingProperty, 18d, BindingPriority.Template);

        var contentPresenter = new ContentPresenter { Name = "ContentPresenter" };
        contentStack.Children.Add(contentPresenter);
        scope.Register("ContentPresenter", contentPresenter);
        // Content and ContentTemplate are passed through from the dialog, so whatever the dialog
        // holds is shown here.
        contentPresenter[!ContentPresenter.ContentProperty] = new TemplateBinding(ContentControl.ContentProperty);
        contentPresenter[!ContentPresenter.ContentTemplateProperty] = new TemplateBinding(ContentControl.ContentTemplateProperty);
        contentPresenter.SetValue(ContentPresenter.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch, BindingPriority.Template);
        contentPresenter.SetValue(ContentPresenter.VerticalContentAlignmentProperty, VerticalAlignment.Stretch, BindingPriority.Template);
        contentPresenter.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch, BindingPriority.Template);
        contentPresenter.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Stretch, BindingPriority.Template);
        contentPresenter.SetValue(Grid.RowProperty, 2, BindingPriority.Template);
        // Every TextBlock inside the presented content wraps by default, since long lines would
        // otherwise be cut off with no horizontal scroll.
        contentPresenter.Styles.Add(new Style(x => x.OfType<TextBlock>())
        {
            Setters = { new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap) }
        });

        var progressBar = new ProgressBar { Name = "ProgressBar" };
        contentStack.Children.Add(progressBar);
        scope.Register("ProgressBar", progressBar);
        progressBar.SetValue(Grid.RowProperty, 3, BindingPriority.Template);
        progressBar.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);

        var commandsHost = new ItemsControl { Name = "CommandsHost" };
        contentStack.Children.Add(commandsHost);
        scope.Register("CommandsHost", commandsHost);
        commandsHost.SetValue(Grid.RowProperty, 4, BindingPriority.Template);
        commandsHost.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);
        // FuncTemplate calls CreateCommandsPanel to build a new items panel for the commands list.
        commandsHost.SetValue(ItemsControl.ItemsPanelProperty, new FuncTemplate<Panel>(CreateCommandsPanel), BindingPriority.Template);

        var moreDetailsPanel = new StackPanel { Name = "MoreDetailsPanel" };
        contentStack.Children.Add(moreDetailsPanel);
        scope.Register("MoreDetailsPanel", moreDetailsPanel);
        moreDetailsPanel.SetValue(Grid.RowProperty, 5, BindingPriority.Template);
        moreDetailsPanel.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);

        var moreDetailsButton = new Button();
        moreDetailsPanel.Children.Add(moreDetailsButton);
        // This class lets style selectors target this button alone.
        moreDetailsButton.Classes.Add("TaskDialog_MoreDetails");
        // The theme and the caption are resolved once, when the tree is built, so a later change
        // to these resources does not reach an existing dialog.
        SetStaticResource(moreDetailsButton, StyledElement.ThemeProperty, dialog, "TaskDialogMoreDetailsButton");
        SetStaticResource(moreDetailsButton, ContentControl.ContentProperty, dialog, "TaskDialogFooterButtonNormalText");
        moreDetailsButton.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);
        moreDetailsButton.Name = "MoreDetailsButton";
        scope.Register("MoreDetailsButton", moreDetailsButton);

        // The footer sits below the more-details button in the same panel, top-aligned so it does
        // not stretch vertically.
        var footerHost = new ContentPresenter { Name = "FooterHost" };
        moreDetailsPanel.Children.Add(footerHost);
        scope.Register("FooterHost", footerHost);
        footerHost.SetValue(ContentPresenter.VerticalContentAlignmentProperty, VerticalAlignment.Top, BindingPriority.Template);
        footerHost.SetValue(ContentPresenter.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch, BindingPriority.Template);
        footerHost.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Top, BindingPriority.Template);
        footerHost.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch, BindingPriority.Template);
        // Footer content and its template are bound to the dialog's Footer and FooterTemplate
        // properties.
        footerHost[!ContentPresenter.ContentProperty] = new TemplateBinding(TaskDialog.FooterProperty);
        footerHost[!ContentPresenter.ContentTemplateProperty] = new TemplateBinding(TaskDialog.FooterTemplateProperty);
        footerHost.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);

        // Buttons
        var buttonBorder = new Border();
        grid.Children.Add(buttonBorder);
        SetStaticResource(buttonBorder, Decorator.PaddingProperty, dialog, "TaskDialogButtonHostMargin");
        buttonBorder.SetValue(Grid.RowProperty, 3, BindingPriority.Template);
        // The button area background is a dynamic resource, so it follows resource changes, while
        // its padding was fixed at build time.
        buttonBorder[!Border.BackgroundProperty] = new DynamicResourceExtension("TaskDialogButtonAreaBackground");
        buttonBorder.Name = "ButtonBorder";
        scope.Register("ButtonBorder", buttonBorder);

        var buttonsHost = new ItemsControl { Name = "ButtonsHost" };
        buttonBorder.Child = buttonsHost;
        scope.Register("ButtonsHost", buttonsHost);
        // Continue lets Tab move through the buttons and then out of the host, instead of cycling
        // among them.
        buttonsHost.SetValue(KeyboardNavigation.TabNavigationProperty, KeyboardNavigationMode.Continue, BindingPriority.Template);
        // FuncTemplate calls CreateButtonsPanel to build the panel that lays out the dialog
        // buttons.
        buttonsHost.SetValue(ItemsControl.ItemsPanelProperty, new FuncTemplate<Panel>(CreateButtonsPanel), BindingPriority.Template);

        // The layout root is the single root element of the template.
        return layoutRoot;
    }

    /// <summary>
    /// Looks up the key through the dialog's resource lookup and writes the result at Template
    /// priority. Throwing instead of writing null makes a missing resource fail while the template
    /// is being built, rather than leaving the property silently unset.
    /// </summary>
    private static void SetStaticResource(AvaloniaObject target, AvaloniaProperty property, IResourceHost host, string key)
    {
        if (!host.TryFindResource(key, out var value))
            throw new KeyNotFoundException($"Static resource '{key}' not found.");

        target.SetValue(property, value, BindingPriority.Template);
    }
}
