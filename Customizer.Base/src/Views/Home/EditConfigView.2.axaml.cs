/*
 * Connects EditConfigView to its view model each time the view is activated, and undoes that when
 * the activation ends. It binds the version selector, the four transform grids, the navigation
 * tree, the split pane, the command buttons, the breadcrumb bar and the content host. It then
 * subscribes to view-model and control events so that menu selection, pane state, window size,
 * breadcrumb clicks, version-change prompts and search input stay in sync with each other. Every
 * binding and subscription is added to the activation's CompositeDisposable, so none of them
 * outlive the activation that created them.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Customizer.Models;
using ReactiveUI;
using Splat;

namespace Customizer.Views.Home
{
    public partial class EditConfigView
    {
        /// <summary>
        /// Runs once per activation and expects ViewModel to be set already, because it reads
        /// ViewModel.Contract and ViewModel.MainThreadScheduler directly. Disposing d removes every
        /// binding and handler added here.
        /// </summary>
        private void OnActivated(CompositeDisposable d)
        {
            // The contract is set before the SelectedViewModel binding further down pushes a view
            // model into the host, so the host resolves its first view with this contract.
            TestViewHost.ViewContract = ViewModel.Contract;

            this.OneWayBind(
                ViewModel,
                vm => vm.CanChangeVersion,
                view => view.VersionBox.IsEnabled
            ).DisposeWith(d);

            this.OneWayBind(
                ViewModel,
                vm => vm.Versions,
                view => view.VersionBox.ItemsSource
            ).DisposeWith(d);

            // Two-way binding: choosing an item in VersionBox writes TargetVersion, and changes to
            // TargetVersion in the view model update the selection shown.
            this.Bind(
                ViewModel,
                vm => vm.TargetVersion,
                view => view.VersionBox.SelectedItem
            ).DisposeWith(d);

            this.OneWayBind(
                ViewModel,
                vm => vm.UnchangedTransformCollection,
                view => view.UnchangedDataGrid.ItemsSource
            ).DisposeWith(d);

            this.OneWayBind(
                ViewModel,
                vm => vm.AddedTransformCollection,
                view => view.AddedDataGrid.ItemsSource
            ).DisposeWith(d);

            this.OneWayBind(
                ViewModel,
                vm => vm.RemovedTransformCollection,
                view => view.RemovedDataGrid.ItemsSource
            ).DisposeWith(d);

            this.OneWayBind(
                ViewModel,
                vm => vm.ResetTransformCollection,
                view => view.ResetDataGrid.ItemsSource
            ).DisposeWith(d);

            this.OneWayBind(
                ViewModel,
                vm => vm.NavigationItems,
                view => view.TestTreeView.ItemsSource
            ).DisposeWith(d);

            // Two-way binding of the tree selection. The SelectionChanged handler further down
            // also reacts to tree selection, to expand nodes and to stop the tree from being left
            // with nothing selected.
            this.Bind(
                ViewModel,
                vm => vm.SelectedMenu,
                view => view.TestTreeView.SelectedItem
            ).DisposeWith(d);

            this.Bind(
                ViewModel,
                vm => vm.IsPaneOpen,
                view => view.TestSplitView.IsPaneOpen
            ).DisposeWith(d);

            // IsPaneOpen controls both the split pane and the tree's visibility, so the tree is
            // hidden whenever the pane is closed.
            this.OneWayBind(
                ViewModel,
                vm => vm.IsPaneOpen,
                view => view.TestTreeView.IsVisible
            ).DisposeWith(d);

            this.BindCommand(
                ViewModel,
                vm => vm.TogglePaneCommand,
                view => view.TestToggleButton
            ).DisposeWith(d);

            this.BindCommand(
                ViewModel,
                vm => vm.SaveCommand,
                view => view.SaveButton
            ).DisposeWith(d);

            this.BindCommand(
                ViewModel,
                vm => vm.ExportCommand,
                view => view.ExportButton
            ).DisposeWith(d);

            this.BindCommand(
                ViewModel,
                vm => vm.BackCommand,
                view => view.BackButton
            ).DisposeWith(d);

            this.OneWayBind(
                ViewModel,
                vm => vm.BreadcrumbItems,
                view => view.BreadcrumbBar.ItemsSource
            ).DisposeWith(d);

            this.OneWayBind(
                ViewModel,
                vm => vm.SelectedViewModel,
                view => view.TestViewHost.ViewModel
            ).DisposeWith(d);

            // Only MenuItemModel selections fill the child menu. Any other value becomes null,
            // which leaves zero children, a null ItemsSource, and both the wrapper and the
            // settings label hidden.
            this.WhenAnyValue(x => x.ViewModel!.SelectedMenu)
                .Select(x => x as MenuItemModel)
                .Subscribe(x =>
                {
                    PaneContentMenuWrapper.IsVisible = false;
                    var count = x?.Children?.Count ?? 0;
                    MenuItemsControl.ItemsSource = x?.Children;
                    // The settings label is shown only when Parameters exists and holds at least
                    // one entry.
                    SettingsLabel.IsVisible = x?.Parameters?.Any() == true;
                    PaneContentMenuWrapper.IsVisible = count > 0;
                    if (x != null)
                    {
                        ExpandAndScrollTreeToItem(x);
                        // The scroll is queued at Background priority, so it runs after dispatcher
                        // work of higher priority that is already pending, instead of running at
                        // once.
                        Dispatcher.UIThread.Post(() =>
                        {
                            ContentScrollView.ScrollToHome();
                        }, DispatcherPriority.Background);
                    }
                }).DisposeWith(d);

            this.WhenAnyValue(x => x.ViewModel!.IsPaneOpen)
                .Subscribe(x =>
                {
                    // The content grid state is refreshed on every change, whether the pane opens
                    // or closes. Tree expansion happens only when the pane opens, because the tree
                    // is hidden while the pane is closed.
                    UpdateContentGridState();

                    if (x)
                    {
                        if (ViewModel.SelectedMenu is MenuItemModel menuItem)
                        {
                            ExpandAndScrollTreeToItem(menuItem);
                        }
                    }
                })
                .DisposeWith(d);

            Observable
                .FromEventPattern(PaneContentBorder, nameof(PointerPressed))
                .Subscribe(x =>
                {
                    // A press on the pane content closes the pane only in Overlay mode, where the
                    // pane lies over the content. In other display modes the pane is left as it
                    // is.
                    if (TestSplitView.DisplayMode is SplitViewDisplayMode.Overlay &&
                        ViewModel.IsPaneOpen) ViewModel.IsPaneOpen = false;
                }).DisposeWith(d);

            Observable
                .FromEventPattern(BreadcrumbBar, nameof(SelectingItemsControl.SelectionChanged))
                .Select(x => x.EventArgs as SelectionChangedEventArgs)
                .Subscribe(x =>
                {
                    if (x.AddedItems != null && x.AddedItems.Count > 0)
                    {
                        // Clearing the breadcrumb selection lets the same breadcrumb be clicked
                        // again. The SelectionChanged event this raises has no added items, so the
                        // outer check ignores it.
                        BreadcrumbBar.SelectedItem = null;
                        var breadcrumbItem = (BreadcrumbItem)x.AddedItems[0];
                        // Clicking the breadcrumb for the menu that is already selected does
                        // nothing.
                        if (ViewModel!.SelectedMenu is MenuItemModel currentMenuItem && breadcrumbItem.Node.Id == currentMenuItem.Id)
                        {
                            return;
                        }
                        // Path is walked from the root down, one id per level. For a path [A, B],
                        // A is looked up among the top-level items and B among A's children, and B
                        // is selected. First throws if an id is missing at its level. An empty
                        // path leaves navigationItem null, which clears SelectedMenu.
                        var breadcrumbId = breadcrumbItem.Node.Path;
                        var navigationItems = ViewModel!.NavigationItems.ToList();
                        MenuItemModel? navigationItem = null;
                        foreach (var id in breadcrumbId)
                        {
                            navigationItem = navigationItems.First(i => i.Id == id);
                            navigationItems = navigationItem.Children.ToList();
                        }
                        ViewModel!.SelectedMenu = navigationItem;
                        this.Log().Info(navigationItem?.Content);
                    }
                }).DisposeWith(d);

            Observable
                .FromEventPattern(this, nameof(SizeChanged))
                .Select(x => x.EventArgs as SizeChangedEventArgs)
                .Subscribe(x =>
                {
                    // The new width is passed to AdjustPaneLayout on every resize. Events whose
                    // arguments are not SizeChangedEventArgs are ignored.
                    if (x is not null) AdjustPaneLayout(x.NewSize.Width);
                })
                .DisposeWith(d);

            Observable
                .FromEventPattern(TestTreeView, nameof(SelectingItemsControl.SelectionChanged))
                .Select(x => x.EventArgs as SelectionChangedEventArgs)
                .Subscribe(x =>
                {
                    if (x is null) return;

                    // A change that only removes an item would leave the tree with no selection.
                    // The removed item is written back as SelectedMenu, so some node always stays
                    // selected.
                    if (x.AddedItems == null || x.AddedItems.Count <= 0)
                    {
                        if (x.RemovedItems.Count > 0)
                        {
                            //prevent de-selecting node
                            ViewModel!.SelectedMenu = x.RemovedItems[0];
                            x.Handled = true;
                            return;
                        }
                    }

                    if (x.AddedItems is { Count: > 0 })
                    {
                        var menuItem = (MenuItemModel)x.AddedItems[0]!;
                        // The node is expanded only when it differs from the current SelectedMenu.
                        // When no MenuItemModel is selected, Guid.Empty is compared instead, so
                        // any real node counts as different.
                        var shouldExpand = ((ViewModel.SelectedMenu as MenuItemModel)?.Id ?? Guid.Empty) != menuItem.Id;
                        // TreeContainerFromItem returns null when no container exists for the
                        // item. Nodes without child items are not expanded either.
                        var treeViewItem = (TreeViewItem?)TestTreeView.TreeContainerFromItem(menuItem);
                        if (treeViewItem != null && treeViewItem.ItemCount > 0)
                        {
                            if (shouldExpand)
                            {
                                treeViewItem.IsExpanded = true;
                            }
                        }
                    }
                })
                .DisposeWith(d);

            // Version-change requests are moved onto the main-thread scheduler before the dialog
            // is requested, because showing a dialog touches UI controls.
            ViewModel!.EvaluateVersionChange
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe(x => RequestShowDialog())
                .DisposeWith(d);

            // When the TaskDialog opens, focus is moved into it on the main-thread scheduler.
            Observable
                .FromEventPattern(TaskDialog, nameof(FluentAvalonia.UI.Controls.TaskDialog.Opened))
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Select(x => x.EventArgs as EventArgs)
                .Subscribe(TryShiftFocusToTaskDialog)
                .DisposeWith(d);

            Observable
                .FromEventPattern(SearchBox, nameof(SearchBox.KeyUp))
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe(pattern =>
                {
                    if (pattern.Sender is not AutoCompleteBox)
                    {
                        return;
                    }

                    if (pattern.EventArgs is not KeyEventArgs eventArgs)
                    {
                        return;
                    }

                    // Enter runs the search only if no earlier handler has marked the key as
                    // handled. The event is then marked handled so later handlers do not act on it
                    // again.
                    if (eventArgs is not { Handled: true } && eventArgs.Key == Key.Enter)
                    {
                        ApplySearch();
                        eventArgs.Handled = true;
                    }
                })
                .DisposeWith(d);

            // The popup is looked up in the search box's visual tree at activation time. If it is
            // not found then, no release handler is attached for this activation.
            var popup = SearchBox.FindDescendantOfType<Popup>();
            if (popup != null)
            {
                Observable
                    .FromEventPattern(popup, nameof(PointerReleased))
                    .ObserveOn(ViewModel.MainThreadScheduler)
                    .Select(pattern => pattern.EventArgs as PointerReleasedEventArgs)
                    .Subscribe(args =>
                    {
                        if (args == null)
                        {
                            return;
                        }

                        // Only an unhandled release of the left mouse button on the popup, such as
                        // picking a suggestion, runs the search. The event is then marked handled.
                        if (args is
                            {
                                Handled: false,
                                InitialPressMouseButton: MouseButton.Left
                            })
                        {
                            ApplySearch();
                            args.Handled = true;
                        }
                    })
                    .DisposeWith(d);
            }

            Disposable
                .Create(() =>
                {

                })
                .DisposeWith(d);
        }

        /// <summary>
        /// Scrolls the content to its start straight away, unlike the posted, Background-priority
        /// scroll used when the menu selection changes.
        /// </summary>
        private void ScrollContentToHome()
        {
            ContentScrollView.ScrollToHome();
        }
    }
}
