/*
 * Connects a database-write action editor to its view model inside WhenActivated, so each binding
 * and event subscription made there is disposed when the view deactivates. A variable picker, a
 * priority picker, a comparison value and a TTL input each get a title, a title tooltip and a
 * comment info marker. The comparison value appears as a dropdown or as a numeric input depending
 * on CompareValueViewType. User edits go back through ValidateAndSetViewValue or TtlValue, and the
 * view model pushes values to the controls through SetViewValue and TtlValue. A search dialog with
 * an autocomplete box applies its search on Enter or on a left click in its popup.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using Customizer.ViewModels.Control.ActionItem;
using System.Linq;
using BeldaVan.Models;
using Customizer.Models;
using Avalonia.Collections;
using Generated;

namespace Customizer.Views.Control.ActionItem;

public partial class DatabaseWriteView : ViewBase<DatabaseWriteViewModel>
{
    /// <summary>
    /// The constructor loads the XAML first, because every named control used below (SearchBox,
    /// MainGrid and the rest) is only available after InitializeComponent.
    /// </summary>
    public DatabaseWriteView()
    {
        InitializeComponent();

        // The populator is set once at construction rather than on each activation, so it survives
        // deactivation and later reactivation.
        SearchBox.AsyncPopulator = AsyncPopulator;

        // On Activated
        this.WhenActivated(d =>
        {
            // Variable Selection
            this.OneWayBind(ViewModel, vm => vm.DatabaseIdCollection, v => v.VariableBox.ItemsSource).DisposeWith(d);
            // This is bound after ItemsSource, so the selected index is applied to the loaded
            // collection rather than to an empty list.
            this.Bind(ViewModel, vm => vm.DatabaseIndex, v => v.VariableBox.SelectedIndex).DisposeWith(d);
            // Any change of variable re-measures the layout, because the selected item's text can
            // change the width the column needs.
            Observable.FromEventPattern(VariableBox, "SelectionChanged").ObserveOn(ViewModel.MainThreadScheduler).Subscribe(x =>
            {
                // FindAncestorOfType returns the nearest enclosing Grid. The handler indexes its
                // column 2 without a null check, so this view is expected to sit inside a Grid
                // with at least three columns.
                var dialogColumn = MainGrid.FindAncestorOfType<Grid>();
                // Setting 0* and then 1* changes the property twice, which forces the grid to
                // recompute its star sizing. Assigning 1* alone to a column that is already 1*
                // would be no change, and the layout would not update.
                MainGrid.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Star);
                MainGrid.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);

                // The same reset on InnerGrid column 0, which appears to hold the variable picker.
                InnerGrid.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Star);
                InnerGrid.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);

                // MainGrid column 3 is reset by every resizing handler in this view, so each one
                // re-measures it.
                MainGrid.ColumnDefinitions[3].Width = new GridLength(0, GridUnitType.Star);
                MainGrid.ColumnDefinitions[3].Width = new GridLength(1, GridUnitType.Star);

                // Column 2 of the enclosing grid is reset too, so the surrounding dialog
                // re-divides its space after this view changes size.
                dialogColumn.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Star);
                dialogColumn.ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star);
            }).DisposeWith(d);

            // Title
            this.OneWayBind(ViewModel, vm => vm.VariableTitle, v => v.VariableTitle.Text).DisposeWith(d);
            // The title text is repeated as its tooltip, so the full text can still be read when
            // the layout leaves it little room.
            ViewModel.WhenAnyValue(x => x.VariableTitle).ObserveOn(ViewModel.MainThreadScheduler).Subscribe(x => ToolTip.SetTip(VariableTitle, x)).DisposeWith(d);

            // Comment Handling
            ViewModel.WhenAnyValue(x => x.VariableComment).ObserveOn(ViewModel.MainThreadScheduler).Subscribe(x =>
            {
                // Whitespace-only comments count as none. For example, "  " hides the marker and
                // clears its tooltip.
                bool isComment = !string.IsNullOrWhiteSpace(x);
                // The right margin of 5 is only needed while the marker is visible. When hidden,
                // only the vertical margin of 2 is kept.
                VariableInfo.Margin = isComment ? new Avalonia.Thickness(0, 2, 5, 2) : new Avalonia.Thickness(0, 2);
                VariableInfo.IsVisible = isComment;
                // The tooltip is set to null when there is no comment, so a stale comment from an
                // earlier value never shows.
                ToolTip.SetTip(VariableInfo, isComment ? x : null);
            }).DisposeWith(d);

            // Priority Selection
            this.OneWayBind(ViewModel, vm => vm.PriorityCollection, v => v.PriorityBox.ItemsSource).DisposeWith(d);
            // The priority index binds two ways in the same way as the variable index, after its
            // ItemsSource.
            this.Bind(ViewModel, vm => vm.PriorityIndex, v => v.PriorityBox.SelectedIndex).DisposeWith(d);
            // A priority change re-measures InnerGrid column 6 instead of column 0, together with
            // the same outer columns.
            Observable.FromEventPattern(PriorityBox, "SelectionChanged").ObserveOn(ViewModel.MainThreadScheduler).Subscribe(x =>
            {
                var dialogColumn = MainGrid.FindAncestorOfType<Grid>();
                // The 0* then 1* pair forces the grid to recompute star widths, as in the variable
                // handler.
                InnerGrid.ColumnDefinitions[6].Width = new GridLength(0, GridUnitType.Star);
                InnerGrid.ColumnDefinitions[6].Width = new GridLength(1, GridUnitType.Star);

                // Resetting MainGrid column 3 keeps the outer grid in step with the resized inner
                // column.
                MainGrid.ColumnDefinitions[3].Width = new GridLength(0, GridUnitType.Star);
                MainGrid.ColumnDefinitions[3].Width = new GridLength(1, GridUnitType.Star);

                // The enclosing dialog grid's column 2 is re-divided here as well.
                dialogColumn.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Star);
                dialogColumn.ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star);
            }).DisposeWith(d);

            // Title
            this.OneWayBind(ViewModel, vm => vm.PriorityTitle, v => v.PriorityTitle.Text).DisposeWith(d);
            // The tooltip mirrors the priority title.
            ViewModel.WhenAnyValue(x => x.PriorityTitle).ObserveOn(ViewModel.MainThreadScheduler).Subscribe(x => ToolTip.SetTip(PriorityTitle, x)).DisposeWith(d);

            // Comment Handling
            ViewModel.WhenAnyValue(x => x.PriorityComment).ObserveOn(ViewModel.MainThreadScheduler).Subscribe(x =>
            {
                // The same comment rule applies as for the variable: only non-whitespace text
                // shows the marker.
                bool isComment = !string.IsNullOrWhiteSpace(x);
                // The margin depends on visibility, as with the variable marker.
                PriorityInfo.Margin = isComment ? new Avalonia.Thickness(0, 2, 5, 2) : new Avalonia.Thickness(0, 2);
                PriorityInfo.IsVisible = isComment;
                // The tooltip is cleared when there is no comment.
                ToolTip.SetTip(PriorityInfo, isComment ? x : null);
            }).DisposeWith(d);

            // Comparison related updates
            this.OneWayBind(ViewModel, vm => vm.CompareValueDropdownItems, v => v.CompareValueDropdownInput.ItemsSource).DisposeWith(d);
            // The numeric input's range and step follow the view model, so its spin buttons and
            // clamping track the chosen variable.
            this.OneWayBind(ViewModel, vm => vm.Minimum, v => v.CompareValueNumberInput.Minimum).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.Maximum, v => v.CompareValueNumberInput.Maximum).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.Increment, v => v.CompareValueNumberInput.Increment).DisposeWith(d);
            // DecimalPlaces becomes a numeric format string. For example, 2 gives "N2", so 1234.5
            // shows with two decimals and culture-specific group separators.
            this.OneWayBind(ViewModel, vm => vm.DecimalPlaces, v => v.CompareValueNumberInput.FormatString, x => $"N{x}").DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.UnitString, v => v.CompareValueNumberUnitBlock.Text).DisposeWith(d);

            // Dropdown or numeric input by view type, unit block shown only when the unit string is non-empty
            ViewModel.WhenAnyValue(x => x.UnitString, x2 => x2.CompareValueViewType).Subscribe(x =>
            {
                // unitString stays empty for dropdown types, so the unit column collapses even
                // when the view model has a unit string.
                string unitString = string.Empty;

                // Exists, ExistsCommon, Toggle and ProcessToggle show the dropdown. Every other
                // view type shows the numeric input and may show a unit.
                if (x.Item2 is ViewType.Exists or ViewType.ExistsCommon or ViewType.Toggle or ViewType.ProcessToggle)
                {
                    CompareValueNumberInput.IsVisible = false;
                    CompareValueDropdownInput.IsVisible = true;
                }
                else
                {
                    unitString = x.Item1;
                    CompareValueDropdownInput.IsVisible = false;
                    CompareValueNumberInput.IsVisible = true;
                }

                if (string.IsNullOrWhiteSpace(unitString))
                {
                    // A width of 0 pixels collapses the unit column entirely, so hiding the text
                    // block leaves no gap.
                    CompareValueNumberGrid.ColumnDefinitions[1].Width = new GridLength(0, GridUnitType.Pixel);
                    CompareValueNumberUnitBlock.IsVisible = false;
                }
                else
                {
                    // Auto sizing lets the unit column take exactly the width of the unit text.
                    CompareValueNumberGrid.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Auto);
                    CompareValueNumberUnitBlock.IsVisible = true;
                }
            }).DisposeWith(d);

            // Comparison value setter
            ViewModel.SetViewValue.ObserveOn(ViewModel.MainThreadScheduler).Subscribe(x =>
            {
                // INFO: Check with the valid control / group check based on ViewType rather than unit string
                if (ViewModel.CompareValueViewType is ViewType.Exists or ViewType.ExistsCommon or ViewType.Toggle)
                {
                    // For Exists, ExistsCommon and Toggle, the incoming display value is turned
                    // back into the parameter's raw value, so the matching dropdown entry can be
                    // found.
                    double newValue = decimal.ToDouble(x.Value);
                    double valueScaled = (double)ViewModel.Host.ConvertToDefaultUnit(ViewModel._valueTargetParameter, newValue)!;

                    // get value toggle dropdown idx object
                    uint value = (uint)ViewModel._valueTargetParameter.ToRaw(valueScaled);
                    // Array.IndexOf returns -1 when the raw value is not among
                    // CompareValueDropdownValues, and -1 leaves the dropdown with no selection.
                    int idx = Array.IndexOf(ViewModel.CompareValueDropdownValues, (int)value);
                    CompareValueDropdownInput.SelectedIndex = idx;
                }
                else if (ViewModel.CompareValueViewType is ViewType.ProcessToggle)
                {
                    // Dropdown index is 1 once the value reaches the parameter maximum
                    decimal newDecimalValue = x.Value;
                    // ProcessToggle has two entries. The parameter's Max is scaled and then
                    // converted to display units, to compare it with the incoming value.
                    double maxScaled = (double)ViewModel._valueTargetParameter.ToScaled(ViewModel._valueTargetParameter.Max);

                    // For example, if Max displays as 1, an incoming 1 selects index 1 and 0.5
                    // selects index 0.
                    bool check = newDecimalValue >= Convert.ToDecimal((double)ViewModel.Host.ConvertForDisplay(ViewModel._valueTargetParameter, maxScaled)!);

                    CompareValueDropdownInput.SelectedIndex = check ? 1 : 0;
                }
                else
                {
                    // Numeric view types receive the value unchanged.
                    CompareValueNumberInput.Value = x;
                }
            }).DisposeWith(d);

            // View change after validation
            Observable.FromEventPattern(CompareValueNumberInput, "ValueChanged").ObserveOn(ViewModel.MainThreadScheduler).Select(x => x.EventArgs as NumericUpDownValueChangedEventArgs).Subscribe(x =>
            {
                // Either value can be null here: a cast that fails on the event args, or a view
                // model not yet set.
                if (x is null || ViewModel is null) return;

                // A cleared input has no NewValue. In that case the previous value is validated
                // again, so the view model never receives an empty comparison value from this box.
                if (!x.NewValue.HasValue)
                {
                    // The return stops the null NewValue from also being validated below.
                    ViewModel.ValidateAndSetViewValue(x.OldValue);
                    return;
                }

                // Typed or spun values go through the view model's validation rather than being
                // stored directly.
                ViewModel.ValidateAndSetViewValue(x.NewValue);
            }).DisposeWith(d);

            // Value Length Divider Sizes
            Observable.FromEventPattern(CompareValueNumberInput, "LostFocus").ObserveOn(ViewModel.MainThreadScheduler).Subscribe(x =>
            {
                // Leaving the numeric input re-measures the columns, since the edited number's
                // width may have changed.
                var dialogColumn = MainGrid.FindAncestorOfType<Grid>();
                // InnerGrid column 0 is reset here with the 0* then 1* pair.
                InnerGrid.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Star);
                InnerGrid.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);

                // MainGrid column 3 is reset as in the other resizing handlers.
                MainGrid.ColumnDefinitions[3].Width = new GridLength(0, GridUnitType.Star);
                MainGrid.ColumnDefinitions[3].Width = new GridLength(1, GridUnitType.Star);

                // The enclosing dialog's column 2 is re-divided too.
                dialogColumn.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Star);
                dialogColumn.ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star);
            }).DisposeWith(d);

            // DropDown View Change and Value Divider
            Observable.FromEventPattern(CompareValueDropdownInput, "SelectionChanged").ObserveOn(ViewModel.MainThreadScheduler).Select(x => x.EventArgs as SelectionChangedEventArgs).Subscribe(x =>
            {
                // Length dividers
                var dialogColumn = MainGrid.FindAncestorOfType<Grid>();
                // The width resets run before the guard below, so they also happen when the
                // selection is cleared to -1.
                InnerGrid.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Star);
                InnerGrid.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);

                // MainGrid column 3 follows the inner reset.
                MainGrid.ColumnDefinitions[3].Width = new GridLength(0, GridUnitType.Star);
                MainGrid.ColumnDefinitions[3].Width = new GridLength(1, GridUnitType.Star);

                // The enclosing dialog grid is re-divided last.
                dialogColumn.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Star);
                dialogColumn.ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star);

                // View value change
                if (x is null || ViewModel is null || CompareValueDropdownInput.SelectedIndex < 0) return;

                // This reverses the SetViewValue path. The selected index picks a raw value, which
                // is scaled, then converted to display units, then validated as a decimal.
                uint rawValue = (uint)ViewModel.CompareValueDropdownValues[CompareValueDropdownInput.SelectedIndex];
                // For example, index 1 reads CompareValueDropdownValues[1], and ToScaled turns
                // that raw number into the parameter's scaled value.
                double unitValue = (double)ViewModel._valueTargetParameter.ToScaled(rawValue)!;
                double val = (double)ViewModel.Host.ConvertForDisplay(ViewModel._valueTargetParameter, unitValue)!;

                // The dropdown choice enters the view model through the same validation as typed
                // numbers.
                ViewModel.ValidateAndSetViewValue(Convert.ToDecimal(val));
            }).DisposeWith(d);

            // Title
            this.OneWayBind(ViewModel, vm => vm.CompareTitle, v => v.CompareValTitle.Text).DisposeWith(d);
            ViewModel.WhenAnyValue(x => x.CompareTitle).ObserveOn(ViewModel.MainThreadScheduler).Subscribe(x => ToolTip.SetTip(CompareValTitle, x)).DisposeWith(d);

            // Comment Handling
            ViewModel.WhenAnyValue(x => x.CompareComment).ObserveOn(ViewModel.MainThreadScheduler).Subscribe(x =>
            {
                bool isComment = !string.IsNullOrWhiteSpace(x);
                CompareValInfo.Margin = isComment ? new Avalonia.Thickness(0, 2, 5, 2) : new Avalonia.Thickness(0, 2);
                CompareValInfo.IsVisible = isComment;
                ToolTip.SetTip(CompareValInfo, isComment ? x : null);
            }).DisposeWith(d);

            // Ttl initial setup
            ViewModel.WhenAnyValue(x => x.TtlValue).ObserveOn(ViewModel.MainThreadScheduler).Subscribe(x =>
            {
                // The view model's TTL is pushed into the input, both at activation and whenever
                // it changes.
                TtlInput.Value = x;
            }).DisposeWith(d);

            // Ttl manual keyboard change
            Observable.FromEventPattern(TtlInput, "ValueChanged").ObserveOn(ViewModel.MainThreadScheduler).Select(x => x.EventArgs as NumericUpDownValueChangedEventArgs).Subscribe(x =>
            {
                if (x is null || ViewModel is null) return;

                // A cleared box falls back to OldValue, so emptying the field does not overwrite
                // TtlValue with the missing new value.
                ViewModel.TtlValue = x.NewValue.HasValue ? x.NewValue : x.OldValue;
            }).DisposeWith(d);

            // Ttl lost focus fall back to cached value
            Observable.FromEventPattern(TtlInput, "LostFocus").ObserveOn(ViewModel.MainThreadScheduler).Subscribe(x =>
            {
                // ??= restores the cached TTL only when the box was left empty; a typed value
                // stays as it is.
                TtlInput.Value ??= ViewModel.TtlValue;

                // Value Length Divider Sizes
                var dialogColumn = MainGrid.FindAncestorOfType<Grid>();
                // InnerGrid column 3 is reset for the TTL field.
                InnerGrid.ColumnDefinitions[3].Width = new GridLength(0, GridUnitType.Star);
                InnerGrid.ColumnDefinitions[3].Width = new GridLength(1, GridUnitType.Star);

                // MainGrid column 3 is reset for the TTL field as well.
                MainGrid.ColumnDefinitions[3].Width = new GridLength(0, GridUnitType.Star);
                MainGrid.ColumnDefinitions[3].Width = new GridLength(1, GridUnitType.Star);

                // The enclosing dialog re-divides its column 2 after the TTL edit.
                dialogColumn.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Star);
                dialogColumn.ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star);
            }).DisposeWith(d);

            // Ttl
            this.OneWayBind(ViewModel, vm => vm.TtlTitle, v => v.TtlTitle.Text).DisposeWith(d);
            // The tooltip mirrors the TTL title.
            ViewModel.WhenAnyValue(x => x.TtlTitle).ObserveOn(ViewModel.MainThreadScheduler).Subscribe(x => ToolTip.SetTip(TtlTitle, x)).DisposeWith(d);

            // Comment Handling
            ViewModel.WhenAnyValue(x => x.TtlComment).ObserveOn(ViewModel.MainThreadScheduler).Subscribe(x =>
            {
                // The TTL comment marker follows the same whitespace rule as the other fields.
                bool isComment = !string.IsNullOrWhiteSpace(x);
                // The margin depends on visibility, as with the other markers.
                TtlInfo.Margin = isComment ? new Avalonia.Thickness(0, 2, 5, 2) : new Avalonia.Thickness(0, 2);
                TtlInfo.IsVisible = isComment;

                // The tooltip is cleared when the TTL comment is blank.
                ToolTip.SetTip(TtlInfo, isComment ? x : null);

            }).DisposeWith(d);

            // Search box
            Observable.FromEventPattern(VariableSearchButton, "Click").Select(x => x.EventArgs as RoutedEventArgs).Subscribe(RequestShowDialog).DisposeWith(d);

            // Focus on the tile dialog
            Observable.FromEventPattern(VariableSearchDialog, "Opened").ObserveOn(ViewModel.MainThreadScheduler).Select(x => x.EventArgs as EventArgs).Subscribe(TryShiftFocusToTaskDialog).DisposeWith(d);

            // enter press
            Observable.FromEventPattern(SearchBox, "KeyUp").ObserveOn(ViewModel.MainThreadScheduler).Subscribe(pattern =>
            {
                // Only key events whose sender is an AutoCompleteBox are handled.
                if (pattern.Sender is not AutoCompleteBox) return;

                var e = pattern.EventArgs as Avalonia.Input.KeyEventArgs;
                if (e is null) return;

                // Only an Enter press not already handled applies the search. Marking it handled
                // keeps later handlers from acting on the same key.
                if (e is { Handled: false, Key: Avalonia.Input.Key.Enter })
                {
                    ApplySearch();
                    e.Handled = true;
                }
            }).DisposeWith(d);

            // The popup is looked up once, at activation. If none is found in the search box's
            // visual tree at that moment, no pointer handler is attached.
            var searchbox = SearchBox.FindDescendantOfType<Avalonia.Controls.Primitives.Popup>();
            if (searchbox is not null)
            {
                Observable.FromEventPattern(searchbox, "PointerReleased").ObserveOn(ViewModel.MainThreadScheduler).Select(x => x.EventArgs as Avalonia.Input.PointerReleasedEventArgs).Subscribe(args =>
                {
                    // The handler returns when the event args do not cast to
                    // PointerReleasedEventArgs.
                    if (args is null) return;

                    // A left-button release not already handled, such as picking a suggestion from
                    // the popup, applies the search and marks the event handled.
                    if (args is { Handled: false, InitialPressMouseButton: Avalonia.Input.MouseButton.Left })
                    {
                        ApplySearch();
                        args.Handled = true;
                    }
                }).DisposeWith(d);
            }

            // Initial update when the dialog opens
            ViewModel.ValidateAndSetViewValue(ViewModel.Value);
        });
    }
}
