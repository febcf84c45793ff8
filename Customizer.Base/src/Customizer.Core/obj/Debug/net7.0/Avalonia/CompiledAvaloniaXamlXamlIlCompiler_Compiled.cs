/*
 * Builds a task dialog's visual tree in code: a Panel root holds an FABorder, which holds a
 * four-row Grid with a header, a sub header, a scrolling body and a button bar. Each container is
 * created, begun with BeginInit, attached to its parent and pushed onto the context's parent stack
 * while its children are built, then popped and finished with EndInit, so init calls and push/pop
 * calls nest like the tree itself. Values come from template bindings to the templated control,
 * dynamic resource bindings, or static resources resolved once during the build. Most parts start
 * hidden and all are registered by name in the context's name scope.
 */
using System;
using System.ComponentModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media;
using Avalonia.Styling;
using Customizer.Extensions;
using FA = FluentAvalonia.UI.Controls;

namespace CompiledAvaloniaXaml
{
    public partial class os
    {
        private partial class XamlClosure_115
        {
            private partial class XamlClosure_116
            {
                /// <summary>
                /// Returns the root Panel once all twelve pushes onto the parent stack have been
                /// matched by pops. The provider may be null, which the null-conditional check
                /// below allows.
                /// </summary>
                public static object Build(IServiceProvider serviceProvider)
                {
                    // Every helper and step below shares this context, which carries the name
                    // scope, the parent stack and the target-property slot. The URI is the base
                    // for resolving relative resource references.
                    var context = new XamlIlContext.Context<ResourceDictionary>(serviceProvider, new object[] { os.ov.Singleton }, "avares://Customizer.Base/Styling/Resources.axaml");
                    // A root object of any type other than ResourceDictionary makes this cast
                    // throw. A null provider, or one without the service, leaves RootObject unset.
                    if (serviceProvider?.GetService(typeof(IRootObjectProvider)) is IRootObjectProvider rootProvider)
                        context.RootObject = (ResourceDictionary)rootProvider.RootObject;

                    // Sets Name and records the element in the shared scope so both agree for
                    // later lookups. The fifteen names used below are all distinct, and a repeated
                    // name would clash in the scope.
                    void Register(StyledElement element, string name)
                    {
                        element.Name = name;
                        context.AvaloniaNameScope.Register(name, element);
                    }

                    // The TemplateBinding reads the given property from the templated parent once
                    // this tree is applied as that control's template.
                    void TemplateBind(AvaloniaObject target, AvaloniaProperty property, AvaloniaProperty sourceProperty)
                    {
                        AvaloniaObjectExtensions.Bind(target, property, new TemplateBinding(sourceProperty).ProvideValue(), null);
                    }

                    // The target property is set before ProvideValue so the extension knows the
                    // destination type, then cleared so a later call cannot see a stale target.
                    // The result is a binding that follows later changes to the resource.
                    void BindResource(AvaloniaObject target, AvaloniaProperty property, string key)
                    {
                        context.ProvideTargetProperty = property;
                        IBinding binding = new DynamicResourceExtension(key).ProvideValue(context);
                        context.ProvideTargetProperty = null;
                        AvaloniaObjectExtensions.Bind(target, property, binding, null);
                    }

                    // Uses the same set-then-clear sequence as BindResource but returns a value
                    // looked up once. Later changes to that resource do not reach the elements
                    // that received it.
                    object StaticResource(string key, AvaloniaProperty property)
                    {
                        context.ProvideTargetProperty = property;
                        object value = new StaticResourceExtension(key).ProvideValue(context);
                        context.ProvideTargetProperty = null;
                        return value;
                    }

                    var layoutRoot = new Panel();
                    // The root is recorded before any children exist, so lookups made while
                    // building can reach it.
                    context.IntermediateRoot = layoutRoot;
                    ((ISupportInitialize)layoutRoot).BeginInit();
                    // The parent stack lets resource lookups start at the element now being built
                    // and walk up through its ancestors, which is why each container is pushed
                    // before its children are added.
                    context.PushParent(layoutRoot);
                    Register(layoutRoot, "LayoutRoot");
                    // With a null background the root Panel draws nothing behind its children.
                    layoutRoot.SetValue<IBrush>(Panel.BackgroundProperty, null, BindingPriority.Template);

                    var contentRoot = new FA.FABorder();
                    ((ISupportInitialize)contentRoot).BeginInit();
                    layoutRoot.Children.Add(contentRoot);
                    context.PushParent(contentRoot);
                    // Width limits are template-bound to TaskDialogExtensions attached properties
                    // on the dialog, while the height limits below come from theme resources
                    // instead.
                    TemplateBind(contentRoot, FA.FABorder.BackgroundProperty, TemplatedControl.BackgroundProperty);
                    TemplateBind(contentRoot, Layoutable.MinWidthProperty, TaskDialogExtensions.DialogMinWidthProperty);
                    TemplateBind(contentRoot, Layoutable.MaxWidthProperty, TaskDialogExtensions.DialogMaxWidthProperty);
                    BindResource(contentRoot, Layoutable.MinHeightProperty, "TaskDialogMinHeight");
                    BindResource(contentRoot, Layoutable.MaxHeightProperty, "TaskDialogMaxHeight");
                    Register(contentRoot, "ContentRoot");
                    contentRoot.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch, BindingPriority.Template);
                    contentRoot.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Stretch, BindingPriority.Template);

                    var grid = new Grid();
                    ((ISupportInitialize)grid).BeginInit();
                    contentRoot.Child = grid;
                    context.PushParent(grid);
                    // Rows are Auto, Auto, Star, Auto: header, sub header, body and button bar.
                    // For example, in a 400-pixel-high border with a 40-pixel header, a 20-pixel
                    // sub header and a 60-pixel button bar, the body row gets the remaining 280
                    // pixels.
                    grid.RowDefinitions = new RowDefinitions
                    {
                        new RowDefinition(new GridLength(0, GridUnitType.Auto)),
                        new RowDefinition(new GridLength(0, GridUnitType.Auto)),
                        new RowDefinition(new GridLength(1, GridUnitType.Star)),
                        new RowDefinition(new GridLength(0, GridUnitType.Auto))
                    };

                    // Header: icon and title
                    var headerHost = new Panel();
                    ((ISupportInitialize)headerHost).BeginInit();
                    grid.Children.Add(headerHost);
                    context.PushParent(headerHost);
                    headerHost.SetValue(Grid.RowProperty, 0, BindingPriority.Template);
                    Register(headerHost, "HeaderHost");
                    TemplateBind(headerHost, Panel.BackgroundProperty, FA.TaskDialog.HeaderBackgroundProperty);
                    // The header and everything in it start hidden.
                    headerHost.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);

                    var iconHost = new Viewbox();
                    ((ISupportInitialize)iconHost).BeginInit();
                    headerHost.Children.Add(iconHost);
                    context.PushParent(iconHost);
                    Register(iconHost, "IconHost");
                    // Width and height both read TaskDialogIconSize, so the icon box is square,
                    // and the Viewbox scales its child to fit it.
                    DynamicSetters_117.DynamicSetter_1(iconHost, BindingPriority.Template, StaticResource("TaskDialogIconSize", Layoutable.WidthProperty));
                    DynamicSetters_117.DynamicSetter_2(iconHost, BindingPriority.Template, StaticResource("TaskDialogIconSize", Layoutable.HeightProperty));
                    iconHost.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
                    iconHost.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left, BindingPriority.Template);
                    BindResource(iconHost, Layoutable.MarginProperty, "TaskDialogIconMargin");
                    iconHost.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);

                    var iconElement = new FA.IconSourceElement();
                    ((ISupportInitialize)iconElement).BeginInit();
                    iconHost.Child = iconElement;
                    // The icon follows the dialog's IconSource.
                    TemplateBind(iconElement, FA.IconSourceElement.IconSourceProperty, FA.TaskDialog.IconSourceProperty);
                    Register(iconElement, "IconElement");
                    ((ISupportInitialize)iconElement).EndInit();
                    // Only iconHost is popped here. iconElement is a leaf and was never pushed, so
                    // it is ended without a pop.
                    context.PopParent();
                    ((ISupportInitialize)iconHost).EndInit();

                    // Panel lays its children over one another, so the header text shares the
                    // icon's area and is kept apart from it only by the TaskDialogHeaderPadding
                    // margin.
                    var headerText = new TextBlock();
                    ((ISupportInitialize)headerText).BeginInit();
                    headerHost.Children.Add(headerText);
                    context.PushParent(headerText);
                    TemplateBind(headerText, TextBlock.TextProperty, FA.TaskDialog.HeaderProperty);
                    headerText.SetValue(TextBlock.TextWrappingProperty, TextWrapping.Wrap, BindingPriority.Template);
                    BindResource(headerText, TextBlock.FontSizeProperty, "TaskDialogHeaderFontSize");
                    // Font weight is read once, while the font size above follows its resource
                    // dynamically.
                    DynamicSetters_117.DynamicSetter_3(headerText, BindingPriority.Template, StaticResource("TaskDialogHeaderFontWeight", TextBlock.FontWeightProperty));
                    headerText.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
                    headerText.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left, BindingPriority.Template);
                    BindResource(headerText, Layoutable.MarginProperty, "TaskDialogHeaderPadding");
                    headerText.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);
                    Register(headerText, "HeaderText");
                    context.PopParent();
                    ((ISupportInitialize)headerText).EndInit();
                    // Closes headerHost after both of its children are finished.
                    context.PopParent();
                    ((ISupportInitialize)headerHost).EndInit();

                    // Sub header
                    var subHeaderText = new TextBlock();
                    ((ISupportInitialize)subHeaderText).BeginInit();
                    // The sub header sits in row 1 and, like the header, wraps its text and starts
                    // hidden.
                    grid.Children.Add(subHeaderText);
                    context.PushParent(subHeaderText);
                    Register(subHeaderText, "SubHeaderText");
                    TemplateBind(subHeaderText, TextBlock.TextProperty, FA.TaskDialog.SubHeaderProperty);
                    DynamicSetters_117.DynamicSetter_3(subHeaderText, BindingPriority.Template, StaticResource("TaskDialogSubHeaderFontWeight", TextBlock.FontWeightProperty));
                    subHeaderText.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left, BindingPriority.Template);
                    subHeaderText.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
                    subHeaderText.SetValue(TextBlock.TextWrappingProperty, TextWrapping.Wrap, BindingPriority.Template);
                    DynamicSetters_117.DynamicSetter_4(subHeaderText, BindingPriority.Template, StaticResource("TaskDialogSubHeaderFontSize", TextBlock.FontSizeProperty));
                    BindResource(subHeaderText, Layoutable.MarginProperty, "TaskDialogSubHeaderPadding");
                    subHeaderText.SetValue(Grid.RowProperty, 1, BindingPriority.Template);
                    subHeaderText.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);
                    context.PopParent();
                    ((ISupportInitialize)subHeaderText).EndInit();

                    // Scrollable body
                    var scrollViewer = new ScrollViewer();
                    ((ISupportInitialize)scrollViewer).BeginInit();
                    grid.Children.Add(scrollViewer);
                    context.PushParent(scrollViewer);
                    // Disabling horizontal scrolling keeps the body at the dialog's width, so
                    // wrapping text breaks into lines instead of overflowing sideways. The
                    // vertical bar shows only when content is taller than row 2.
                    scrollViewer.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled, BindingPriority.Template);
                    scrollViewer.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Auto, BindingPriority.Template);
                    scrollViewer.SetValue(Grid.RowProperty, 2, BindingPriority.Template);
                    DynamicSetters_117.DynamicSetter_5(scrollViewer, BindingPriority.Template, StaticResource("TaskDialogContentMargin", Layoutable.MarginProperty));

                    var bodyPanel = new StackPanel();
                    ((ISupportInitialize)bodyPanel).BeginInit();
                    scrollViewer.Content = bodyPanel;
                    context.PushParent(bodyPanel);
                    // Body items are stacked with 18 pixels between each.
                    bodyPanel.SetValue(StackPanel.SpacingProperty, 18d, BindingPriority.Template);

                    var contentPresenter = new ContentPresenter();
                    ((ISupportInitialize)contentPresenter).BeginInit();
                    bodyPanel.Children.Add(contentPresenter);
                    Register(contentPresenter, "ContentPresenter");
                    // Content comes from the templated control's Content through a
                    // TemplateBinding. The same setter is used later for FooterHost with the
                    // Footer binding.
                    DynamicSetters_117.DynamicSetter_6(contentPresenter, BindingPriority.Template, new TemplateBinding(ContentControl.ContentProperty).ProvideValue());
                    TemplateBind(contentPresenter, ContentPresenter.ContentTemplateProperty, ContentControl.ContentTemplateProperty);
                    contentPresenter.SetValue(ContentPresenter.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch, BindingPriority.Template);
                    contentPresenter.SetValue(ContentPresenter.VerticalContentAlignmentProperty, VerticalAlignment.Stretch, BindingPriority.Template);
                    contentPresenter.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch, BindingPriority.Template);
                    contentPresenter.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Stretch, BindingPriority.Template);
                    contentPresenter.SetValue(Grid.RowProperty, 2, BindingPriority.Template);
                    // This local style makes every TextBlock inside the presented content wrap,
                    // since styles attached to the presenter reach its descendants.
                    var textWrapStyle = new Style(x => x.OfType<TextBlock>());
                    textWrapStyle.Setters.Add(new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap));
                    contentPresenter.Styles.Add(textWrapStyle);
                    ((ISupportInitialize)contentPresenter).EndInit();

                    // The progress bar is a hidden leaf in the body stack, so it is neither pushed
                    // nor popped.
                    var progressBar = new ProgressBar();
                    ((ISupportInitialize)progressBar).BeginInit();
                    bodyPanel.Children.Add(progressBar);
                    Register(progressBar, "ProgressBar");
                    progressBar.SetValue(Grid.RowProperty, 3, BindingPriority.Template);
                    progressBar.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);
                    ((ISupportInitialize)progressBar).EndInit();

                    var commandsHost = new ItemsControl();
                    ((ISupportInitialize)commandsHost).BeginInit();
                    bodyPanel.Children.Add(commandsHost);
                    Register(commandsHost, "CommandsHost");
                    commandsHost.SetValue(Grid.RowProperty, 4, BindingPriority.Template);
                    commandsHost.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);
                    // The items panel is not built now. The deferred factory captures the context
                    // and runs XamlClosure_118.Build whenever the template is instantiated.
                    commandsHost.SetValue(ItemsControl.ItemsPanelProperty, new ItemsPanelTemplate
                    {
                        Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(XamlClosure_118.Build, context)
                    }, BindingPriority.Template);
                    ((ISupportInitialize)commandsHost).EndInit();

                    // Expandable details and footer
                    var moreDetailsPanel = new StackPanel();
                    ((ISupportInitialize)moreDetailsPanel).BeginInit();
                    // This panel groups the more-details button and the footer, and hiding it
                    // hides both.
                    bodyPanel.Children.Add(moreDetailsPanel);
                    context.PushParent(moreDetailsPanel);
                    Register(moreDetailsPanel, "MoreDetailsPanel");
                    moreDetailsPanel.SetValue(Grid.RowProperty, 5, BindingPriority.Template);
                    moreDetailsPanel.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);

                    var moreDetailsButton = new Button();
                    ((ISupportInitialize)moreDetailsButton).BeginInit();
                    moreDetailsPanel.Children.Add(moreDetailsButton);
                    context.PushParent(moreDetailsButton);
                    // The class is added before the theme is applied, so styles that select on it
                    // can match.
                    moreDetailsButton.Classes.Add("TaskDialog_MoreDetails");
                    DynamicSetters_117.DynamicSetter_7(moreDetailsButton, BindingPriority.Template, StaticResource("TaskDialogMoreDetailsButton", StyledElement.ThemeProperty));
                    // The button text is read once from TaskDialogFooterButtonNormalText.
                    DynamicSetters_117.DynamicSetter_8(moreDetailsButton, BindingPriority.Template, StaticResource("TaskDialogFooterButtonNormalText", ContentControl.ContentProperty));
                    moreDetailsButton.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);
                    Register(moreDetailsButton, "MoreDetailsButton");
                    context.PopParent();
                    ((ISupportInitialize)moreDetailsButton).EndInit();

                    // The footer presenter is a leaf and is not pushed. Its content and template
                    // both come from the dialog's Footer properties.
                    var footerHost = new ContentPresenter();
                    ((ISupportInitialize)footerHost).BeginInit();
                    moreDetailsPanel.Children.Add(footerHost);
                    Register(footerHost, "FooterHost");
                    footerHost.SetValue(ContentPresenter.VerticalContentAlignmentProperty, VerticalAlignment.Top, BindingPriority.Template);
                    footerHost.SetValue(ContentPresenter.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch, BindingPriority.Template);
                    footerHost.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Top, BindingPriority.Template);
                    footerHost.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch, BindingPriority.Template);
                    DynamicSetters_117.DynamicSetter_6(footerHost, BindingPriority.Template, new TemplateBinding(FA.TaskDialog.FooterProperty).ProvideValue());
                    TemplateBind(footerHost, ContentPresenter.ContentTemplateProperty, FA.TaskDialog.FooterTemplateProperty);
                    footerHost.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);
                    ((ISupportInitialize)footerHost).EndInit();
                    // Pops close moreDetailsPanel, bodyPanel and then scrollViewer, reversing the
                    // order they were pushed.
                    context.PopParent();
                    ((ISupportInitialize)moreDetailsPanel).EndInit();

                    context.PopParent();
                    ((ISupportInitialize)bodyPanel).EndInit();
                    context.PopParent();
                    ((ISupportInitialize)scrollViewer).EndInit();

                    // Button bar
                    var buttonBorder = new Border();
                    ((ISupportInitialize)buttonBorder).BeginInit();
                    // The button bar fills the last Auto row. Its padding is read once, while its
                    // background follows its resource.
                    grid.Children.Add(buttonBorder);
                    context.PushParent(buttonBorder);
                    DynamicSetters_117.DynamicSetter_9(buttonBorder, BindingPriority.Template, StaticResource("TaskDialogButtonHostMargin", Decorator.PaddingProperty));
                    buttonBorder.SetValue(Grid.RowProperty, 3, BindingPriority.Template);
                    BindResource(buttonBorder, Border.BackgroundProperty, "TaskDialogButtonAreaBackground");
                    Register(buttonBorder, "ButtonBorder");

                    var buttonsHost = new ItemsControl();
                    ((ISupportInitialize)buttonsHost).BeginInit();
                    buttonBorder.Child = buttonsHost;
                    Register(buttonsHost, "ButtonsHost");
                    // With Continue, Tab moves through the buttons and then on to the next
                    // focusable element outside this host.
                    buttonsHost.SetValue(KeyboardNavigation.TabNavigationProperty, KeyboardNavigationMode.Continue, BindingPriority.Template);
                    // Built later, like the commands panel, but through XamlClosure_119.Build.
                    buttonsHost.SetValue(ItemsControl.ItemsPanelProperty, new ItemsPanelTemplate
                    {
                        Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(XamlClosure_119.Build, context)
                    }, BindingPriority.Template);
                    ((ISupportInitialize)buttonsHost).EndInit();
                    // The remaining pops unwind buttonBorder, grid, contentRoot and layoutRoot,
                    // leaving the parent stack as it was before Build.
                    context.PopParent();
                    ((ISupportInitialize)buttonBorder).EndInit();

                    context.PopParent();
                    ((ISupportInitialize)grid).EndInit();
                    context.PopParent();
                    ((ISupportInitialize)contentRoot).EndInit();
                    context.PopParent();
                    ((ISupportInitialize)layoutRoot).EndInit();
                    // The root is returned with every element ended, and the caller receives the
                    // complete tree.
                    return layoutRoot;
                }
            }
        }
    }
}
