/*
 * Builds the edit-config page's whole visual tree in code: a header with a command bar, a search
 * box and a version picker, a body split view with a menu tree and a content pane, and a
 * version-change dialog with one read-only grid per kind of setting change. Named controls are
 * created, stored in fields and registered in one name scope, which is attached to the view and
 * completed only after the tree is built. Icon and converter resources are added as deferred
 * factories and fetched through LookupResource. OnSelectedMenuChanged then fills the content
 * pane's sub-menu list for the selected menu item.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Metadata;
using Avalonia.Styling;
using Customizer.Components;
using Customizer.Components.Transitions;
using Customizer.Converters;
using Customizer.Extensions;
using Customizer.Models;
using Customizer.ViewModels;
using Customizer.ViewModels.Home;
using FluentAvalonia.UI.Controls;
using Generated;
using System;
using System.ComponentModel;
using System.Windows.Input;
namespace Customizer.Views.Home;

public partial class EditConfigView : ViewBase<EditConfigViewModel>
{
    internal FACommandBarButton BackButton;
    internal FACommandBarButton SaveButton;
    internal FACommandBarButton ExportButton;
    internal ComboBox VersionBox;
    internal AutoCompleteBox SearchBox;
    internal Button TestToggleButton;
    internal SplitView TestSplitView;
    internal TreeView TestTreeView;
    internal Border PaneContentBorder;
    internal Grid TestContentGrid;
    internal Rectangle TestOverlayTogglePadding;
    internal ListBox BreadcrumbBar;
    internal ScrollViewer ContentScrollView;
    internal TransitioningContent PaneContentMenuWrapper;
    internal ItemsControl MenuItemsControl;
    internal TextBlock SettingsLabel;
    internal ViewModelViewHost TestViewHost;
    internal FATaskDialog TaskDialog;
    internal FASettingsExpander UnchangedExpander;
    internal DataGrid UnchangedDataGrid;
    internal FASettingsExpander ResetExpander;
    internal DataGrid ResetDataGrid;
    internal FASettingsExpander RemovedExpander;
    internal DataGrid RemovedDataGrid;
    internal FASettingsExpander AddedExpander;
    internal DataGrid AddedDataGrid;

    private void InitializeComponent()
    {
        var nameScope = new NameScope();

        var resources = (ResourceDictionary)Resources;
        resources.AddDeferred("GoIcon", _ => CreateIcons()[0]);
        resources.AddDeferred("BackIcon", _ => CreateIcons()[1]);
        resources.AddDeferred("SaveIcon", _ => CreateIcons()[2]);
        resources.AddDeferred("ExportIcon", _ => CreateIcons()[3]);
        resources.AddDeferred("UnchangedIcon", _ => CreateIcons()[4]);
        resources.AddDeferred("AddedIcon", _ => CreateIcons()[5]);
        resources.AddDeferred("RemovedIcon", _ => CreateIcons()[6]);
        resources.AddDeferred("ResetIcon", _ => CreateIcons()[7]);
        resources.AddDeferred("IndexCollectionConverter", _ => CreateIndexConverter());
        resources.AddDeferred("DeviceStatusIndicatorConverter", _ => CreateStatusIndicatorConverter());

        var rootGrid = new Grid();
        Content = rootGrid;

        var pageTransition = new TransitioningContent();
        rootGrid.Children.Add(pageTransition);
        pageTransition.SetValue(TransitioningContentBase.OpeningEffectProperty, CreateFadeInEffect());

        var pageGrid = new Grid { RowDefinitions = new RowDefinitions("Auto,*,Auto") };
        pageTransition.Content = pageGrid;

        // Header: command bar, search and firmware version selection
        var headerGrid = new Grid();
        headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star), MaxWidth = 450 });
        headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
        pageGrid.Children.Add(headerGrid);

        var commandBar = new FACommandBar
        {
            MinWidth = 150,
            HorizontalAlignment = HorizontalAlignment.Left,
            DefaultLabelPosition = FACommandBarDefaultLabelPosition.Right,
            IsSticky = false
        };
        headerGrid.Children.Add(commandBar);

        BackButton = new FACommandBarButton { Name = "BackButton", Label = "Back" };
        nameScope.Register("BackButton", BackButton);
        BackButton.IconSource = LookupResource("BackIcon") as FAIconSource;
        commandBar.PrimaryCommands.Add(BackButton);

        commandBar.PrimaryCommands.Add(new FACommandBarSeparator());

        SaveButton = new FACommandBarButton { Name = "SaveButton", Label = "Save" };
        nameScope.Register("SaveButton", SaveButton);
        SaveButton.IconSource = LookupResource("SaveIcon") as FAIconSource;
        commandBar.PrimaryCommands.Add(SaveButton);

        ExportButton = new FACommandBarButton { Name = "ExportButton", Label = "Write" };
        nameScope.Register("ExportButton", ExportButton);
        ExportButton.IconSource = LookupResource("ExportIcon") as FAIconSource;
        commandBar.PrimaryCommands.Add(ExportButton);

        var searchDock = new DockPanel
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(5, 0, 5, 0),
            LastChildFill = true
        };
        KeyboardNavigation.SetTabNavigation(searchDock, KeyboardNavigationMode.Local);
        Grid.SetColumn(searchDock, 1);
        DockPanel.SetDock(searchDock, Dock.Top);
        headerGrid.Children.Add(searchDock);

        VersionBox = new ComboBox { Name = "VersionBox" };
        nameScope.Register("VersionBox", VersionBox);
        DockPanel.SetDock(VersionBox, Dock.Right);
        VersionBox.Width = 200;
        VersionBox.HorizontalAlignment = HorizontalAlignment.Right;
        VersionBox.TabIndex = 2;
        VersionBox.ItemTemplate = new FuncDataTemplate<FirmwareVersion>((_, _) => BuildFirmwareVersionText());
        searchDock.Children.Add(VersionBox);

        var searchBorder = new Border
        {
            Margin = new Thickness(0, 0, 5, 0),
            HorizontalAlignment = HorizontalAlignment.Stretch
        };
        DockPanel.SetDock(searchBorder, Dock.Top);
        searchDock.Children.Add(searchBorder);

        SearchBox = new AutoCompleteBox { Name = "SearchBox" };
        nameScope.Register("SearchBox", SearchBox);
        SearchBox.Classes.Add("SearchBox");
        SearchBox.MaxWidth = 500;
        SearchBox.Watermark = "Search";
        SearchBox.MaxDropDownHeight = 300;
        SearchBox.IsTextCompletionEnabled = false;
        SearchBox.FilterMode = AutoCompleteFilterMode.None;
        SearchBox.TabIndex = 1;
        SearchBox.ValueMemberBinding = new Binding("Content");
        SearchBox.ItemTemplate = new FuncDataTemplate<SearchItemModel>((_, _) => BuildEntryPanel());
        searchBorder.Child = SearchBox;

        // Body: navigation pane and settings content
        var bodyGrid = new Grid();
        Grid.SetRow(bodyGrid, 1);
        pageGrid.Children.Add(bodyGrid);

        var toggleGrid = new Grid
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            Margin = new Thickness(0, 4, 0, 4),
            ZIndex = 100,
            VerticalAlignment = VerticalAlignment.Top
        };
        bodyGrid.Children.Add(toggleGrid);

        TestToggleButton = new Button { Name = "TestToggleButton" };
        nameScope.Register("TestToggleButton", TestToggleButton);
        TestToggleButton.Theme = LookupResource("HamburgerToggleButtonStyle") as ControlTheme;
        toggleGrid.Children.Add(TestToggleButton);

        TestSplitView = new SplitView { Name = "TestSplitView" };
        nameScope.Register("TestSplitView", TestSplitView);
        TestSplitView.Theme = LookupResource("NavigationSplitView") as ControlTheme;
        TestSplitView.UseLightDismissOverlayMode = false;
        bodyGrid.Children.Add(TestSplitView);

        TestTreeView = new TreeView { Name = "TestTreeView" };
        nameScope.Register("TestTreeView", TestTreeView);
        ScrollViewer.SetHorizontalScrollBarVisibility(TestTreeView, ScrollBarVisibility.Disabled);
        KeyboardNavigation.SetTabNavigation(TestTreeView, KeyboardNavigationMode.Continue);
        TestTreeView.Margin = new Thickness(8, 48, 8, 0);
        TestTreeView.Padding = new Thickness(0);
        TestTreeView.SelectionMode = SelectionMode.AlwaysSelected;
        TestTreeView.AutoScrollToSelectedItem = true;
        TestTreeView.Classes.Add("nomargin");
        TestTreeView.ItemsPanel = new FuncTemplate<Panel>(BuildTreeItemsPanel);
        TestTreeView.ItemTemplate = new TreeDataTemplate
        {
            DataType = typeof(MenuItemModel),
            ItemsSource = new Binding("Children"),
            Content = (Func<IServiceProvider, object>)(_ => new TemplateResult<Avalonia.Controls.Control>(BuildMenuTreeItem(), new NameScope()))
        };
        TestSplitView.Pane = TestTreeView;

        PaneContentBorder = new Border { ClipToBounds = true, Name = "PaneContentBorder" };
        nameScope.Register("PaneContentBorder", PaneContentBorder);
        PaneContentBorder.Bind(Border.BackgroundProperty, new DynamicResourceExtension("NavigationViewContentBackground"));
        PaneContentBorder.Bind(Border.BorderBrushProperty, new DynamicResourceExtension("NavigationViewContentGridBorderBrush"));
        PaneContentBorder.Bind(Border.BorderThicknessProperty, new DynamicResourceExtension("CustomSplitViewContentGridBorderThickness"));
        PaneContentBorder.Margin = new Thickness(0);
        PaneContentBorder.Focusable = true;
        KeyboardNavigation.SetIsTabStop(PaneContentBorder, false);
        PaneContentBorder.Padding = new Thickness(10);
        PaneContentBorder.Bind(Border.CornerRadiusProperty, new DynamicResourceExtension("CustomSplitViewContentGridCornerRadius"));
        TestSplitView.Content = PaneContentBorder;

        TestContentGrid = new Grid { Name = "TestContentGrid" };
        nameScope.Register("TestContentGrid", TestContentGrid);
        TestContentGrid.RowDefinitions = new RowDefinitions("Auto,*");
        TestContentGrid.ColumnDefinitions = new ColumnDefinitions("Auto,*");
        TestContentGrid.MaxWidth = App.InnerPaneMaxWidth;
        PaneContentBorder.Child = TestContentGrid;

        TestOverlayTogglePadding = new Rectangle { Name = "TestOverlayTogglePadding" };
        nameScope.Register("TestOverlayTogglePadding", TestOverlayTogglePadding);
        TestOverlayTogglePadding.Width = 0;
        Grid.SetRow(TestOverlayTogglePadding, 0);
        TestContentGrid.Children.Add(TestOverlayTogglePadding);

        var breadcrumbGrid = new Grid
        {
            Margin = new Thickness(0, 4, 4, 0),
            MinHeight = 36
        };
        Grid.SetRow(breadcrumbGrid, 0);
        Grid.SetColumn(breadcrumbGrid, 1);
        TestContentGrid.Children.Add(breadcrumbGrid);

        BreadcrumbBar = new ListBox { Name = "BreadcrumbBar" };
        nameScope.Register("BreadcrumbBar", BreadcrumbBar);
        BreadcrumbBar.Bind(StyledElement.ThemeProperty, new DynamicResourceExtension("BreadcrumbBar"));
        breadcrumbGrid.Children.Add(BreadcrumbBar);

        var contentDock = new DockPanel { Margin = new Thickness(5, 0, 5, 5) };
        Grid.SetRow(contentDock, 1);
        Grid.SetColumn(contentDock, 0);
        Grid.SetColumnSpan(contentDock, 2);
        TestContentGrid.Children.Add(contentDock);

        ContentScrollView = new ScrollViewer { Padding = new Thickness(10), Name = "ContentScrollView" };
        nameScope.Register("ContentScrollView", ContentScrollView);
        ContentScrollView.VerticalSnapPointsType = SnapPointsType.None;
        contentDock.Children.Add(ContentScrollView);

        var contentStack = new StackPanel { Spacing = 5, Orientation = Orientation.Vertical };
        ContentScrollView.Content = contentStack;

        PaneContentMenuWrapper = new TransitioningContent { Name = "PaneContentMenuWrapper" };
        nameScope.Register("PaneContentMenuWrapper", PaneContentMenuWrapper);
        PaneContentMenuWrapper.IsVisible = false;
        PaneContentMenuWrapper.SetValue(TransitioningContentBase.OpeningEffectProperty, CreateFadeInEffect());
        PaneContentMenuWrapper.RunHint = TransitioningContentRunHint.IsVisibleChanged;
        contentStack.Children.Add(PaneContentMenuWrapper);

        var menuStack = new StackPanel { Spacing = 5, Orientation = Orientation.Vertical };
        PaneContentMenuWrapper.Content = menuStack;

        MenuItemsControl = new ItemsControl { Name = "MenuItemsControl" };
        nameScope.Register("MenuItemsControl", MenuItemsControl);
        MenuItemsControl.ItemsPanel = new FuncTemplate<Panel>(BuildMenuItemsPanel);
        MenuItemsControl.ItemTemplate = new FuncDataTemplate<MenuItemModel>((_, _) => BuildMenuItem());
        menuStack.Children.Add(MenuItemsControl);

        SettingsLabel = new TextBlock { Text = "Settings", Name = "SettingsLabel" };
        nameScope.Register("SettingsLabel", SettingsLabel);
        SettingsLabel.IsVisible = false;
        SettingsLabel.Bind(StyledElement.ThemeProperty, new DynamicResourceExtension("SubtitleTextBlockStyle"));
        menuStack.Children.Add(SettingsLabel);

        TestViewHost = new ViewModelViewHost { Name = "TestViewHost" };
        nameScope.Register("TestViewHost", TestViewHost);
        contentStack.Children.Add(TestViewHost);

        // Version change confirmation dialog
        TaskDialog = new FATaskDialog { Name = "TaskDialog" };
        nameScope.Register("TaskDialog", TaskDialog);
        KeyboardNavigation.SetTabNavigation(TaskDialog, KeyboardNavigationMode.Once);
        TaskDialogExtensions.SetDialogMinWidth(TaskDialog, 600);
        TaskDialogExtensions.SetDialogMaxWidth(TaskDialog, 600);
        TaskDialog.Header = "Confirm Version Change";
        rootGrid.Children.Add(TaskDialog);

        var dialogStack = new StackPanel { Spacing = 5 };
        TaskDialog.Content = dialogStack;

        dialogStack.Children.Add(new FAInfoBar
        {
            Severity = FAInfoBarSeverity.Informational,
            IsOpen = true,
            IsClosable = false,
            Message = "Please note that after transferring to another version, any settings that have been removed or reset will not restore their values if you choose to change the version back to the current version."
        });

        UnchangedExpander = new FASettingsExpander { Name = "UnchangedExpander" };
        nameScope.Register("UnchangedExpander", UnchangedExpander);
        UnchangedExpander.Header = "Unchanged Settings";
        UnchangedExpander.Description = "Settings which will transfer to the target version successfully.";
        UnchangedExpander.IconSource = LookupResource("UnchangedIcon") as FAIconSource;
        dialogStack.Children.Add(UnchangedExpander);

        UnchangedDataGrid = new DataGrid { Name = "UnchangedDataGrid" };
        nameScope.Register("UnchangedDataGrid", UnchangedDataGrid);
        UnchangedDataGrid.Focusable = false;
        UnchangedDataGrid.MaxHeight = 300;
        UnchangedDataGrid.IsReadOnly = true;
        AddTextColumn(UnchangedDataGrid, "Name", "Name", 1);
        AddTextColumn(UnchangedDataGrid, "Value", "Value", 2);
        UnchangedExpander.Items.Add(UnchangedDataGrid);

        ResetExpander = new FASettingsExpander { Name = "ResetExpander" };
        nameScope.Register("ResetExpander", ResetExpander);
        ResetExpander.Header = "Reset Settings";
        ResetExpander.Description = "Settings that will be set to their default value for the target version.";
        ResetExpander.IconSource = LookupResource("ResetIcon") as FAIconSource;
        dialogStack.Children.Add(ResetExpander);

        ResetDataGrid = new DataGrid { Name = "ResetDataGrid" };
        nameScope.Register("ResetDataGrid", ResetDataGrid);
        ResetDataGrid.IsReadOnly = true;
        ResetDataGrid.MaxHeight = 300;
        ResetDataGrid.Focusable = false;
        AddTextColumn(ResetDataGrid, "Name", "Name", 1);
        AddTextColumn(ResetDataGrid, "Current Value", "CurrentValue", 2);
        AddTextColumn(ResetDataGrid, "New Value", "NewValue", 2);
        ResetExpander.Items.Add(ResetDataGrid);

        RemovedExpander = new FASettingsExpander { Name = "RemovedExpander" };
        nameScope.Register("RemovedExpander", RemovedExpander);
        RemovedExpander.Header = "Removed Settings";
        RemovedExpander.Description = "Settings that do not exist in the target version and will be completely removed.";
        RemovedExpander.IconSource = LookupResource("RemovedIcon") as FAIconSource;
        dialogStack.Children.Add(RemovedExpander);

        RemovedDataGrid = new DataGrid { Name = "RemovedDataGrid" };
        nameScope.Register("RemovedDataGrid", RemovedDataGrid);
        RemovedDataGrid.Focusable = false;
        RemovedDataGrid.MaxHeight = 300;
        RemovedDataGrid.IsReadOnly = true;
        AddTextColumn(RemovedDataGrid, "Name", "Name", 1);
        RemovedExpander.Items.Add(RemovedDataGrid);

        AddedExpander = new FASettingsExpander { Name = "AddedExpander" };
        nameScope.Register("AddedExpander", AddedExpander);
        AddedExpander.Header = "Added Settings";
        AddedExpander.Description = "New settings that exist in the target version.";
        AddedExpander.IconSource = LookupResource("AddedIcon") as FAIconSource;
        dialogStack.Children.Add(AddedExpander);

        AddedDataGrid = new DataGrid { Name = "AddedDataGrid" };
        nameScope.Register("AddedDataGrid", AddedDataGrid);
        AddedDataGrid.Focusable = false;
        AddedDataGrid.MaxHeight = 300;
        AddedDataGrid.IsReadOnly = true;
        AddTextColumn(AddedDataGrid, "Name", "Name", 1);
        AddedExpander.Items.Add(AddedDataGrid);

        TaskDialog.Buttons.Add(new FATaskDialogButton { Text = "OK", DialogResult = FATaskDialogStandardResult.OK });
        TaskDialog.Buttons.Add(new FATaskDialogButton { DialogResult = FATaskDialogStandardResult.Cancel, Text = "Cancel" });

        NameScope.SetNameScope(this, nameScope);
        nameScope.Complete();
    }

    private object LookupResource(object key)
    {
        // Searches the view and its ancestors first, then the application resources. Callers cast
        // the result with as, so an unresolved key leaves the icon or theme unset.
        if (this.TryFindResource(key, out var value))
            return value;
        return Application.Current?.FindResource(key);
    }

    private static object CreateFadeInEffect()
    {
        // The markup extension is evaluated directly, with no service provider.
        return new TransitionEffectExtension { Kind = TransitionEffectKind.FadeIn }.ProvideValue(null);
    }

    private static Panel BuildTreeItemsPanel() => new StackPanel();

    private static Panel BuildMenuItemsPanel() => new StackPanel { Spacing = 5 };

    private Avalonia.Controls.Control BuildMenuTreeItem()
    {
        // The tree disables horizontal scrolling, so long labels are cut with an ellipsis.
        var text = new TextBlock { TextTrimming = Avalonia.Media.TextTrimming.CharacterEllipsis };
        text.Bind(TextBlock.TextProperty, new Binding("Content"));
        return text;
    }

    // A sub-menu of the selected menu: a clickable expander that opens it.
    private Avalonia.Controls.Control BuildMenuItem()
    {
        var expander = new FASettingsExpander { IsClickEnabled = true, ActionIconSource = LookupResource("GoIcon") as FAIconSource };
        expander.Bind(FASettingsExpander.HeaderProperty, new Binding("Content"));
        expander.Click += MenuNavigationAction_OnClick;
        return expander;
    }

    private void OnSelectedMenuChanged(MenuItemModel? x)
    {
        // The wrapper runs its fade on IsVisible changes, so hiding it first lets the fade replay
        // when the new menu also shows it.
        PaneContentMenuWrapper.IsVisible = false;
        // Example: a menu with 3 children and no parameters shows the wrapper and hides the label.
        // A null menu hides both and skips scrolling.
        var count = x?.Children?.Count ?? 0;
        MenuItemsControl.ItemsSource = x?.Children;
        SettingsLabel.IsVisible = x?.Parameters?.Any() == true;
        PaneContentMenuWrapper.IsVisible = count > 0;
        if (x != null)
        {
            ExpandAndScrollTreeToItem(x);
            // Posted at background priority so the reset to the top runs after the new content has
            // been laid out.
            Avalonia.Threading.Dispatcher.UIThread.Post(() => ContentScrollView.ScrollToHome(), Avalonia.Threading.DispatcherPriority.Background);
        }
    }

    private static void AddTextColumn(DataGrid grid, string header, string path, double stars)
    {
        // Star widths split the grid proportionally, so Name at 1 and Value at 2 take one third
        // and two thirds.
        grid.Columns.Add(new DataGridTextColumn
        {
            Header = header,
            Binding = new Binding(path),
            Width = new DataGridLength(stars, DataGridLengthUnitType.Star)
        });
    }
}
