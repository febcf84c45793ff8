/*
 * Samples requested and transmitted RPM from the simulator data store every 200 ms into bounded
 * collections that a main chart and a smaller scrollbar chart both draw, and marks each panel
 * state change with a diamond marker. The data store subscriptions only cache the latest values.
 * The periodic tick on the main thread turns them into points, so point spacing is set by the tick
 * and not by how often values change. Charting runs only while a device link is present with its
 * flag true, and any product or link notification stops it first. A shaded thumb on the scrollbar
 * chart mirrors the main X axis limits: dragging it moves the main view, a main chart update
 * copies the limits back to it, and the tick advances both while AutoScroll is on.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive;
using Unit = System.Reactive.Unit;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;

using Avalonia.Collections;
using Avalonia.Media;
using Avalonia.Threading;

using Customizer.Interfaces;
using Customizer.Models;
using Customizer.ViewModels;

using customizerDriversLib.Entry.DeviceConnect;

using FluentAvalonia.UI.Controls;

using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.Drawing;
using LiveChartsCore.Kernel;
using LiveChartsCore.Kernel.Events;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.Measure;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Drawing;
using LiveChartsCore.SkiaSharpView.Drawing.Geometries;
using LiveChartsCore.SkiaSharpView.Painting;

using ReactiveUI;
using ReactiveUI.Fody.Helpers;

using Serilog;

using SkiaSharp;

using BeldaVan;
using Generated;

namespace Customizer.ViewModels.Simulator
{
    public sealed class ThrottleChartViewModel : ViewModelBase
    {
        #region ReactiveProperties

        /// <summary>
        /// When true, each tick shifts the thumb and the main X axis window forward by one 200 ms
        /// unit so the view follows new samples.
        /// </summary>
        [Reactive] public bool AutoScroll { get; set; }
        /// <summary>
        /// Cap on points kept per line series, set in the constructor to 30 s / 200 ms = 150, so
        /// roughly the last 30 seconds stay on screen.
        /// </summary>
        [Reactive] public double MaximumChartPoints { get; set; }

        #endregion

        #region Fields

        //Due to the very fast changing state, I think we'll want to avoid databinding this and go straight to using it, otherwise you'll get changed events at high speed
        //and the charts will lag.

        private readonly ObservableCollection<ThrottleChartObservablePoint> _tsc1Values;
        private readonly ObservableCollection<ThrottleChartObservablePoint> _transmitValues;
        /// <summary>
        /// Holds a point only for ticks where the panel state changed; the tick trims it against
        /// the oldest TSC1 timestamp rather than by count.
        /// </summary>
        private readonly ObservableCollection<ThrottleChartObservablePoint> _stateValues;

        /// <summary>
        /// Set by PointerDownCommand and cleared by PointerUpCommand; PointerMovedCommand moves the
        /// thumb only while this is true.
        /// </summary>
        private bool _isPointerDown;

        /// <summary>
        /// Resolved through the Splat locator by the public constructor; its DataStore supplies the
        /// requested RPM, transmit RPM and panel state.
        /// </summary>
        private ISimulatorService SimulatorService { get; }

        #endregion

        #region Properties

        /// <summary>
        /// Index order matters: 0 is the TSC1 line, 1 the Transmit line, 2 the state scatter, and
        /// the tick toggles index 2 by position.
        /// </summary>
        public ISeries[] Series { get; set; }

        public Axis[] MainXAxes { get; set; }

        public Axis[] MainYAxes { get; set; }

        /// <summary>
        /// Draws the same three collections at smaller sizes, in the same index order as Series, so
        /// index 2 is again the state scatter.
        /// </summary>
        public ISeries[] ScrollbarSeries { get; set; }

        public Axis[] SubXAxes { get; set; }

        public Axis[] SubYAxes { get; set; }

        public Margin Margin { get; set; }

        /// <summary>
        /// A single section whose Xi and Xj hold the visible X window in DateTime ticks, kept in
        /// step with the main X axis limits.
        /// </summary>
        public RectangularSection[] Thumbs { get; set; }

        /// <summary>
        /// Gate checked at the start of every tick; only the product and device link subscriptions
        /// change it.
        /// </summary>
        public bool IsCharting { get; private set; }

        public ReactiveCommand<ChartCommandArgs, Unit> ChartUpdatedCommand { get; private set; }

        public ReactiveCommand<PointerCommandArgs, Unit> PointerMovedCommand { get; private set; }

        public ReactiveCommand<PointerCommandArgs, Unit> PointerDownCommand { get; private set; }

        public ReactiveCommand<PointerCommandArgs, Unit> PointerUpCommand { get; private set; }

        /// <summary>
        /// Latest requested RPM; state markers also use it as their Y value so each diamond sits on
        /// the TSC1 line.
        /// </summary>
        public double LastGraphed { get; private set; }

        public double TransmitLastGraphed { get; private set; }

        public string CurrentState { get; private set; }

        /// <summary>
        /// The last state that produced a marker; starts null, so no marker is added until the
        /// current state differs from it.
        /// </summary>
        public string PreviousState { get; private set; }

        /// <summary>
        /// Used only to derive MaximumChartPoints in the constructor.
        /// </summary>
        private TimeSpan _periodState;

        #endregion

        private void StartCharting()
        {
            IsCharting = true;
        }

        private void StopCharting()
        {
            IsCharting = false;
        }

        /// <summary>
        /// Picks the X axis MinStep from the visible span in ticks, using explicit limits when set
        /// and data bounds otherwise. A 30 s window falls in the 45 s bracket, so separators are at
        /// least 5 s apart; a span over 5 minutes leaves MinStep at its last value.
        /// </summary>
        private void UpdateXAxisRange()
        {
            var xAxis = MainXAxes[0];

            var visibleTime = (xAxis.MaxLimit ?? xAxis.DataBounds.Max) - (xAxis.MinLimit ?? xAxis.DataBounds.Min);

            if (visibleTime <= TimeSpan.FromSeconds(20).Ticks)
            {
                xAxis.MinStep = TimeSpan.FromSeconds(1).Ticks;
            }
            else if (visibleTime <= TimeSpan.FromSeconds(45).Ticks)
            {
                xAxis.MinStep = TimeSpan.FromSeconds(5).Ticks;
            }
            else if (visibleTime <= TimeSpan.FromMinutes(2).Ticks)
            {
                xAxis.MinStep = TimeSpan.FromSeconds(10).Ticks;
            }
            else if (visibleTime <= TimeSpan.FromMinutes(5).Ticks)
            {
                xAxis.MinStep = TimeSpan.FromSeconds(30).Ticks;
            }
        }

        /// <summary>
        /// If the thumb start has fallen more than one unit behind the oldest data after trimming,
        /// the window snaps to the oldest data with its width kept, and this runs even with
        /// AutoScroll off. Otherwise, with AutoScroll on, both edges advance by one unit, matching
        /// one new sample per tick.
        /// </summary>
        private void UpdateAutoScroll()
        {
            var thumb = Thumbs[0];

            if (thumb.Xi is not null)
            {
                if (thumb.Xi + XAxisUnit.Ticks < MainXAxes[0].DataBounds.Min)
                {
                    // Example in ticks: Xi 100, Xj 150, oldest data 300 gives delta 50, so the
                    // window becomes 300 to 350.
                    var delta = thumb.Xj - thumb.Xi;
                    thumb.Xi = MainXAxes[0].DataBounds.Min;
                    Thumbs[0].Xj = thumb.Xi + delta;

                    MainXAxes[0].MinLimit = thumb.Xi;
                    MainXAxes[0].MaxLimit = thumb.Xj;
                    return;
                }
            }

            if (!AutoScroll)
            {
                return;
            }

            // While Xi and Xj are still null, adding to them keeps them null, so the main axis
            // limits stay null and the axis follows its data bounds.
            thumb.Xi += XAxisUnit.Ticks;
            thumb.Xj += XAxisUnit.Ticks;

            MainXAxes[0].MinLimit = thumb.Xi;
            MainXAxes[0].MaxLimit = thumb.Xj;
        }

        /// <summary>
        /// Tick interval of the sampling timer, auto-scroll step and X axis unit width; X values
        /// are DateTime ticks, so 200 ms is 2,000,000 ticks.
        /// </summary>
        private static TimeSpan XAxisUnit = TimeSpan.FromMilliseconds(200);
        /// <summary>
        /// Smallest span the main X axis can be zoomed to, 10 s expressed in ticks.
        /// </summary>
        private static readonly long XMinZoomDelta = TimeSpan.FromSeconds(10).Ticks;
        private static readonly long XMinStep = TimeSpan.FromSeconds(10).Ticks;

        public ThrottleChartViewModel(IObservable<Product> productObs, IObservable<(IDeviceLink?, bool)> deviceLinkObs)
            : this(productObs, deviceLinkObs, RxApp.MainThreadScheduler, RxApp.TaskpoolScheduler, Splat.Locator.Current.GetService(typeof(ISimulatorService)) as ISimulatorService)
        {
        }

        /// <summary>
        /// The collections must exist before InitializeSeries, because the series bind to those
        /// same instances.
        /// </summary>
        private ThrottleChartViewModel(IObservable<Product> productObs,
                                       IObservable<(IDeviceLink?, bool)> deviceLinkObs,
                                       IScheduler mainThreadScheduler,
                                       IScheduler workerThreadScheduler,
                                       ISimulatorService simulatorService) : base(mainThreadScheduler, workerThreadScheduler)
        {
            SimulatorService = simulatorService;

            _tsc1Values = new ObservableCollection<ThrottleChartObservablePoint>();
            _transmitValues = new ObservableCollection<ThrottleChartObservablePoint>();
            _stateValues = new ObservableCollection<ThrottleChartObservablePoint>();

            InitializeSeries();
            InitializeAxes();

            _periodState = TimeSpan.FromSeconds(30);
            // 30 s divided by 200 ms gives 150 points.
            MaximumChartPoints = _periodState / XAxisUnit;

            AutoScroll = true;

            // Subscriptions, the timer and all four commands are created on each activation and
            // disposed with d on deactivation.
            this.WhenActivated((CompositeDisposable d) =>
            {
                SimulatorService.DataStore.WhenAnyValue(x => x.TransmitRpm).Subscribe((transmitRpm) =>
                {
                    TransmitLastGraphed = transmitRpm;
                }).DisposeWith(d);

                SimulatorService.DataStore.WhenAnyValue(x => x.RequestedRpm).Subscribe((tsc1Rpm) =>
                {
                    LastGraphed = tsc1Rpm;
                }).DisposeWith(d);

                SimulatorService.DataStore.WhenAnyValue(x => x.PanelStateString).Subscribe(state =>
                {
                    CurrentState = state;
                }).DisposeWith(d);

                // Any product notification halts sampling; only a later device link notification
                // can restart it.
                productObs.ObserveOn(MainThreadScheduler).Subscribe(product =>
                {
                    StopCharting();
                }).DisposeWith(d);

                deviceLinkObs.ObserveOn(MainThreadScheduler).Subscribe(state =>
                {
                    StopCharting();

                    // Charting starts only when the link is non-null and the accompanying flag is
                    // true; any other combination leaves it stopped.
                    if ((state.Item1 is not null) && (state.Item2))
                    {
                        StartCharting();
                    }
                }).DisposeWith(d);

                // Runs on the main thread, so the collections the charts bind to are only changed
                // there.
                MainThreadScheduler.SchedulePeriodic(XAxisUnit, () =>
                {
                    if (!IsCharting)
                    {
                        return;
                    }

                    // One timestamp is shared by both line points and any marker, so they line up
                    // on X.
                    var current = DateTime.Now;

                    _tsc1Values.Add(new(current,
                                        LastGraphed,
                                        string.Empty));

                    _transmitValues.Add(new(current,
                                            TransmitLastGraphed,
                                            string.Empty));

                    // Case-insensitive compare, so a change only in letter case adds no marker.
                    if (!string.Equals(CurrentState,
                                       PreviousState,
                                       StringComparison.OrdinalIgnoreCase))
                    {
                        PreviousState = CurrentState;

                        _stateValues.Add(new(current,
                                             LastGraphed,
                                             PreviousState.ToString(CultureInfo.InvariantCulture)));
                    }

                    // Both line series gain one point per tick, so dropping from the front keeps
                    // each at the newest 150.
                    while (_tsc1Values.Count > MaximumChartPoints)
                    {
                        _tsc1Values.RemoveAt(0);
                    }

                    while (_transmitValues.Count > MaximumChartPoints)
                    {
                        _transmitValues.RemoveAt(0);
                    }

                    // The oldest remaining TSC1 timestamp is the cutoff below which markers are
                    // discarded.
                    long lowestValidTick = _tsc1Values.First().DateTime.Ticks;

                    // Markers are appended in time order, so the older ones sit at the front and
                    // are removed first until none predate the cutoff.
                    while (_stateValues.Count > 0 && _stateValues.Any(val => val.DateTime.Ticks < lowestValidTick))
                    {
                        _stateValues.RemoveAt(0);
                    }

                    // The state scatter is hidden in both charts whenever no marker remains.
                    ScrollbarSeries[2].IsVisible = _stateValues.Count > 0;
                    Series[2].IsVisible = _stateValues.Count > 0;

                    // Scrolling runs before the range update so MinStep is chosen from the new
                    // limits.
                    UpdateAutoScroll();
                    UpdateXAxisRange();
                }).DisposeWith(d);

                // Raised after a chart update; copying the main axis limits onto the thumb makes
                // zooming or panning the main chart show up in the scrollbar chart.
                ChartUpdatedCommand = ReactiveCommand.Create<ChartCommandArgs>((args) =>
                {
                    var thisXAxis = ((ICartesianChartView<SkiaSharpDrawingContext>)args.Chart).XAxes.First();
                    UpdateXAxisRange();

                    var thisThumb = Thumbs[0];

                    thisThumb.Xi = thisXAxis.MinLimit;
                    thisThumb.Xj = thisXAxis.MaxLimit;
                })
                .DisposeWith(d);

                PointerDownCommand = ReactiveCommand.Create<PointerCommandArgs>((args) =>
                {
                    _isPointerDown = true;
                })
                .DisposeWith(d);

                PointerMovedCommand = ReactiveCommand.Create<PointerCommandArgs>((args) =>
                {
                    if (!_isPointerDown)
                    {
                        return;
                    }

                    // Converts the pointer pixel position into data coordinates of the chart that
                    // raised the event.
                    var p = ((ICartesianChartView<SkiaSharpDrawingContext>)args.Chart).ScalePixelsToData(
                        args.PointerPosition);

                    var thumb = Thumbs[0];

                    // The window width is kept and the thumb is recentred on the pointer. Example:
                    // a 30 s window (300,000,000 ticks) with the pointer at X 500,000,000 becomes
                    // 350,000,000 to 650,000,000.
                    var windowMs = thumb.Xj - thumb.Xi;

                    // we need to update the separator
                    // to do this we:
                    // update the current position (for visual feedback)
                    thumb.Xi = p.X - windowMs / 2;
                    thumb.Xj = p.X + windowMs / 2;

                    MainXAxes[0].MinLimit = thumb.Xi;
                    MainXAxes[0].MaxLimit = thumb.Xj;
                })
                .DisposeWith(d);

                PointerUpCommand = ReactiveCommand.Create<PointerCommandArgs>((args) =>
                {
                    _isPointerDown = false;
                })
                .DisposeWith(d);
            });
        }

        /// <summary>
        /// Both series arrays share the same three collections, so a single Add or RemoveAt in the
        /// tick updates both charts. Only the main chart sets tooltip formatters, and the scrollbar
        /// chart uses thinner strokes and smaller markers.
        /// </summary>
        private void InitializeSeries()
        {
            Series = new ISeries[]
            {
                new LineSeries<ThrottleChartObservablePoint>()
                {
                    Name = "TSC1",
                    Values = _tsc1Values,
                    LineSmoothness = 0.65,
                    GeometryFill = null,
                    GeometryStroke = null,
                    YToolTipLabelFormatter = (chartPoint) => $"{chartPoint.Model.Value} RPM",
                    DataPadding = new(0, 1),
                    Stroke = new SolidColorPaint(new SKColor(0xe000_00ff), strokeWidth: 5),
                    Fill = new SolidColorPaint(new SKColor(0x1500_00ff)),
                    Mapping = Mapping,
                    ScalesXAt = 0,
                    ScalesYAt = 0,
                    ZIndex = 0,
                },
                new LineSeries<ThrottleChartObservablePoint>()
                {
                    Name = "Transmit",
                    Values = _transmitValues,
                    LineSmoothness = 0.65,
                    GeometryFill = null,
                    GeometryStroke = null,
                    YToolTipLabelFormatter = (chartPoint) => $"{chartPoint.Model.Value} RPM",
                    DataPadding = new(0, 1),
                    Stroke = new SolidColorPaint(new SKColor(0xe0ff_0000), strokeWidth: 3),
                    Fill = new SolidColorPaint(new SKColor(0x15ff_0000)),
                    Mapping = Mapping,
                    ScalesXAt = 0,
                    ScalesYAt = 0,
                    ZIndex = 1,
                },
                new ScatterSeries<ThrottleChartObservablePoint, SVGPathGeometry>
                {
                    Name = "State Changed",
                    Values = _stateValues,
                    ZIndex = 2,
                    GeometrySvg = SVGPoints.Diamond,
                    GeometrySize = 20,
                    YToolTipLabelFormatter = (chartPoint) => chartPoint.Model.State ?? "",

                    DataPadding = new(0, 1),
                    Stroke = new SolidColorPaint(new SKColor(0xe000_ff00), strokeWidth: 1),
                    Fill = new SolidColorPaint(new SKColor(0xffaa_ffaa)),
                    Mapping = Mapping,
                    ScalesXAt = 0,
                    ScalesYAt = 0,
                }
            };

            ScrollbarSeries = new ISeries[]
            {
                new LineSeries<ThrottleChartObservablePoint>()
                {
                    // No tooltip formatters here, so only the main chart shows the RPM and state
                    // tooltip text.
                    Name = "TSC1",
                    Values = _tsc1Values,
                    LineSmoothness = 0.65,
                    GeometryFill = null,
                    GeometryStroke = null,
                    DataPadding = new(0, 1),
                    Stroke = new SolidColorPaint(new SKColor(0xe000_00ff), strokeWidth: 3),
                    Fill = new SolidColorPaint(new SKColor(0x1500_00ff)),
                    Mapping = Mapping,
                    ScalesXAt = 0,
                    ScalesYAt = 0,
                    ZIndex = 0,
                },
                new LineSeries<ThrottleChartObservablePoint>()
                {
                    Name = "Transmit",
                    Values = _transmitValues,
                    LineSmoothness = 0.65,
                    GeometryFill = null,
                    GeometryStroke = null,
                    DataPadding = new(0, 1),
                    Stroke = new SolidColorPaint(new SKColor(0xe0ff_0000), strokeWidth: 1),
                    Fill = new SolidColorPaint(new SKColor(0x15ff_0000)),
                    Mapping = Mapping,
                    ScalesXAt = 0,
                    ScalesYAt = 0,
                    ZIndex = 1,
                },
                new ScatterSeries<ThrottleChartObservablePoint, SVGPathGeometry>
                {
                    Name = "State Changed",
                    Values = _stateValues,
                    ZIndex = 2,
                    GeometrySvg = SVGPoints.Diamond,
                    GeometrySize = 10,

                    DataPadding = new(0, 1),
                    Stroke = new SolidColorPaint(new SKColor(0xe000_ff00), strokeWidth: 1),
                    Fill = new SolidColorPaint(new SKColor(0xffaa_ffaa)),
                    Mapping = Mapping,
                    ScalesXAt = 0,
                    ScalesYAt = 0,
                }
            };
        }

        private void InitializeAxes()
        {
            MainXAxes = new Axis[]
            {
                new Axis
                {
                    // Values outside the DateTime tick range get an empty label, because building
                    // a DateTime from them would throw.
                    Labeler = value => value < DateTime.MinValue.Ticks || value > DateTime.MaxValue.Ticks ? string.Empty : DateTimeFormatter(new DateTime((long)value)),
                    UnitWidth = XAxisUnit.Ticks,
                    MinStep = XMinStep,
                    MinZoomDelta = XMinZoomDelta,
                }
            };

            // The Y axis starts at zero, matching Mapping, which clamps negative RPM to zero.
            MainYAxes = new Axis[] { new Axis { MinLimit = 0 } };

            // The scrollbar chart's axes are hidden; it only shows the shape of the data under the
            // thumb.
            SubXAxes = new Axis[] { new Axis { IsVisible = false } };

            SubYAxes = new Axis[] { new Axis { IsVisible = false, MinLimit = 0 } };

            // No limits are set here, so the thumb stays unbounded until ChartUpdatedCommand or a
            // drag assigns Xi and Xj.
            Thumbs = new RectangularSection[] { new RectangularSection { Fill = new SolidColorPaint(new SKColor(0x6080_8080)) } };

            Margin = new Margin(100, Margin.Auto, 50, Margin.Auto);
        }

        /// <summary>
        /// "hh" is a 12-hour hour with no AM/PM marker, so 13:05:09 is shown as 01:05:09.
        /// </summary>
        private static string DateTimeFormatter(DateTime time)
        {
            return time.ToString("hh:mm:ss");
        }

        /// <summary>
        /// Maps each point to X as its DateTime ticks and Y as its RPM value, clamping negatives to
        /// zero. An empty coordinate passes through as Coordinate.Empty, which the chart treats as
        /// a gap.
        /// </summary>
        private static Coordinate Mapping(ThrottleChartObservablePoint sample, int index)
        {
            if (sample.Coordinate.IsEmpty)
            {
                return Coordinate.Empty;
            }

            double x = sample.DateTime.Ticks < 0 ? 0 : sample.DateTime.Ticks;
            double y = sample.Value < 0 ? 0 : sample.Value.Value;

            return new(x, y);
        }
    }
}
