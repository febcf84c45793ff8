/*
 * Connects a configuration-editing screen to its view model through ReactiveUI bindings and event
 * streams that are created each time the view is activated. Values such as the version list, four
 * transform grids, navigation tree, pane state, breadcrumbs and hosted child view flow from the
 * view model into controls, while target version, selected menu and pane state are bound both
 * ways. Clicks in the tree and the breadcrumb bar both end up setting SelectedMenu, which in turn
 * drives the hosted view and tree expansion. Pane state, window size, search-box keys and picks,
 * and version-change signals are routed to helper methods on the UI scheduler.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.ReactiveUI;
using Avalonia.VisualTree;
using Customizer.Models;
using Customizer.ViewModels.Home;
using Splat;
using FluentAvalonia.UI.Controls;
using ReactiveUI;
using AutoCompleteControl = Avalonia.Controls.AutoCompleteBox;
using System.Collections.Generic;

namespace Customizer.Views.Home;

public partial class EditConfigView : ViewBase<EditConfigViewModel>
{
    private const double PaneWidthThreshold = 900;

    public EditConfigView()
    {
        InitializeComponent();

        // Assigned once in the constructor rather than inside WhenActivated, so the search box
        // keeps its populator across activations and it is never disposed with the activation
        // subscriptions.
        SearchBox.AsyncPopulator = AsyncPopulator;

        // Every binding and subscription below is added to d, so all are torn down when the view
        // deactivates and rebuilt on the next activation; none outlive the active view.
        this.WhenActivated(d =>
        {

            // ViewModel -> View Bindings
            this.OneWayBind(ViewModel,
                x => x.CanChangeVersion,
                x => x.VersionBox.IsEnabled)
                .DisposeWith(d);

            this.OneWayBind(ViewModel,
                x => x.Versions,
                x => x.VersionBox.ItemsSource)
                .DisposeWith(d);

            // Two-way, so a pick in the version box writes TargetVersion back and a view-model
            // change moves the box's selection.
            this.Bind(ViewModel,
                x => x.TargetVersion,
                x => x.VersionBox.SelectedItem)
                .DisposeWith(d);

            this.OneWayBind(ViewModel,
                x => x.UnchangedTransformCollection,
                x => x.UnchangedDataGrid.ItemsSource)
                .DisposeWith(d);

            this.OneWayBind(ViewModel,
                x => x.AddedTransformCollection,
                x => x.AddedDataGrid.ItemsSource)
                .DisposeWith(d);

            this.OneWayBind(ViewModel,
                x => x.RemovedTransformCollection,
                x => x.RemovedDataGrid.ItemsSource)
                .DisposeWith(d);

            this.OneWayBind(ViewModel,
                x => x.ResetTransformCollection,
                x => x.ResetDataGrid.ItemsSource)
                .DisposeWith(d);


            this.OneWayBind(ViewModel,
                x => x.NavigationItems,
                x => x.TestTreeView.ItemsSource)
                .DisposeWith(d);

            // Two-way, so tree clicks, breadcrumb navigation and code that sets SelectedMenu all
            // stay in step with the tree's highlighted item.
            this.Bind(ViewModel,
                x => x.SelectedMenu,
                x => x.TestTreeView.SelectedItem)
                .DisposeWith(d);

            // Two-way, so the split view closing itself also clears IsPaneOpen, and the toggle
            // command, overlay dismiss and this binding share one state.
            this.Bind(ViewModel,
                x => x.IsPaneOpen,
                x => x.TestSplitView.IsPaneOpen)
                .DisposeWith(d);

            // The tree is hidden whenever the pane is closed, which is why tree expansion is only
            // attempted when the pane opens.
            this.OneWayBind(ViewModel,
                x => x.IsPaneOpen,
                x => x.TestTreeView.IsVisible)
                .DisposeWith(d);

            this.BindCommand(ViewModel,
                x => x.TogglePaneCommand,
                x => x.TestToggleButton)
                .DisposeWith(d);

            this.BindCommand(ViewModel, 
                x => x.SaveCommand, 
                x => x.SaveButton)
                .DisposeWith(d);

            this.BindCommand(ViewModel,
                x => x.ExportCommand,
                x => x.ExportButton)
                .DisposeWith(d);

            this.BindCommand(ViewModel,
                x => x.BackCommand,
                x => x.BackButton)
                .DisposeWith(d);

            this.OneWayBind(ViewModel, 
                x => x.BreadcrumbItems, 
                x => x.BreadcrumbBar.ItemsSource)
                .DisposeWith(d);

            this.OneWayBind(ViewModel, 
                x => x.SelectedViewModel, 
                x => x.TestViewHost.ViewModel)
                .DisposeWith(d);

            // WhenAnyValue emits the current value on subscribe, so OnSelectedMenuChanged also
            // runs on activation; a selection that is not a MenuItemModel arrives as null.
            this.ViewModel.WhenAnyValue(x => x.SelectedMenu)
                .Select(x => x as MenuItemModel)
                .Subscribe(OnSelectedMenuChanged)
                .DisposeWith(d);

            this.ViewModel.WhenAnyValue(x => x.IsPaneOpen)
                .Subscribe(isPaneOpen =>
                {
                    // Runs for both open and close, and once immediately on activation with the
                    // current value.
                    UpdateContentGridState();

                    if (isPaneOpen)
                    {
                        // Expand and scroll to the ObservableMenuItem
                        if (ViewModel.SelectedMenu is MenuItemModel selectedMenuItem)
                        {
                            // Done only on opening, because while closed the tree is not visible
                            // and there is nothing to scroll.
                            this.ExpandAndScrollTreeToItem(selectedMenuItem);
                        }
                    }
                })
                .DisposeWith(d);

            Observable.FromEventPattern(this.PaneContentBorder, "PointerPressed")
                .Subscribe(_ =>
                {
                    // A press on the content area dismisses the pane only in Overlay mode, where
                    // it covers the content; in other display modes the pane stays as it is.
                    if (TestSplitView.DisplayMode == SplitViewDisplayMode.Overlay && ViewModel.IsPaneOpen)
                    {
                        ViewModel!.IsPaneOpen = false;
                    }
                })
                .DisposeWith(d);

            Observable.FromEventPattern(this.BreadcrumbBar, "SelectionChanged")
                .Select(x => x.EventArgs as SelectionChangedEventArgs)
                .Subscribe(x =>
                {
                    if (x.AddedItems is { Count: > 0 })
                    {
                        BreadcrumbBar.SelectedItem = null; // The existing list box looses on a system navigation

                        // Clearing the selection above raises SelectionChanged again with no added
                        // items, which the Count check skips, so only the real click gets here.
                        BreadcrumbItem item = (BreadcrumbItem)x.AddedItems[0];

                        MenuItemModel? currentMenuItem = ViewModel.SelectedMenu as MenuItemModel;

                        // Already at destination
                        if (currentMenuItem != null && item.Node.Id == currentMenuItem.Id)
                        {
                            return;
                        }

                        /**
                         * Need to walk the entire tree to reach the destination
                         * Start with the root and select each node in the path traversal.
                         */
                        IList<Guid> path = item.Node.Path;

                        // Walks the tree one level per id: for path [A, B, C], A is found among
                        // the roots, B among A's children and C among B's children, leaving
                        // destination = C. Each id must exist at its level, since First throws
                        // when nothing matches; an empty path leaves destination null, which is
                        // then assigned as the selection.
                        List<MenuItemModel> nodes = ViewModel!.NavigationItems.ToList();
                        MenuItemModel? destination = null;

                        foreach (Guid id in path)
                        {
                            destination = nodes.First(i => i.Id == id);
                            nodes = destination.Children.ToList();
                        }

                        ViewModel.SelectedMenu = destination;
                        // The null-conditional keeps the log call from throwing when the path was
                        // empty.
                        this.Log().Info(destination?.Content);
                    }
                })
                .DisposeWith(d);

            Observable.FromEventPattern(this, "SizeChanged")
                .Select(x => x.EventArgs as SizeChangedEventArgs)
                .Subscribe(x =>
                {
                    if (x != null)
                    {
                        // The new width is passed on each resize so the pane layout can follow the
                        // window size.
                        AdjustPaneLayout(x.NewSize.Width);
                    }
                })
                .DisposeWith(d);

            Observable.FromEventPattern(this.TestTreeView, "SelectionChanged")
                .Select(x => x.EventArgs as SelectionChangedEventArgs)
                .Subscribe(x =>
                {
                    if (x == null)
                    {
                        return;
                    }

                    // A deselection with nothing newly selected restores the removed item as
                    // SelectedMenu, so the tree never ends up with no selection.
                    if (((x.AddedItems == null || x.AddedItems.Count <= 0) && x.RemovedItems.Count > 0))
                    {
                        ViewModel.SelectedMenu = x.RemovedItems[0];
                        // Marks the event handled so later handlers treat the deselection as
                        // already dealt with.
                        x.Handled = true;
                        return;
                    }

                    if (x.AddedItems != null && x.AddedItems.Count > 0)
                    {
                        MenuItemModel selection = (MenuItemModel)x.AddedItems[0];

                        // True only when the clicked item's Id differs from the current
                        // selection's Id, so re-clicking the selected node does not expand it
                        // again.
                        Boolean isNewSelection = ((ViewModel.SelectedMenu as MenuItemModel)?.Id ?? Guid.Empty) != selection.Id;

                        TreeViewItem? item = (TreeViewItem?)TestTreeView.TreeContainerFromItem(selection);
                        // Only nodes that have children are expanded; leaf nodes have nothing to
                        // open.
                        if (item != null && item.ItemCount > 0)
                        {
                            if (isNewSelection)
                            {
                                item.IsExpanded = true;
                            }
                        }
                    }
                })
                .DisposeWith(d);

            /*   Occurs when there is a version difference between setting values */
            this.ViewModel.EvaluateVersionChange
                .ObserveOn(ViewModel!.MainThreadScheduler)
                .Subscribe(_ => RequestShowDialog())
                .DisposeWith(d);

            /**
             * Need to shift focus from the TaskDialog button to the dialog itself, this enables arrow key functionality.
             * Dispatcher needed to ensure the controls are rendered before attempting to change focus within the dialog.
             */
            Observable.FromEventPattern(this.TaskDialog, "Opened")
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Select(x => x.EventArgs as EventArgs)
                .Subscribe(TryShiftFocusToTaskDialog)
                .DisposeWith(d);

            /**
             * KeyboardAccelerators are an event on the AppContainer (App.axaml) that is invoked on a key down event.
             * However, if any other control sets Handled to true, the shortcut will no longer work.
             * So, an event handler needs to be set up here to capture the event of the AutoCompleteBox key presses.
             */
            Observable.FromEventPattern(this.SearchBox, "KeyUp")
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe(pattern =>
                {
                    if (pattern.Sender is not AutoCompleteControl control)
                    {
                        return;
                    }

                    // The keyboard handler checks the args before touching them, since the event
                    // is raised through a general event pattern.
                    KeyEventArgs? args = pattern.EventArgs as KeyEventArgs;

                    if (args == null)
                    {
                        return;
                    }

                    // Enter
                    if (args is { Handled: false, Key: Key.Enter })
                    {
                        // Enter is acted on only if no earlier handler consumed it; setting
                        // Handled afterwards stops later KeyUp handlers from acting on the same
                        // key.
                        ApplySearch();
                        args.Handled = true;
                    }
                })
                .DisposeWith(d);

            // The second match case of the search can activate on popup close.
            // A pick from the list selects its item after the drop-down has closed (arrow keys select with it open).
            Observable.FromEventPattern(this.SearchBox, "SelectionChanged")
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Where(_ => SearchBox is { IsDropDownOpen: false, SelectedItem: not null })
                .Subscribe(_ => ApplySearch())
                .DisposeWith(d);

            Disposable.Create(() =>
                {
                }
            ).DisposeWith(d);

        });
    }
}
