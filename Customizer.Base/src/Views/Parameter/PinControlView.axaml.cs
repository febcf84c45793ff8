/*
 * Avalonia view that edits a parameter through four numeric inputs for the thousands, hundreds,
 * tens and ones places. On activation it binds the header, comment and enabled state from the view
 * model. Whenever any input changes, it combines the four into one decimal and pushes it to
 * ViewInputValue. Enter moves focus along the inputs, and tuples from SetViewValue are written
 * back into them. Every subscription is tied to the activation disposable, so all of them end on
 * deactivation, and OnRefresh runs only after they are all in place.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Customizer.Extensions;
using Customizer.ViewModels.Parameter;
using ReactiveUI;
using Splat;
using System;
using System.ComponentModel;
using System.IO;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Customizer.Views.Parameter;

public partial class PinControlView : ViewBase<PinControlViewModel>
{
    public PinControlView()
    {
        InitializeComponent();

        this.WhenActivated(d =>
        {
            // Activation without a view model is treated as fatal: it is logged and then thrown,
            // since every binding below dereferences ViewModel.
            if (ViewModel is null)
            {
                this.Log().Error("View model is null");
                throw new InvalidDataException("View model is null");
            }

            // Header and Comment feed the Root control's header and description.
            this.OneWayBind(ViewModel,
                    x => x.Header,
                    x => x.Root.Header)
                .DisposeWith(d);

            this.OneWayBind(ViewModel,
                    x => x.Comment,
                    x => x.Root.Description)
                .DisposeWith(d);

            // One IsEnabled flag drives all four inputs together.
            this.OneWayBind(ViewModel,
                    x => x.IsEnabled,
                    x => x.ThouInput.IsEnabled)
                .DisposeWith(d);
            this.OneWayBind(ViewModel,
                    x => x.IsEnabled,
                    x => x.HunInput.IsEnabled)
                .DisposeWith(d);
            this.OneWayBind(ViewModel,
                    x => x.IsEnabled,
                    x => x.TenInput.IsEnabled)
                .DisposeWith(d);
            this.OneWayBind(ViewModel,
                    x => x.IsEnabled,
                    x => x.OneInput.IsEnabled)
                .DisposeWith(d);

            //decimal entered into card input values
            Observable.Merge(Observable.FromEventPattern(ThouInput,"ValueChanged")
                        .Select(x => x.EventArgs as NumericUpDownValueChangedEventArgs),
                    Observable.FromEventPattern(HunInput,"ValueChanged")
                        .Select(x => x.EventArgs as NumericUpDownValueChangedEventArgs),
                    Observable.FromEventPattern(TenInput,"ValueChanged")
                        .Select(x => x.EventArgs as NumericUpDownValueChangedEventArgs),
                    Observable.FromEventPattern(OneInput,"ValueChanged")
                        .Select(x => x.EventArgs as NumericUpDownValueChangedEventArgs))
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe(x =>
                {
                    // The as-cast yields null when the event args are of another type, and such
                    // events are ignored, as are events arriving without a view model.
                    if (x is null || ViewModel is null)
                        return;

                    // If any input is empty the combined number is unknown, so the view model gets
                    // null rather than a partial value.
                    if (ThouInput.Value is null ||
                        HunInput.Value is null ||
                        TenInput.Value is null ||
                        OneInput.Value is null)
                    {
                        ViewModel.ViewInputValue = null;
                        return;
                    }

                    // Each input is rounded to a whole number, with halves going away from zero,
                    // and then weighted by its place. For example, inputs 1, 2.5, 0 and 4 give
                    // 1000 + 300 + 0 + 4 = 1304. Nothing clamps a place here, so a 12 in the tens
                    // input adds 120.
                    var newValue = Math.Round(ThouInput.Value.Value,0, MidpointRounding.AwayFromZero) * 1000m
                                   + Math.Round(HunInput.Value.Value,0, MidpointRounding.AwayFromZero) * 100m
                    + Math.Round(TenInput.Value.Value,0, MidpointRounding.AwayFromZero) * 10m
                    + Math.Round(OneInput.Value.Value,0, MidpointRounding.AwayFromZero);
                    ViewModel.ViewInputValue = newValue;

                })
                .DisposeWith(d);

            Observable.FromEventPattern(ThouInput,"KeyUp")
                .Select(x => x.EventArgs as KeyEventArgs)
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe(x =>
                {
                    // Enter moves focus to the next lower place, and Handled stops further
                    // processing of that key. OneInput has no Enter handler, so focus stays on it.
                    if (x?.Key == Avalonia.Input.Key.Enter)
                    {
                        HunInput.Focus();
                        x.Handled = true;
                    }
                })
                .DisposeWith(d);
            Observable.FromEventPattern(HunInput,"KeyUp")
                .Select(x => x.EventArgs as KeyEventArgs)
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe(x =>
                {
                    if (x?.Key == Avalonia.Input.Key.Enter)
                    {
                        TenInput.Focus();
                        x.Handled = true;
                    }
                })
                .DisposeWith(d);
            Observable.FromEventPattern(TenInput,"KeyUp")
                .Select(x => x.EventArgs as KeyEventArgs)
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe(x =>
                {
                    if (x?.Key == Avalonia.Input.Key.Enter)
                    {
                        OneInput.Focus();
                        x.Handled = true;
                    }
                })
                .DisposeWith(d);


            // Items 1 to 4 of the tuple go to the thousands, hundreds, tens and ones inputs in
            // that order. Changing an input's Value raises ValueChanged, so the merged
            // subscription above then recomputes ViewInputValue.
            ViewModel.SetViewValue
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe(x =>
                {
                    ThouInput.Value = x.Item1;
                    HunInput.Value = x.Item2;
                    TenInput.Value = x.Item3;
                    OneInput.Value = x.Item4;
                })
                .DisposeWith(d);

            // Called last, once every subscription above exists.
            ViewModel.OnRefresh();
        });
    }
}
