/*
 * Wires the editor's controls to its view model: a variable picker, a priority picker, a compare
 * value shown either as a number box or as a dropdown, and a TTL number box, each with a title
 * carrying a tooltip and an info icon that appears only when a comment exists. Values reach the
 * controls through bindings and the SetViewValue stream. They flow back through ValueChanged and
 * SelectionChanged handlers that call ValidateAndSetViewValue or set TtlValue. After edits,
 * handlers reassign star widths on columns of MainGrid, InnerGrid and the nearest Grid enclosing
 * MainGrid so those grids lay out again. Every subscription joins the passed CompositeDisposable,
 * so disposing it detaches them all.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using Customizer.Interfaces;
using Customizer.Interfaces.Services;
using Customizer.Models;
using Customizer.Services;
using Customizer.Utilities;
using Customizer.ViewModels.Control.ActionItem;
using Customizer.ViewModels.PartsFilter;
using Generated;
using ReactiveUI;

namespace Customizer.Views.Control.ActionItem;

public partial class DatabaseWriteView : ViewBase<DatabaseWriteViewModel>
{
    /// <summary>
    /// Builds every binding and subscription against ViewModel and adds each to d. It reads
    /// ViewModel directly (for example ViewModel.MainThreadScheduler), so ViewModel must already be
    /// set when this runs.
    /// </summary>
    private void aun(CompositeDisposable d)
    {
        this.OneWayBind(ViewModel, vm => vm.DatabaseIdCollection, view => view.VariableBox.ItemsSource).DisposeWith(d);

        // Two-way binding: picking an entry writes DatabaseIndex, and a DatabaseIndex change from
        // the view model moves the selection.
        this.Bind(ViewModel, vm => vm.DatabaseIndex, view => view.VariableBox.SelectedIndex).DisposeWith(d);

        // Handlers run on MainThreadScheduler because they touch controls. Index access needs
        // MainGrid to have at least 4 columns, InnerGrid at least 1 and the enclosing grid at
        // least 3.
        Observable.FromEventPattern(VariableBox, "SelectionChanged").ObserveOn(ViewModel.MainThreadScheduler).Subscribe(x =>
        {
            var productDesignerGrid = MainGrid.FindAncestorOfType<Grid>();
            // Each width is set to 0* and then 1*. Assigning 1* alone to a column already at 1*
            // would be an equal value and raise no change, so the round trip forces the grid to
            // measure its columns again for the new content.
            MainGrid.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Star);
            MainGrid.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
            InnerGrid.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Star);
            InnerGrid.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
            MainGrid.ColumnDefinitions[3].Width = new GridLength(0, GridUnitType.Star);
            MainGrid.ColumnDefinitions[3].Width = new GridLength(1, GridUnitType.Star);
            productDesignerGrid.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Star);
            productDesignerGrid.ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star);
        }).DisposeWith(d);

        this.OneWayBind(ViewModel, vm => vm.VariableTitle, view => view.VariableTitle.Text).DisposeWith(d);

        // The tooltip repeats the title text, so a title cut off by a narrow column can still be
        // read in full.
        ViewModel.WhenAnyValue(x => x.VariableTitle).ObserveOn(ViewModel.MainThreadScheduler).Subscribe(x =>
        {
            ToolTip.SetTip(VariableTitle, x);
        }).DisposeWith(d);

        ViewModel.WhenAnyValue(x => x.VariableComment).ObserveOn(ViewModel.MainThreadScheduler).Subscribe(x =>
        {

            // A null, empty or whitespace-only comment hides the info icon. The icon's margin
            // (left, top, right, bottom) is 0,2,5,2 when it is shown and 0,2,0,2 when it is
            // hidden, so a hidden icon leaves no 5-pixel right gap.
            var isVisible = !string.IsNullOrWhiteSpace(x);
            VariableInfo.Margin = isVisible ? new Avalonia.Thickness(0, 2, 5, 2) : new Avalonia.Thickness(0, 2);
            VariableInfo.IsVisible = isVisible;
            ToolTip.SetTip(VariableInfo, isVisible ? x : null);
        }).DisposeWith(d);

        // PriorityHandler
        this.OneWayBind(ViewModel, vm => vm.PriorityCollection, view => view.PriorityBox.ItemsSource).DisposeWith(d);

        // Two-way, like DatabaseIndex: PriorityIndex and the selected priority follow each other.
        this.Bind(ViewModel, vm => vm.PriorityIndex, view => view.PriorityBox.SelectedIndex).DisposeWith(d);

        // Same relayout as the variable picker, but it touches InnerGrid column 6, so InnerGrid
        // needs at least 7 columns.
        Observable.FromEventPattern(PriorityBox, "SelectionChanged").ObserveOn(ViewModel.MainThreadScheduler).Subscribe(x =>
        {
            var productDesignerGrid = MainGrid.FindAncestorOfType<Grid>();
            InnerGrid.ColumnDefinitions[6].Width = new GridLength(0, GridUnitType.Star);
            InnerGrid.ColumnDefinitions[6].Width = new GridLength(1, GridUnitType.Star);
            MainGrid.ColumnDefinitions[3].Width = new GridLength(0, GridUnitType.Star);
            MainGrid.ColumnDefinitions[3].Width = new GridLength(1, GridUnitType.Star);
            productDesignerGrid.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Star);
            productDesignerGrid.ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star);
        }).DisposeWith(d);

        this.OneWayBind(ViewModel, vm => vm.PriorityTitle, view => view.PriorityTitle.Text).DisposeWith(d);

        ViewModel.WhenAnyValue(x => x.PriorityTitle).ObserveOn(ViewModel.MainThreadScheduler).Subscribe(x =>
        {
            ToolTip.SetTip(PriorityTitle, x);
        }).DisposeWith(d);

        ViewModel.WhenAnyValue(x => x.PriorityComment).ObserveOn(ViewModel.MainThreadScheduler).Subscribe(x =>
        {
            var isVisible = !string.IsNullOrWhiteSpace(x);
            PriorityInfo.Margin = isVisible ? new Avalonia.Thickness(0, 2, 5, 2) : new Avalonia.Thickness(0, 2);
            PriorityInfo.IsVisible = isVisible;
            ToolTip.SetTip(PriorityInfo, isVisible ? x : null);
        }).DisposeWith(d);

        // Comp Val Handler
        this.OneWayBind(ViewModel, vm => vm.CompareValueDropdownItems, view => view.CompareValueDropdownInput.ItemsSource).DisposeWith(d);

        this.OneWayBind(ViewModel, vm => vm.Minimum, view => view.CompareValueNumberInput.Minimum).DisposeWith(d);

        this.OneWayBind(ViewModel, vm => vm.Maximum, view => view.CompareValueNumberInput.Maximum).DisposeWith(d);

        this.OneWayBind(ViewModel, vm => vm.Increment, view => view.CompareValueNumberInput.Increment).DisposeWith(d);

        // Builds a standard .NET numeric format string from the decimal count: DecimalPlaces 2
        // gives "N2", so 1234.5 shows as 1,234.50 under an English culture.
        this.OneWayBind(ViewModel, vm => vm.DecimalPlaces, view => view.CompareValueNumberInput.FormatString, x =>
            $"N{x}"
        ).DisposeWith(d);

        this.OneWayBind(ViewModel, vm => vm.UnitString, view => view.CompareValueNumberUnitBlock.Text).DisposeWith(d);

        // Runs whenever either UnitString or CompareValueViewType changes; Item1 is the unit and
        // Item2 the view type. No ObserveOn is used here, unlike most other handlers.
        ViewModel.WhenAnyValue(x => x.UnitString, x2 => x2.CompareValueViewType).Subscribe(x =>
        {
            string valToSet = string.Empty;
            // All four dropdown-style types hide the number box. valToSet then stays empty, so the
            // unit column collapses even if UnitString has text.
            if(x.Item2 is ViewType.IntegerDropdown or ViewType.RealDropdown or ViewType.CheckBox or ViewType.Position)
            {
                CompareValueNumberInput.IsVisible = false;
                CompareValueDropdownInput.IsVisible = true;
            }
            else
            {
                valToSet = x.Item1;
                CompareValueDropdownInput.IsVisible = false;
                CompareValueNumberInput.IsVisible = true;
            }

            // The unit column is 0 px and the unit hidden when there is no unit to show. With a
            // unit such as "mm" on a number view, the column becomes Auto and sizes to the text.
            if(string.IsNullOrWhiteSpace(valToSet))
            {
                CompareValueNumberGrid.ColumnDefinitions[1].Width = new GridLength(0, GridUnitType.Pixel);
                CompareValueNumberUnitBlock.IsVisible = false;
            }
            else
            {
                CompareValueNumberGrid.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Auto);
                CompareValueNumberUnitBlock.IsVisible = true;
            }
        }).DisposeWith(d);

        // Pushes a value from the view model into whichever control the current view type uses.
        // The dropdown cases map the value back to an entry index.
        ViewModel.SetViewValue.ObserveOn(ViewModel.MainThreadScheduler).Subscribe(x =>
        {
            switch (ViewModel.CompareValueViewType)
            {
                case ViewType.IntegerDropdown:
                case ViewType.RealDropdown:
                case ViewType.CheckBox:
                    // Converts the value out of its display form into the default unit, then to a
                    // raw value, and looks that raw value up in CompareValueDropdownValues. If the
                    // raw value is 3 and the values are {0, 3, 5}, the index is 1. A raw value not
                    // in the array gives -1, which leaves nothing selected.
                    var scaledValue = Convert.ToDouble(x!.Value);
                    var asPercent = (double)ViewModel.Host.ConvertToDefaultUnit(
                        ViewModel._valueTargetParameter, scaledValue).Value;
                    var valueToScale = (uint)ViewModel._valueTargetParameter.ToRaw(asPercent);
                    var indexOfFromScaled = Array.IndexOf(
                        ViewModel.CompareValueDropdownValues,
                        (int)valueToScale);
                    CompareValueDropdownInput.SelectedIndex = indexOfFromScaled;
                    break;
                case ViewType.Position:
                    var thisVal = x!.Value;
                    // Position is treated as two entries. The value is compared with the
                    // parameter's Max, scaled and converted to display units: at or above it
                    // selects index 1, below it selects index 0.
                    var indexOfFromScaledPos = thisVal >=
                        Convert.ToDecimal((double)ViewModel.Host.ConvertForDisplay(ViewModel._valueTargetParameter,
                        (double)ViewModel._valueTargetParameter.ToScaled(ViewModel._valueTargetParameter.Max)).Value) ? 1 : 0;
                    CompareValueDropdownInput.SelectedIndex = indexOfFromScaledPos;
                    break;
                default:
                    // Number-style views take the decimal value unchanged.
                    CompareValueNumberInput!.Value = x;
                    break;
            }
        }).DisposeWith(d);

        Observable.FromEventPattern(CompareValueNumberInput, "ValueChanged").ObserveOn(ViewModel.MainThreadScheduler)
            .Select(x => x.EventArgs as NumericUpDownValueChangedEventArgs).Subscribe(x =>
            {
                // A cleared box reports no NewValue. Passing OldValue instead keeps the view model
                // on the last valid number rather than on nothing.
                if (x == null || ViewModel == null)
                {
                    return;
                }
                else if (!x.NewValue.HasValue)
                {
                    ViewModel.ValidateAndSetViewValue(x.OldValue);
                    return;
                }
                else
                {
                    ViewModel.ValidateAndSetViewValue(x.NewValue);
                }
            }).DisposeWith(d);

        Observable.FromEventPattern(CompareValueNumberInput, "LostFocus").ObserveOn(ViewModel.MainThreadScheduler).Subscribe(x =>
        {
            var productDesignerGrid = MainGrid.FindAncestorOfType<Grid>();
            InnerGrid.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Star);
            InnerGrid.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
            MainGrid.ColumnDefinitions[3].Width = new GridLength(0, GridUnitType.Star);
            MainGrid.ColumnDefinitions[3].Width = new GridLength(1, GridUnitType.Star);
            productDesignerGrid.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Star);
            productDesignerGrid.ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star);
        }).DisposeWith(d);

        // Reverse of the dropdown path in the SetViewValue handler: the selected index gives a raw
        // value, which is scaled and converted for display before validation.
        Observable.FromEventPattern(CompareValueDropdownInput, "SelectionChanged").ObserveOn(ViewModel.MainThreadScheduler)
            .Select(x => x.EventArgs as SelectionChangedEventArgs).Subscribe(x =>
            {
                // Relayout runs before the guard below, so it still happens when the selection is
                // cleared to -1.
                var productDesignerGrid = MainGrid.FindAncestorOfType<Grid>();
                InnerGrid.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Star);
                InnerGrid.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
                MainGrid.ColumnDefinitions[3].Width = new GridLength(0, GridUnitType.Star);
                MainGrid.ColumnDefinitions[3].Width = new GridLength(1, GridUnitType.Star);
                productDesignerGrid.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Star);
                productDesignerGrid.ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star);
                // SelectedIndex -1 (no entry) would index outside CompareValueDropdownValues, so
                // it stops here.
                if (x == null || ViewModel == null || CompareValueDropdownInput.SelectedIndex < 0)
                {
                    return;
                }
                var val = (uint)ViewModel.CompareValueDropdownValues[CompareValueDropdownInput.SelectedIndex];
                var valAsPercent = (double)ViewModel._valueTargetParameter.ToScaled(val);
                var number = (double)ViewModel.Host.ConvertForDisplay(ViewModel._valueTargetParameter, valAsPercent).Value;
                ViewModel.ValidateAndSetViewValue(Convert.ToDecimal(number));
            }).DisposeWith(d);

        this.OneWayBind(ViewModel, vm => vm.CompareTitle, view => view.CompareValTitle.Text).DisposeWith(d);

        ViewModel.WhenAnyValue(x => x.CompareTitle).ObserveOn(ViewModel.MainThreadScheduler).Subscribe(x =>
        {
            ToolTip.SetTip(CompareValTitle, x);
        }).DisposeWith(d);

        ViewModel.WhenAnyValue(x => x.CompareComment).ObserveOn(ViewModel.MainThreadScheduler).Subscribe(x =>
        {
            var isVisible = !string.IsNullOrWhiteSpace(x);
            CompareValInfo.Margin = isVisible ? new Avalonia.Thickness(0, 2, 5, 2) : new Avalonia.Thickness(0, 2);
            CompareValInfo.IsVisible = isVisible;
            ToolTip.SetTip(CompareValInfo, isVisible ? x : null);
        }).DisposeWith(d);

        // ttl
        ViewModel.WhenAnyValue(x => x.TtlValue).ObserveOn(ViewModel.MainThreadScheduler).Subscribe(x => TtlInput.Value = x).DisposeWith(d);

        Observable.FromEventPattern(TtlInput, "ValueChanged")
            .ObserveOn(ViewModel.MainThreadScheduler)
            .Select(x => x.EventArgs as NumericUpDownValueChangedEventArgs).Subscribe(x =>
            {
                if (x == null || ViewModel == null)
                {
                    return;
                }
                // An empty box keeps the previous value, so TtlValue never becomes null from
                // clearing the box.
                ViewModel.TtlValue = x.NewValue.HasValue ? x.NewValue : x.OldValue;
            }).DisposeWith(d);

        Observable.FromEventPattern(TtlInput, "LostFocus").ObserveOn(ViewModel.MainThreadScheduler).Subscribe(x =>
        {
            // If the box is left empty when focus leaves it, it is refilled from TtlValue, so the
            // control and view model agree again.
            if (!TtlInput.Value.HasValue)
            {
                TtlInput.Value = ViewModel.TtlValue;
            }
            var productDesignerGrid = MainGrid.FindAncestorOfType<Grid>();
            // TTL relayout uses InnerGrid column 3, so InnerGrid needs at least 4 columns here.
            InnerGrid.ColumnDefinitions[3].Width = new GridLength(0, GridUnitType.Star);
            InnerGrid.ColumnDefinitions[3].Width = new GridLength(1, GridUnitType.Star);
            MainGrid.ColumnDefinitions[3].Width = new GridLength(0, GridUnitType.Star);
            MainGrid.ColumnDefinitions[3].Width = new GridLength(1, GridUnitType.Star);
            productDesignerGrid.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Star);
            productDesignerGrid.ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star);
        }).DisposeWith(d);

        this.OneWayBind(ViewModel, vm => vm.TtlTitle, view => view.TtlTitle.Text).DisposeWith(d);

        ViewModel.WhenAnyValue(x => x.TtlTitle).ObserveOn(ViewModel.MainThreadScheduler).Subscribe(x =>
        {
            ToolTip.SetTip(TtlTitle, x);
        }).DisposeWith(d);

        ViewModel.WhenAnyValue(x => x.TtlComment).ObserveOn(ViewModel.MainThreadScheduler).Subscribe(x =>
        {
            var isVisible = !string.IsNullOrWhiteSpace(x);
            TtlInfo.Margin = isVisible ? new Avalonia.Thickness(0, 2, 5, 2) : new Avalonia.Thickness(0, 2);
            TtlInfo.IsVisible = isVisible;
            ToolTip.SetTip(TtlInfo, isVisible ? x : null);
        }).DisposeWith(d);

        // Unlike most handlers, this Click subscription has no ObserveOn and runs
        // RequestShowDialog on whatever thread raises the event.
        Observable.FromEventPattern(VariableSearchButton, "Click").Select(x => x.EventArgs as RoutedEventArgs).Subscribe(RequestShowDialog).DisposeWith(d);

        Observable.FromEventPattern(VariableSearchDialog, "Opened").ObserveOn(ViewModel.MainThreadScheduler)
            .Select(x => x.EventArgs as EventArgs).Subscribe(TryShiftFocusToTaskDialog).DisposeWith(d);

        // Enter applies the search only if the key event is not already handled. Marking it
        // handled afterwards keeps other handlers from acting on the same key.
        Observable.FromEventPattern(SearchBox, "KeyUp").ObserveOn(ViewModel.MainThreadScheduler).Subscribe(pattern =>
        {
            if (pattern.Sender is not AutoCompleteBox) { return; }
            var args = pattern.EventArgs as KeyEventArgs;
            if (args == null) { return; }

            if (!args.Handled && args.Key == Key.Enter)
            {
                ApplySearch();
                args.Handled = true;
            }
        }).DisposeWith(d);

        // The popup is looked up once, when this method runs. If SearchBox has no Popup among its
        // descendants yet, no pointer handler is attached and only Enter applies the search.
        var popup = SearchBox.FindDescendantOfType<Popup>();
        if (popup != null)
        {
            Observable.FromEventPattern(popup, "PointerReleased").ObserveOn(ViewModel.MainThreadScheduler).Subscribe(pattern =>
            {
                var args = pattern.EventArgs as PointerReleasedEventArgs;
                if (args == null) { return; }

                // A left-button release inside the popup, such as clicking a suggestion, applies
                // the search the same way Enter does.
                if (!args.Handled && args.InitialPressMouseButton == MouseButton.Left)
                {
                    ApplySearch();
                    args.Handled = true;
                }
            }).DisposeWith(d);
        }

        // Runs last, after every subscription above exists, so any view update it triggers reaches
        // those handlers. It pushes the current Value through the same validation as user edits.
        ViewModel.ValidateAndSetViewValue(ViewModel.Value);
    }
}
