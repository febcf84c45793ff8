/*
 * An Avalonia view for a database-write action item that binds two database-ID combo boxes, a
 * priority combo box and a TTL numeric input to a DatabaseWriteRefViewModel, and keeps their
 * titles, tooltips and optional info markers in step with the view model. All subscriptions are
 * created inside WhenActivated and disposed when the view deactivates. Two search buttons open one
 * shared search dialog whose AutoCompleteBox is filled by AsyncPopulator. When the dialog is
 * confirmed, RequestShowDialog uses ApplySearch to settle on an item and writes its TargetIndex to
 * either the main or the compare index. Several handlers reset grid column widths after their
 * inputs change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Input.Platform;
using Avalonia.Reactive;
using Avalonia.VisualTree;
using BeldaVan.Models;
using Customizer.ViewModels.Control.ActionItem;
using FluentAvalonia.UI.Controls;
using ReactiveUI;
using Splat;
using Customizer.Models;
using TaskDialog = FluentAvalonia.UI.Controls.FATaskDialog;

namespace Customizer.Views.Control.ActionItem;

public partial class DatabaseWriteRefView : ViewBase<DatabaseWriteRefViewModel>
{
    public DatabaseWriteRefView()
    {
        InitializeComponent();
        // The populator is attached in the constructor rather than on activation, so the search
        // box filters with this view's logic from the moment it exists.
        SearchBox.AsyncPopulator = AsyncPopulator;
        
        // Every binding and event subscription below is added to d, so each one is torn down on
        // deactivation and rebuilt if the view is activated again.
        this.WhenActivated((d) =>
        {
            this.OneWayBind(ViewModel, (vm) => vm.DatabaseIdCollection, (view) => view.VariableBox.ItemsSource)
                .DisposeWith(d);
            this.Bind(ViewModel, (vm) => vm.DatabaseIndex, (view) => view.VariableBox.SelectedIndex)
                .DisposeWith(d);
            
            // The handler sets each affected column to 0 star and then to 1 star, so the width
            // property changes twice and the grids recompute column sizes for the new selection.
            // The final value is 1 star in every case. The null-forgiving FindAncestorOfType
            // requires MainGrid to sit inside another Grid.
            Observable.FromEventPattern(VariableBox, "SelectionChanged")
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe((x) =>
                {
                    var findAncestorOfType = MainGrid.FindAncestorOfType<Grid>()!;

                    MainGrid.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Star);
                    MainGrid.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
                    
                    findAncestorOfType.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Star);
                    findAncestorOfType.ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star);
                })
                .DisposeWith(d);
            
            this.OneWayBind(ViewModel, (vm) => vm.VariableTitle, (view) => view.VariableTitle.Text)
                .DisposeWith(d);
            // The title text is also used as its tooltip, so labels cut off by narrow columns can
            // still be read in full.
            ViewModel.WhenAnyValue((x) => x.VariableTitle)
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe((x) =>
                {
                    ToolTip.SetTip(VariableTitle, x);
                })
                .DisposeWith(d);
            ViewModel.WhenAnyValue((x) => x.VariableComment)
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe((x) =>
                {
                    // The info marker is shown only for a non-blank comment. When it is shown it
                    // gets a 5-unit right margin, and when it is hidden the margin falls back to 0
                    // horizontally and 2 vertically. A blank comment also clears the tooltip to
                    // null, so no empty tip appears.
                    bool isNotEmpty = !string.IsNullOrWhiteSpace(x);
                    VariableInfo.Margin = isNotEmpty ? new Thickness(0, 2, 5, 2) : new Thickness(0, 2);
                    VariableInfo.IsVisible = isNotEmpty;
                    ToolTip.SetTip(VariableInfo, isNotEmpty ? x : null);
                })
                .DisposeWith(d);

            this.OneWayBind(ViewModel, (vm) => vm.DatabaseIdCollection, (view) => view.CompareVariableBox.ItemsSource)
                .DisposeWith(d);
            this.Bind(ViewModel, (vm) => vm.CompareDatabaseIndex, (view) => view.CompareVariableBox.SelectedIndex)
                .DisposeWith(d);
            
            // A compare selection resizes three levels of columns: InnerGrid column 0, MainGrid
            // column 3 and column 2 of the enclosing grid.
            Observable.FromEventPattern(CompareVariableBox, "SelectionChanged")
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe((x) =>
                {
                    var findAncestorOfType = MainGrid.FindAncestorOfType<Grid>()!;

                    InnerGrid.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Star);
                    InnerGrid.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
                    
                    MainGrid.ColumnDefinitions[3].Width = new GridLength(0, GridUnitType.Star);
                    MainGrid.ColumnDefinitions[3].Width = new GridLength(1, GridUnitType.Star);
                    
                    findAncestorOfType.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Star);
                    findAncestorOfType.ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star);
                })
                .DisposeWith(d);
            
            this.OneWayBind(ViewModel, (vm) => vm.CompareTitle, (view) => view.CompareTitle.Text)
                .DisposeWith(d);
            ViewModel.WhenAnyValue((x) => x.CompareTitle)
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe((x) =>
                {
                    ToolTip.SetTip(CompareTitle, x);
                })
                .DisposeWith(d);
            ViewModel.WhenAnyValue((x) => x.CompareComment)
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe((x) =>
                {
                    bool isNotEmpty = !string.IsNullOrWhiteSpace(x);
                    CompareInfo.Margin = isNotEmpty ? new Thickness(0, 2, 5, 2) : new Thickness(0, 2);
                    CompareInfo.IsVisible = isNotEmpty;
                    ToolTip.SetTip(CompareInfo, isNotEmpty ? x : null);
                })
                .DisposeWith(d);
            
            this.OneWayBind(ViewModel, (vm) => vm.PriorityCollection, (view) => view.PriorityBox.ItemsSource)
                .DisposeWith(d);
            this.Bind(ViewModel, (vm) => vm.PriorityIndex, (view) => view.PriorityBox.SelectedIndex)
                .DisposeWith(d);
            
            // The priority box sits in InnerGrid column 6, so that column is reset along with the
            // same MainGrid and ancestor columns as the compare box.
            Observable.FromEventPattern(PriorityBox, "SelectionChanged")
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe((x) =>
                {
                    var findAncestorOfType = MainGrid.FindAncestorOfType<Grid>()!;

                    InnerGrid.ColumnDefinitions[6].Width = new GridLength(0, GridUnitType.Star);
                    InnerGrid.ColumnDefinitions[6].Width = new GridLength(1, GridUnitType.Star);
                    
                    MainGrid.ColumnDefinitions[3].Width = new GridLength(0, GridUnitType.Star);
                    MainGrid.ColumnDefinitions[3].Width = new GridLength(1, GridUnitType.Star);
                    
                    findAncestorOfType.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Star);
                    findAncestorOfType.ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star);
                })
                .DisposeWith(d);
            
            this.OneWayBind(ViewModel, (vm) => vm.PriorityTitle, (view) => view.PriorityTitle.Text)
                .DisposeWith(d);
            ViewModel.WhenAnyValue((x) => x.PriorityTitle)
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe((x) =>
                {
                    ToolTip.SetTip(PriorityTitle, x);
                })
                .DisposeWith(d);
            ViewModel.WhenAnyValue((x) => x.PriorityComment)
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe((x) =>
                {
                    bool isNotEmpty = !string.IsNullOrWhiteSpace(x);
                    PriorityInfo.Margin = isNotEmpty ? new Thickness(0, 2, 5, 2) : new Thickness(0, 2);
                    PriorityInfo.IsVisible = isNotEmpty;
                    ToolTip.SetTip(PriorityInfo, isNotEmpty ? x : null);
                })
                .DisposeWith(d);
            
            // This pushes the view-model value into the input, and the ValueChanged subscription
            // below carries edits back the other way, giving a manual two-way binding.
            ViewModel.WhenAnyValue((x) => x.TtlValue)
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe((x) =>
                {
                    TtlInput.Value = x;
                })
                .DisposeWith(d);
            
            Observable.FromEventPattern(TtlInput, "ValueChanged")
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Select((x) => x.EventArgs as NumericUpDownValueChangedEventArgs)
                .Subscribe((x) =>
                {
                    if (x == null || ViewModel == null) return;

                    // Clearing the box gives a null NewValue, so the previous value is kept. For
                    // example, clearing 30 yields NewValue null and OldValue 30, and TtlValue
                    // stays 30.
                    ViewModel.TtlValue = x.NewValue ?? x.OldValue;
                })
                .DisposeWith(d);   
            
            Observable.FromEventPattern(TtlInput, "LostFocus")
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe((x) =>
                {
                    // Because ValueChanged never writes null into TtlValue, an input left empty on
                    // losing focus is refilled with the last valid TTL.
                    if (TtlInput.Value == null)
                    {
                        TtlInput.Value = ViewModel.TtlValue;
                    }
                    
                    var findAncestorOfType = MainGrid.FindAncestorOfType<Grid>()!;

                    InnerGrid.ColumnDefinitions[3].Width = new GridLength(0, GridUnitType.Star);
                    InnerGrid.ColumnDefinitions[3].Width = new GridLength(1, GridUnitType.Star);
                    
                    MainGrid.ColumnDefinitions[3].Width = new GridLength(0, GridUnitType.Star);
                    MainGrid.ColumnDefinitions[3].Width = new GridLength(1, GridUnitType.Star);
                    
                    findAncestorOfType.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Star);
                    findAncestorOfType.ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star);
                })
                .DisposeWith(d);
            
            this.OneWayBind(ViewModel, (vm) => vm.TtlTitle, (view) => view.TtlTitle.Text)
                .DisposeWith(d);
            ViewModel.WhenAnyValue((x) => x.TtlTitle)
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe((x) =>
                {
                    ToolTip.SetTip(TtlTitle, x);
                })
                .DisposeWith(d);
            ViewModel.WhenAnyValue((x) => x.TtlComment)
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe((x) =>
                {
                    bool isNotEmpty = !string.IsNullOrWhiteSpace(x);
                    TtlInfo.Margin = isNotEmpty ? new Thickness(0, 2, 5, 2) : new Thickness(0, 2);
                    TtlInfo.IsVisible = isNotEmpty;
                    ToolTip.SetTip(TtlInfo, isNotEmpty ? x : null);
                })
                .DisposeWith(d);
            
            Observable.FromEventPattern(VariableSearchButton, "Click")
                .Select((x) => x.EventArgs as Avalonia.Interactivity.RoutedEventArgs)
                .Subscribe((args) =>
                {
                    RequestShowDialog(args, false);
                })
                .DisposeWith(d);
            
            Observable.FromEventPattern(CompareVariableSearchButton, "Click")
                .Select((x) => x.EventArgs as Avalonia.Interactivity.RoutedEventArgs)
                .Subscribe((args) =>
                {
                    RequestShowDialog(args, true);
                })
                .DisposeWith(d);
            
            // When the search dialog opens, focus is moved to its search box so the user can type
            // straight away.
            Observable.FromEventPattern(VariableSearchDialog, "Opened")
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Select((x) => x.EventArgs as EventArgs)
                .Subscribe(TryShiftFocusToTaskDialog)
                .DisposeWith(d);
            
            Observable.FromEventPattern(SearchBox, "KeyUp")
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe((pattern) =>
                {
                    // Only key-ups from the AutoCompleteBox that arrive as KeyEventArgs are
                    // considered, and events already marked handled are ignored.
                    if (pattern.Sender is not AutoCompleteBox) return;
                    if (pattern.EventArgs is not KeyEventArgs args) return;

                    if (!args.Handled)
                    {
                        if (args.Key == Key.Enter)
                        {
                            // Enter commits the typed text as a search. Marking the event handled
                            // stops later handlers from acting on the same key.
                            ApplySearch();
                            args.Handled = true;
                        }
                    }
                })
                .DisposeWith(d);
            
            // The popup is looked up once per activation. If it is not in the visual tree at that
            // moment, no pointer subscription is made for that activation.
            var popup = SearchBox.FindDescendantOfType<Popup>();
            if (popup != null)
            {
                Observable.FromEventPattern(popup, "PointerReleased")
                    .ObserveOn(ViewModel.MainThreadScheduler)
                    .Select((pattern) => pattern.EventArgs as PointerReleasedEventArgs)
                    .Subscribe((args) =>
                    {
                        if (args == null) return;

                        if (!args.Handled)
                        {
                            // A left-button release inside the suggestion popup commits the
                            // search, the same way Enter does.
                            if (args.InitialPressMouseButton == MouseButton.Left)
                            {
                                ApplySearch();
                                args.Handled = true;
                            }
                        }
                    })
                    .DisposeWith(d);
            }
        });
    }

    /// <summary>
    /// Focus can fail while the dialog is still appearing, so the method retries up to 20 times at
    /// 10 ms intervals, roughly 200 ms in all. It stops at the first success and gives up silently
    /// after the last try.
    /// </summary>
    private async void TryShiftFocusToTaskDialog(EventArgs args)
    {
        int counter = 0;
        while (counter < 20)
        {
            if (SearchBox.Focus())
            {
                // Stop focus shifting
                break;
            }
                        
            await Task.Delay(10);
            counter++;
        }
    }

    /// <summary>
    /// The isCompareValue flag chooses whether the dialog reads and writes CompareDatabaseIndex or
    /// DatabaseIndex. Preselecting the current item matters because ApplySearch does nothing while
    /// an item is selected. First requires a SearchItems entry whose TargetIndex equals the current
    /// index and throws otherwise.
    /// </summary>
    private async void RequestShowDialog(Avalonia.Interactivity.RoutedEventArgs? args, bool isCompareValue)
    {
        if (ViewModel == null) return;

        // Special care for Editing Existing commands
        if (isCompareValue)
        {    
            SearchBox.SelectedItem = ViewModel.SearchItems.First((x) => x.TargetIndex == ViewModel.CompareDatabaseIndex);
        }
        else
        {
            SearchBox.SelectedItem = ViewModel.SearchItems.First((x) => x.TargetIndex == ViewModel.DatabaseIndex);
        }
        
        // Apply some additional styling patch
        var findAncestorOfType = this.FindAncestorOfType<FATaskDialog>()!;
        // The first Border inside the enclosing FATaskDialog is hidden while the search dialog is
        // open and shown again at the end. The search dialog's own result does not affect this
        // restore step.
        var parentBorder = findAncestorOfType.FindDescendantOfType<Border>();
        if (parentBorder != null)
        {
            parentBorder.IsVisible = false;
        }
        
        // The result is read as a string. A null result, or any value other than "Ok", leaves both
        // indices unchanged.
        var result = await VariableSearchDialog.ShowAsync(true) as string;
        if (result != null)
        {
            if (result == "Ok" && ViewModel != null)
            {
                // If the user typed text without picking a suggestion, ApplySearch selects the
                // first item that matches before the index is read.
                ApplySearch();
                
                if (SearchBox.SelectedItem != null)
                {
                    // The cast assumes every selectable item is an AddressDataSearchModel. An item
                    // of any other type would throw here.
                    var selectedItem = (AddressDataSearchModel)SearchBox.SelectedItem;
                    if (isCompareValue)
                    {
                        ViewModel.CompareDatabaseIndex = selectedItem.TargetIndex;
                    }
                    else
                    {
                        ViewModel.DatabaseIndex = selectedItem.TargetIndex;
                    }
                    
                    this.Log().Info("Selected variable: " + selectedItem.Title + " " + selectedItem.TargetIndex);
                }
                else
                {
                    this.Log().Warn("Selected variable was not applied due to invalid search result");
                }
            }
        }
        
        if (parentBorder != null)
        {
            parentBorder.IsVisible = true;
        }
    }

    
    /// <summary>
    /// An item matches when any of its search terms contains the typed text, ignoring case. For
    /// example, "hp" matches a term "MaxHP". Matches are sorted by Title and then SubTitle. The
    /// query is lazy, so filtering runs only when the search box enumerates the result.
    /// </summary>
    private async Task<IEnumerable<object>> AsyncPopulator(string? searchText, CancellationToken cancellationToken)
    {
        var originalCollection = ViewModel?.SearchItems;
        // Null text, a missing view model or a cancelled request produces an empty suggestion list
        // instead of an exception.
        if (searchText == null || originalCollection == null || cancellationToken.IsCancellationRequested || ViewModel == null)
        {
            return await Task.FromResult(Enumerable.Empty<object>());
        }
        
        return await Task.FromResult(originalCollection
            .Where(x => x.SearchTerms.Any(term => term.Contains(searchText, StringComparison.OrdinalIgnoreCase)))
            .OrderBy(x => x.Title)
            .ThenBy(x => x.SubTitle));
    }

    private void ApplySearch()
    {
        // An existing selection always wins, so typed text never replaces an item the user picked
        // explicitly.
        if (SearchBox.SelectedItem != null) return;
        
        string? searchText = SearchBox.Text;
        if (!string.IsNullOrWhiteSpace(searchText))
        {
            // Attempt to find best match
            var firstTerm = SearchBox.ItemsSource?
                .OfType<AddressDataSearchModel>()
                .FirstOrDefault(x => x.SearchTerms.Any(term => term.Contains(searchText, StringComparison.OrdinalIgnoreCase)));
            // This takes the first match in ItemsSource order, not in the sorted order the
            // populator shows. With no match the selection stays null, and RequestShowDialog then
            // logs a warning instead of changing any index.
            if (firstTerm != null)
            {
                SearchBox.SelectedItem = firstTerm;
            }
        }
    }
}
