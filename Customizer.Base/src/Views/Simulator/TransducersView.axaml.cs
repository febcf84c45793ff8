/*
 * Ties the view's controls to a view model through ReactiveUI while the view is active: one
 * slider-driven transducer value and two on/off switches. The slider's value is bound both ways.
 * Its enabled state, header, range and step sizes come from the view model, and a text block shows
 * the value with its unit. Each switch takes its labels from the view model and writes the
 * matching on or off value back when toggled. Every subscription is added to the activation's
 * disposable, so it ends when the view deactivates.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Customizer.ViewModels.Simulator;
using ReactiveUI;
using ReactiveUI.Validation.Extensions;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Customizer.Views.Simulator;

public partial class TransducersView : ViewBase<TransducersViewModel>
{
	public TransducersView()
    {
        InitializeComponent();

        // Bindings are made here rather than in the constructor body so they can be registered
        // with d, which ends them at deactivation.
        this.WhenActivated(d =>
        {
            this.OneWayBind(ViewModel, vm => vm.Transducer1PercentX10.Enabled, x => x.Transducer1Slider.IsEnabled)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.Transducer1PercentX10.Header, x => x.Transducer1Expander.Header)
                .DisposeWith(d);
            this.Bind(ViewModel, vm => vm.Transducer1PercentX10.Value, x => x.Transducer1Slider.Value)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.Transducer1PercentX10.Minimum, x => x.Transducer1Slider.Minimum)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.Transducer1PercentX10.Maximum, x => x.Transducer1Slider.Maximum)
                .DisposeWith(d);
            // Arrow keys step by Increment and page keys by ten times that; for example, an
            // Increment of 0.5 gives a SmallChange of 0.5 and a LargeChange of 5.
            ViewModel.WhenAnyValue(x => x.Transducer1PercentX10.Increment)
                .Subscribe(x =>
                {
                    Transducer1Slider.SmallChange = x;
                    Transducer1Slider.LargeChange = x * 10;
                })
                .DisposeWith(d);
            // The label is rebuilt when the value, the unit or the number of decimal places
            // changes. For example, 12.345 with 1 decimal place and unit "%" shows "12.3 %", while
            // a blank unit shows just "12.3".
            ViewModel.WhenAnyValue(x => x.Transducer1PercentX10.Value, x => x.Transducer1PercentX10.UnitString, x => x.Transducer1PercentX10.DecimalPlaces)
                .Subscribe(x =>
                {
                    Transducer1ValueBlock.Text = x.Item1.ToString($"F{x.Item3}") + (string.IsNullOrWhiteSpace(x.Item2) ? "" : " " + x.Item2);
                })
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.SwitchFloat1.Enabled, x => x.SwitchFloat1Switch.IsEnabled)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.SwitchFloat1.Header, x => x.SwitchFloat1Expander.Header)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.SwitchFloat1.PositiveLabel, x => x.SwitchFloat1Switch.OnContent)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.SwitchFloat1.NegativeLabel, x => x.SwitchFloat1Switch.OffContent)
                .DisposeWith(d);
            // Switch changes reach the view model through the IsCheckedChanged event, handled on
            // the view model's main-thread scheduler, instead of through a two-way binding.
            Observable.FromEventPattern(SwitchFloat1Switch, "IsCheckedChanged")
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Select(x => x.EventArgs as RoutedEventArgs)
                .Subscribe(x =>
                {
                    if (x == null || ViewModel == null)
                        return;
                    // A null IsChecked counts as unchecked, so the indeterminate state writes
                    // OffValue.
                    ViewModel.SwitchFloat1.Value = SwitchFloat1Switch.IsChecked ?? false ? ViewModel.SwitchFloat1.OnValue : ViewModel.SwitchFloat1.OffValue;
                })
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.SwitchFloat2.Enabled, x => x.SwitchFloat2Switch.IsEnabled)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.SwitchFloat2.Header, x => x.SwitchFloat2Expander.Header)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.SwitchFloat2.PositiveLabel, x => x.SwitchFloat2Switch.OnContent)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.SwitchFloat2.NegativeLabel, x => x.SwitchFloat2Switch.OffContent)
                .DisposeWith(d);
            // The second switch uses the same event path as the first, with its own on and off
            // values.
            Observable.FromEventPattern(SwitchFloat2Switch, "IsCheckedChanged")
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Select(x => x.EventArgs as RoutedEventArgs)
                .Subscribe(x =>
                {
                    if (x == null || ViewModel == null)
                        return;
                    ViewModel.SwitchFloat2.Value = SwitchFloat2Switch.IsChecked ?? false ? ViewModel.SwitchFloat2.OnValue : ViewModel.SwitchFloat2.OffValue;
                })
                .DisposeWith(d);
        });
    }
}
