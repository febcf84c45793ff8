/*
 * Connects a fault-entry view to its view model while the view is active. Three fields (SPN, FMI
 * and LED) each get a title with a matching tooltip and an info icon that appears only when a
 * comment exists. The SPN and FMI numeric inputs are synced both ways by hand, and the LED
 * selector is bound to a collection and an index. Every subscription is tied to the activation
 * disposable, so all of them end on deactivation. View-model changes are moved to the view model's
 * main-thread scheduler before they touch any control.
 */
using System.Reactive.Disposables;

using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.ReactiveUI;
using Avalonia.VisualTree;

using ReactiveUI;

using System;
using System.Linq;
using System.Reactive.Linq;

using Customizer.ViewModels.Control.ActionItem;

namespace Customizer.Views.Control.ActionItem;

public partial class FaultView : ViewBase<FaultViewModel>
{
    public FaultView()
    {
        // Must run before WhenActivated's handlers, because those handlers read the named controls
        // that this call creates.
        InitializeComponent();
        this.WhenActivated(d =>
        {
            // SPN
            this.OneWayBind(
                    ViewModel,
                    vm => vm.SpnTitle,
                    view => view.SpnTitle.Text)
                .DisposeWith(d);

            // Copies the title into the same control's tooltip, so the tooltip follows every title
            // change.
            this.ViewModel!.WhenAnyValue(x => x.SpnTitle)
                .ObserveOn(this.ViewModel!.MainThreadScheduler)
                .Subscribe(x =>
                {
                    ToolTip.SetTip(SpnTitle, x);
                })
                .DisposeWith(d);

            this.ViewModel!.WhenAnyValue(x => x.SpnComment)
                .ObserveOn(this.ViewModel!.MainThreadScheduler)
                .Subscribe(x =>
                {
                    // A null, empty or whitespace comment hides the icon and clears its tooltip.
                    // Margin new(0, 2) means 0 left/right and 2 top/bottom, so the right spacing
                    // of 5 exists only while the icon is visible.
                    bool visible = !string.IsNullOrWhiteSpace(x);
                    SpnInfo.Margin = visible ? new(0, 2, 5, 2) : new(0, 2);
                    SpnInfo.IsVisible = visible;
                    ToolTip.SetTip(SpnInfo, visible ? x : null);
                })
                .DisposeWith(d);

            // FMI
            this.OneWayBind(
                    ViewModel,
                    vm => vm.FmiTitle,
                    view => view.FmiTitle.Text)
                .DisposeWith(d);

            this.ViewModel!.WhenAnyValue(x => x.FmiTitle)
                .ObserveOn(this.ViewModel!.MainThreadScheduler)
                .Subscribe(x =>
                {
                    ToolTip.SetTip(FmiTitle, x);
                })
                .DisposeWith(d);

            this.ViewModel!.WhenAnyValue(x => x.FmiComment)
                .ObserveOn(this.ViewModel!.MainThreadScheduler)
                .Subscribe(x =>
                {
                    bool visible = !string.IsNullOrWhiteSpace(x);
                    FmiInfo.Margin = visible ? new(0, 2, 5, 2) : new(0, 2);
                    FmiInfo.IsVisible = visible;
                    ToolTip.SetTip(FmiInfo, visible ? x : null);
                })
                .DisposeWith(d);

            // LED
            this.OneWayBind(
                        ViewModel,
                        vm => vm.LedTitle,
                        view => view.LedTitle.Text)
                    .DisposeWith(d);

            this.ViewModel!.WhenAnyValue(x => x.LedTitle)
                .ObserveOn(this.ViewModel!.MainThreadScheduler)
                .Subscribe(x =>
                {
                    ToolTip.SetTip(LedTitle, x);
                })
                .DisposeWith(d);

            this.ViewModel!.WhenAnyValue(x => x.LedComment)
                .ObserveOn(this.ViewModel!.MainThreadScheduler)
                .Subscribe(x =>
                {
                    bool visible = !string.IsNullOrWhiteSpace(x);
                    LedInfo.Margin = visible ? new(0, 2, 5, 2) : new(0, 2);
                    LedInfo.IsVisible = visible;
                    ToolTip.SetTip(LedInfo, visible ? x : null);
                })
                .DisposeWith(d);

            // Event-template values
            this.ViewModel!.WhenAnyValue(x => x.SpnValue)
                .ObserveOn(this.ViewModel!.MainThreadScheduler)
                .Subscribe(x =>
                {
                    // Pushes the view-model value into the input; a null value leaves the input
                    // empty.
                    SpnInput.Value = x;
                })
                .DisposeWith(d);

            Observable
                .FromEventPattern(SpnInput, "ValueChanged")
                .ObserveOn(this.ViewModel!.MainThreadScheduler)
                .Select(x => x.EventArgs as NumericUpDownValueChangedEventArgs)
                .Subscribe(x =>
                {
                    if (x == null || ViewModel == null) return;

                    // Rounds to a whole number with midpoints away from zero, so 2.5 becomes 3 and
                    // -2.5 becomes -3. If the user clears the field, NewValue is null and OldValue
                    // is used instead: an old value of 12 stays 12. The result is 0 only when both
                    // values are null.
                    ViewModel!.SpnValue = (decimal?)Math.Round(x.NewValue ?? x.OldValue ?? 0, 0, MidpointRounding.AwayFromZero);
                })
                .DisposeWith(d);

            Observable
                .FromEventPattern(SpnInput, "LostFocus")
                .ObserveOn(this.ViewModel!.MainThreadScheduler)
                .Subscribe(x =>
                {
                    // Refills an emptied input from the view model, which kept the last value
                    // because of the fallback above.
                    if (SpnInput.Value == null)
                        SpnInput.Value = ViewModel!.SpnValue;

                    // Workaround to resize the column to its max size on lost focus
                    var outerGrid = MainGrid.FindAncestorOfType<Grid>();
                    // Setting each width to zero stars and then back to one star forces both grids
                    // to re-measure. This needs an ancestor Grid that has at least three column
                    // definitions.
                    MainGrid.ColumnDefinitions[0].Width = new(0, GridUnitType.Star);
                    MainGrid.ColumnDefinitions[0].Width = new(1, GridUnitType.Star);
                    outerGrid!.ColumnDefinitions[2].Width = new(0, GridUnitType.Star);
                    outerGrid.ColumnDefinitions[2].Width = new(1, GridUnitType.Star);
                })
                .DisposeWith(d);

            this.ViewModel!.WhenAnyValue(x => x.FmiValue)
                .ObserveOn(this.ViewModel!.MainThreadScheduler)
                .Subscribe(x =>
                {
                    FmiInput.Value = x;
                })
                .DisposeWith(d);

            Observable
                .FromEventPattern(FmiInput, "ValueChanged")
                .ObserveOn(this.ViewModel!.MainThreadScheduler)
                .Select(x => x.EventArgs as NumericUpDownValueChangedEventArgs)
                .Subscribe(x =>
                {
                    if (x == null || ViewModel == null) return;

                    // Uses the same rounding and fallback as SpnValue, so an emptied FMI input
                    // keeps its previous view-model value.
                    ViewModel!.FmiValue = (decimal?)Math.Round(x.NewValue ?? x.OldValue ?? 0, 0, MidpointRounding.AwayFromZero);
                })
                .DisposeWith(d);

            Observable
                .FromEventPattern(FmiInput, "LostFocus")
                .ObserveOn(this.ViewModel!.MainThreadScheduler)
                .Subscribe(x =>
                {
                    // Restores an emptied FMI input from the view model, but without the column
                    // resize done for SPN.
                    if (FmiInput.Value == null)
                        FmiInput.Value = ViewModel!.FmiValue;
                })
                .DisposeWith(d);

            // The items are read-only from the view's side, while the selected index is bound
            // two-way below. A user selection therefore writes LedStateIndex, and view-model
            // changes move the selection.
            this.OneWayBind(ViewModel,
                    vm => vm.LedStateCollection,
                    view => view.LedBox.ItemsSource)
                .DisposeWith(d);

            this.Bind(ViewModel,
                    vm => vm.LedStateIndex,
                    view => view.LedBox.SelectedIndex)
                .DisposeWith(d);
        });
    }
}
