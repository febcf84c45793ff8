/*
 * Connects an engine simulator view model to sliders, expander headers, value text blocks and an
 * RPM gauge chart. All wiring happens when the view is activated, and each binding, subscription
 * and event hookup is added to the activation disposable, so it is removed on deactivation. Eight
 * readings (OilPressure, EngineHours, OilLevel, OilTemp, CoolantPressure, CoolantLevel,
 * CoolantTemp and FuelLevel) follow the same pattern: an enabled flag, a header, a two-way value,
 * a minimum and maximum, step sizes and a formatted text. The gauge takes its series, visual
 * elements, range and title from the view model. A Measuring handler moves the title after each
 * measure pass, scheduling that change on the view model's main-thread scheduler.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Customizer.ViewModels.Simulator;
using FluentAvalonia.UI.Controls;
using LiveChartsCore;
using LiveChartsCore.Drawing;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.Measure;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Drawing;
using LiveChartsCore.SkiaSharpView.VisualElements;
using LiveChartsCore.VisualElements;
using ReactiveUI;
using Color = Avalonia.Media.Color;
using Slider = Avalonia.Controls.Slider;

namespace Customizer.Views.Simulator;

public partial class EngineView : ViewBase<EngineViewModel>
{
    public EngineView()
    {
        // Loads the markup that creates the named controls; the activation lambda below reads
        // those controls, so this must run first.
        InitializeComponent();
        
        // The lambda runs on every activation, and d is disposed on deactivation, so every binding
        // and handler registered here lives only while the view is active.
        this.WhenActivated(d =>
        {
            // OneWayBind only pushes view model changes to the control; only Value, below, uses
            // Bind, so slider drags are written back to the reading.
            this.OneWayBind(ViewModel, vm => vm.OilPressure.Enabled, view => view.OilPressSlider.IsEnabled).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.OilPressure.Header, view => view.OilPressureExpander.Header).DisposeWith(d);
            // Two-way binding: moving the slider sets OilPressure.Value, which also triggers the
            // text subscription below.
            this.Bind(ViewModel, vm => vm.OilPressure.Value, view => view.OilPressSlider.Value).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.OilPressure.Minimum, view => view.OilPressSlider.Minimum).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.OilPressure.Maximum, view => view.OilPressSlider.Maximum).DisposeWith(d);
            // WhenAnyValue emits the current Increment at once and then on each change; keyboard
            // or track steps use it, and a large step is ten times it. For example, an Increment
            // of 0.5 gives SmallChange 0.5 and LargeChange 5.
            ViewModel.WhenAnyValue(x => x.OilPressure.Increment).Subscribe(x =>
            {
                OilPressSlider.SmallChange = x;
                OilPressSlider.LargeChange = x * 10;
            }).DisposeWith(d);

            // Combines value, unit and decimal places into the label. For example, 42.567 with
            // DecimalPlaces 1 and unit "bar" gives "42.6 bar". A null, empty or whitespace unit
            // drops the space as well, giving "42.6". The number uses the current culture's
            // decimal separator.
            ViewModel.WhenAnyValue(x => x.OilPressure.Value, x => x.OilPressure.UnitString, x => x.OilPressure.DecimalPlaces)
                .Subscribe(x => OilPressValueBlock.Text = $"{x.Item1.ToString($"F{x.Item3}")}{(string.IsNullOrWhiteSpace(x.Item2) ? "" : $" {x.Item2}")}")
                .DisposeWith(d);

            // Engine hours use the same enable, header, value, range, step and label wiring as oil
            // pressure.
            this.OneWayBind(ViewModel, vm => vm.EngineHours.Enabled, view => view.EngineHoursSlider.IsEnabled).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.EngineHours.Header, view => view.EngineHoursExpander.Header).DisposeWith(d);
            this.Bind(ViewModel, vm => vm.EngineHours.Value, view => view.EngineHoursSlider.Value).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.EngineHours.Minimum, view => view.EngineHoursSlider.Minimum).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.EngineHours.Maximum, view => view.EngineHoursSlider.Maximum).DisposeWith(d);
            ViewModel.WhenAnyValue(x => x.EngineHours.Increment).Subscribe(x =>
            {
                EngineHoursSlider.SmallChange = x;
                EngineHoursSlider.LargeChange = x * 10;
            }).DisposeWith(d);

            // The label follows the view model value rather than the slider, so it updates both
            // when the slider is dragged and when the value is changed elsewhere.
            ViewModel.WhenAnyValue(x => x.EngineHours.Value, x => x.EngineHours.UnitString, x => x.EngineHours.DecimalPlaces)
                .Subscribe(x => EngineHoursValueBlock.Text = $"{x.Item1.ToString($"F{x.Item3}")}{(string.IsNullOrWhiteSpace(x.Item2) ? "" : $" {x.Item2}")}")
                .DisposeWith(d);
            
            // Oil level follows the same pattern, with its own slider, expander and value block.
            this.OneWayBind(ViewModel, vm => vm.OilLevel.Enabled, view => view.OilLevelSlider.IsEnabled).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.OilLevel.Header, view => view.OilLevelExpander.Header).DisposeWith(d);
            this.Bind(ViewModel, vm => vm.OilLevel.Value, view => view.OilLevelSlider.Value).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.OilLevel.Minimum, view => view.OilLevelSlider.Minimum).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.OilLevel.Maximum, view => view.OilLevelSlider.Maximum).DisposeWith(d);
            ViewModel.WhenAnyValue(x => x.OilLevel.Increment).Subscribe(x =>
            {
                OilLevelSlider.SmallChange = x;
                OilLevelSlider.LargeChange = x * 10;
            }).DisposeWith(d);

            ViewModel.WhenAnyValue(x => x.OilLevel.Value, x => x.OilLevel.UnitString, x => x.OilLevel.DecimalPlaces)
                .Subscribe(x => OilLevelValueBlock.Text = $"{x.Item1.ToString($"F{x.Item3}")}{(string.IsNullOrWhiteSpace(x.Item2) ? "" : $" {x.Item2}")}")
                .DisposeWith(d);
            
            // Oil temperature follows the same pattern.
            this.OneWayBind(ViewModel, vm => vm.OilTemp.Enabled, view => view.OilTempSlider.IsEnabled).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.OilTemp.Header, view => view.OilTempExpander.Header).DisposeWith(d);
            this.Bind(ViewModel, vm => vm.OilTemp.Value, view => view.OilTempSlider.Value).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.OilTemp.Minimum, view => view.OilTempSlider.Minimum).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.OilTemp.Maximum, view => view.OilTempSlider.Maximum).DisposeWith(d);
            ViewModel.WhenAnyValue(x => x.OilTemp.Increment).Subscribe(x =>
            {
                OilTempSlider.SmallChange = x;
                OilTempSlider.LargeChange = x * 10;
            }).DisposeWith(d);

            ViewModel.WhenAnyValue(x => x.OilTemp.Value, x => x.OilTemp.UnitString, x => x.OilTemp.DecimalPlaces)
                .Subscribe(x => OilTempValueBlock.Text = $"{x.Item1.ToString($"F{x.Item3}")}{(string.IsNullOrWhiteSpace(x.Item2) ? "" : $" {x.Item2}")}")
                .DisposeWith(d);
            
            // Coolant pressure follows the same pattern.
            this.OneWayBind(ViewModel, vm => vm.CoolantPressure.Enabled, view => view.CoolantPressureSlider.IsEnabled).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.CoolantPressure.Header, view => view.CoolantPressureExpander.Header).DisposeWith(d);
            this.Bind(ViewModel, vm => vm.CoolantPressure.Value, view => view.CoolantPressureSlider.Value).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.CoolantPressure.Minimum, view => view.CoolantPressureSlider.Minimum).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.CoolantPressure.Maximum, view => view.CoolantPressureSlider.Maximum).DisposeWith(d);
            ViewModel.WhenAnyValue(x => x.CoolantPressure.Increment).Subscribe(x =>
            {
                CoolantPressureSlider.SmallChange = x;
                CoolantPressureSlider.LargeChange = x * 10;
            }).DisposeWith(d);

            ViewModel.WhenAnyValue(x => x.CoolantPressure.Value, x => x.CoolantPressure.UnitString, x => x.CoolantPressure.DecimalPlaces)
                .Subscribe(x => CoolantPressureValueBlock.Text = $"{x.Item1.ToString($"F{x.Item3}")}{(string.IsNullOrWhiteSpace(x.Item2) ? "" : $" {x.Item2}")}")
                .DisposeWith(d);
            
            // Coolant level follows the same pattern.
            this.OneWayBind(ViewModel, vm => vm.CoolantLevel.Enabled, view => view.CoolantLevelSlider.IsEnabled).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.CoolantLevel.Header, view => view.CoolantLevelExpander.Header).DisposeWith(d);
            this.Bind(ViewModel, vm => vm.CoolantLevel.Value, view => view.CoolantLevelSlider.Value).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.CoolantLevel.Minimum, view => view.CoolantLevelSlider.Minimum).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.CoolantLevel.Maximum, view => view.CoolantLevelSlider.Maximum).DisposeWith(d);
            ViewModel.WhenAnyValue(x => x.CoolantLevel.Increment).Subscribe(x =>
            {
                CoolantLevelSlider.SmallChange = x;
                CoolantLevelSlider.LargeChange = x * 10;
            }).DisposeWith(d);

            ViewModel.WhenAnyValue(x => x.CoolantLevel.Value, x => x.CoolantLevel.UnitString, x => x.CoolantLevel.DecimalPlaces)
                .Subscribe(x => CoolantLevelValueBlock.Text = $"{x.Item1.ToString($"F{x.Item3}")}{(string.IsNullOrWhiteSpace(x.Item2) ? "" : $" {x.Item2}")}")
                .DisposeWith(d);
            
            // Coolant temperature follows the same pattern.
            this.OneWayBind(ViewModel, vm => vm.CoolantTemp.Enabled, view => view.CoolantTempSlider.IsEnabled).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.CoolantTemp.Header, view => view.CoolantTempExpander.Header).DisposeWith(d);
            this.Bind(ViewModel, vm => vm.CoolantTemp.Value, view => view.CoolantTempSlider.Value).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.CoolantTemp.Minimum, view => view.CoolantTempSlider.Minimum).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.CoolantTemp.Maximum, view => view.CoolantTempSlider.Maximum).DisposeWith(d);
            ViewModel.WhenAnyValue(x => x.CoolantTemp.Increment).Subscribe(x =>
            {
                CoolantTempSlider.SmallChange = x;
                CoolantTempSlider.LargeChange = x * 10;
            }).DisposeWith(d);

            ViewModel.WhenAnyValue(x => x.CoolantTemp.Value, x => x.CoolantTemp.UnitString, x => x.CoolantTemp.DecimalPlaces)
                .Subscribe(x => CoolantTempValueBlock.Text = $"{x.Item1.ToString($"F{x.Item3}")}{(string.IsNullOrWhiteSpace(x.Item2) ? "" : $" {x.Item2}")}")
                .DisposeWith(d);
            
            // Fuel level, the last reading, follows the same pattern.
            this.OneWayBind(ViewModel, vm => vm.FuelLevel.Enabled, view => view.FuelLevelSlider.IsEnabled).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.FuelLevel.Header, view => view.FuelLevelExpander.Header).DisposeWith(d);
            this.Bind(ViewModel, vm => vm.FuelLevel.Value, view => view.FuelLevelSlider.Value).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.FuelLevel.Minimum, view => view.FuelLevelSlider.Minimum).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.FuelLevel.Maximum, view => view.FuelLevelSlider.Maximum).DisposeWith(d);
            ViewModel.WhenAnyValue(x => x.FuelLevel.Increment).Subscribe(x =>
            {
                FuelLevelSlider.SmallChange = x;
                FuelLevelSlider.LargeChange = x * 10;
            }).DisposeWith(d);
            
            ViewModel.WhenAnyValue(x => x.FuelLevel.Value, x => x.FuelLevel.UnitString, x => x.FuelLevel.DecimalPlaces)
                .Subscribe(x => FuelLevelValueBlock.Text = $"{x.Item1.ToString($"F{x.Item3}")}{(string.IsNullOrWhiteSpace(x.Item2) ? "" : $" {x.Item2}")}")
                .DisposeWith(d);
            
            // The chart takes the view model's series and visual elements as whole collections, so
            // replacing either property rebinds the gauge.
            this.OneWayBind(ViewModel, vm => vm.RpmGaugeSeries, view => view.RpmGauge.Series).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.RpmGaugeVisualElements, view => view.RpmGauge.VisualElements).DisposeWith(d);
            
            // These two values set the gauge's scale range.
            this.OneWayBind(ViewModel, vm => vm.MinGaugeValue, view => view.RpmGauge.MinValue).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.MaxGaugeValue, view => view.RpmGauge.MaxValue).DisposeWith(d);
            
            // The bound title is the same GaugeTitle object whose Translate the Measuring handler
            // changes, so the offset applies to the displayed title.
            this.OneWayBind(ViewModel, vm => vm.GaugeTitle, view => view.RpmGauge.Title).DisposeWith(d);
            // A handler is attached on each activation. The disposable created next detaches it on
            // deactivation, so repeated activations do not leave several handlers firing for one
            // measure pass.
            RpmGauge.Measuring += RpmGaugeOnMeasuring;
            Disposable.Create(() =>
            {
                RpmGauge.Measuring -= RpmGaugeOnMeasuring;
            })
            .DisposeWith(d);
        });
    }

    
    
    /// <summary>
    /// Computes the chart's drawing area from the control size minus the draw margin, then sets the
    /// title offset from that area's height and top.
    /// </summary>
    private void RpmGaugeOnMeasuring(IChartView chart)
    {
        var size = chart.ControlSize;
        // With no DrawMargin set, the whole control size counts as the drawing area.
        var margin = chart.DrawMargin ?? new Margin(0);

        // Example: a 400 by 300 control with a margin of 20 on every side gives a drawing area of
        // 360 by 260 located at (20, 20).
        var drawMarginSize = new LvcSize
        {
            Width = size.Width - margin.Left - margin.Right,
            Height = size.Height - margin.Top - margin.Bottom
        };
        var drawMarginLocation = new LvcPoint(margin.Left, margin.Top);

        // The offset is set by an action scheduled on the view model's MainThreadScheduler rather
        // than directly inside the Measuring callback. The size and location are computed
        // beforehand, so the action uses this pass's values.
        Scheduler.Schedule(ViewModel.MainThreadScheduler, () =>
        {
            // X is a fifth of the drawing height and Y sits 65 percent of the height below the top
            // margin. With the 260-high area at top 20 from the example, the result is (52, 189).
            ViewModel.GaugeTitle.Translate = new LvcPoint(drawMarginSize.Height * .2f, drawMarginLocation.Y + drawMarginSize.Height * .65f);
        });
    }
}
