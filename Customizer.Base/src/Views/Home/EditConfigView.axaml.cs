using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Customizer.Models;
using Customizer.ViewModels.Home;
using FluentAvalonia.UI.Controls;

namespace Customizer.Views.Home;

public partial class EditConfigView : ViewBase<EditConfigViewModel>
{
    private void ApplySearch()
    {
        SearchItemModel? match = null;
        if (SearchBox!.SelectedItem is not null)
        {
            match = SearchBox!.SelectedItem as SearchItemModel;
        }
        else
        {

            string? queryText = SearchBox.Text;
            

            // If the selected item was null, take the first query item
            if (!string.IsNullOrWhiteSpace(queryText))
            {
                match = SearchBox.ItemsSource?.OfType<SearchItemModel>()
                    .FirstOrDefault(x => x != null && x.SearchTerms.Any(term => term.Contains(queryText, StringComparison.OrdinalIgnoreCase)));

                
                // If the query is found, change the select item
                if (match is not null)
                {
                    SearchBox.SelectedItem = match;
                }
            }
        }

        // Ok we got something to use
        if (match is not null)
        {
            var menuItemsToFind = match.MenuPath;
            var parentMenu = ViewModel!.NavigationItems.ToList();
            MenuItemModel? parent = null;
            foreach (var id in menuItemsToFind)
            {
                parent = parentMenu.First(i => i.Id == id);
                parentMenu = parent.Children.ToList();
            }
            
            if (parent is not null)
            {
                ViewModel.SelectedMenu = parent;
            }
        }
    }
    
    // Provides search query completions
    private async Task<IEnumerable<object?>> AsyncPopulator(string? searchText, CancellationToken cancellationToken)
    {
        var searchItems = ViewModel?.SearchItems;
        
        if (searchText == null || searchItems == null || cancellationToken.IsCancellationRequested || ViewModel == null)
        {
            return await Task.FromResult(Enumerable.Empty<object?>())!;
        }

        return await Task.FromResult(
            from searchItem in searchItems
            where searchItem.SearchTerms.Any(term => term.Contains(searchText, StringComparison.OrdinalIgnoreCase))
            orderby searchItem.Content, searchItem.MenuContent
            select searchItem);
    }

    private void AdjustPaneLayout(double width)
    {
        // Determine what display mode to use based on the width of the window
        if (width < PaneWidthThreshold)
        {
            if (TestSplitView.DisplayMode != SplitViewDisplayMode.Overlay)
            {
                TestSplitView.DisplayMode = SplitViewDisplayMode.Overlay;
                TestOverlayTogglePadding.Width = TestToggleButton.Bounds.Width;
                PaneContentBorder.Padding = new Thickness(0);

                ViewModel!.IsPaneOpen = false;
            }
        }
        else
        {
            if (TestSplitView.DisplayMode != SplitViewDisplayMode.CompactInline)
            {
                TestSplitView.DisplayMode = SplitViewDisplayMode.CompactInline;
                TestOverlayTogglePadding.Width = 0;
                PaneContentBorder.Padding = new Thickness(10);

                ViewModel!.IsPaneOpen = true;
            }
        }

        // Check content grid state 
        UpdateContentGridState();
    }

    private void UpdateContentGridState()
    {
        // If pane is position Overlay and visible, disable main content
        if (TestSplitView.DisplayMode == SplitViewDisplayMode.Overlay && ViewModel!.IsPaneOpen)
        {
            TestContentGrid.IsEnabled = false;
            TestContentGrid.Opacity = 0.6;
        }
        else
        {
            TestContentGrid.IsEnabled = true;
            TestContentGrid.Opacity = 1;
        }
    }

    protected override void OnLoaded(RoutedEventArgs e)
    {
        base.OnLoaded(e);
        
        // Set default display mode based on window dimensions
        AdjustPaneLayout(Bounds.Width);

        // Ensure pane is open on load
        if (!ViewModel!.IsPaneOpen)
        {
            ViewModel.IsPaneOpen = true;
        }

        var menuItemModel = (MenuItemModel?)ViewModel.SelectedMenu;
        if (menuItemModel is not null)
        {
            ExpandAndScrollTreeToItem(menuItemModel);
        }
    }

    private async void ExpandAndScrollTreeToItem(MenuItemModel item)
    {
        var menuItem = item;
        // Get the list of menu items 
        var menuItemsToFind = menuItem.Path;
        var parentMenu = ViewModel!.NavigationItems.ToList();
        MenuItemModel? target = null;
        TreeViewItem? treeItem = null;

        // Go through all the parents, starting at the top
        foreach (var id in menuItemsToFind)
        {
            // Find the parent in the list (a menu of a version left behind is in it no more)
            target = parentMenu.FirstOrDefault(i => i.Id == id);
            if (target is null)
            {
                return;
            }
            if (treeItem != null)
            {
                // Check if treeitem has been initialized or wait for latest to init
                await Dispatcher.UIThread.InvokeAsync(async () =>
                {
                    treeItem = null;
                    while (treeItem == null)
                    {
                        treeItem = (TreeViewItem?)TestTreeView.TreeContainerFromItem(target)!;
                        if (treeItem != null)
                        {
                            break;
                        }

                        await Task.Delay(10);
                    }
                });
            }
            else
            {
                treeItem = (TreeViewItem?)TestTreeView.TreeContainerFromItem(target)!;
            }

            // We have our target item, now scroll to the item
            if (id == menuItem.Id)
            {
                break;
            }

            // Make sure treeview item is not null and so the item is expanded, not selected
            if (treeItem is not null && !treeItem.IsSelected)
            {
                treeItem.IsExpanded = true;
            }

            // Update the items to search for
            parentMenu = target.Children.ToList();
        }

        // If item is found, bring into view
        if (treeItem is not null)
        {
            Dispatcher.UIThread.Post(() =>
            {
                treeItem.BringIntoView();
            }, DispatcherPriority.Background);
        }
    }

    private void MenuNavigationAction_OnClick(object? sender, RoutedEventArgs e)
    {
        // If closed with no selection, do nothing
        if (sender == null || TestTreeView.SelectedItem == null)
        {
            return;
        }

        // Get the datacontext of the sender
        var senderContext = ((FASettingsExpander)sender).DataContext as MenuItemModel;
        var expandMenuItem = (TreeViewItem?)TestTreeView.TreeContainerFromItem(TestTreeView.SelectedItem!);
        
        // Open the selected menu item
        if (expandMenuItem != null)
        {
            expandMenuItem.IsExpanded = true;
        }
        
        // Set the selected menu item if not null
        if (senderContext != null && ViewModel != null)
        {
            ViewModel.SelectedMenu = senderContext;
            
            var menuTreeItem = (TreeViewItem?)TestTreeView.TreeContainerFromItem(senderContext)!;
            if (menuTreeItem != null && menuTreeItem.ItemCount > 0)
            {
                menuTreeItem.IsExpanded = true;
            }
        }
    }

    private async void TryShiftFocusToTaskDialog(EventArgs args)
    {
        // Repeatedly tries `TaskDialog.Focus` until it does get focused
        // or a maximum amount of tries are reached.
        int tryCount = 0;
        while (tryCount < 20)
        {
            if (TaskDialog.Focus())
            {
                return;
            }

            await Task.Delay(10);

            tryCount++;
        }
    }

    private async void RequestShowDialog()
    {
        if (ViewModel is null)
        {
            return;
        }

        var topLevel = TopLevel.GetTopLevel(this);
        var navView = topLevel!.FindDescendantOfType<FANavigationView>(includeSelf: false)!;
        navView.IsEnabled = false;
        AddedExpander.IsExpanded = false;
        RemovedExpander.IsExpanded = false;
        ResetExpander.IsExpanded = false;
        UnchangedExpander.IsExpanded = false;
        AddedExpander.IsEnabled = ViewModel.AddedTransformCollection.Count > 0;
        RemovedExpander.IsEnabled = ViewModel.RemovedTransformCollection.Count > 0;
        ResetExpander.IsEnabled = ViewModel.ResetTransformCollection.Count > 0;
        UnchangedExpander.IsEnabled = ViewModel.UnchangedTransformCollection.Count > 0;
        var result = ((await
            TaskDialog.ShowAsync(true)) as FATaskDialogStandardResult?).GetValueOrDefault();
        ViewModel.NotifyEvaluateVersionChange(result);
        navView.IsEnabled = true;
    }
}
