/*
 * Runs the engine page of a device simulator: it keeps eight engine readings, the requested and
 * transmitted RPM and a themed angular RPM gauge in sync with a connected device. Product and
 * device-link streams set the shared _product and _deviceLink fields, reset this panel's messages
 * in SimulatorService and, while a link is connected, register periodic tickers for each reading
 * and for the RPM range, requested RPM and transmitted RPM. The tickers write into
 * SimulatorService.DataStore, and activation-time subscriptions copy those values back into
 * bindable properties that move the gauge needle and title. The panel state in the data store
 * decides whether the requested RPM or zero is transmitted.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text.Json;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Skia;
using Avalonia.Styling;
using Customizer.Interfaces;
using Customizer.Models;
using Customizer.Services;
using customizerDriversLib.Entry.Commands;
using customizerDriversLib.Entry.DeviceConnect;
using BeldaVan;
using Generated;
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.Drawing;
using LiveChartsCore.VisualElements;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Drawing;
using LiveChartsCore.SkiaSharpView.Extensions;
using LiveChartsCore.SkiaSharpView.Painting;
using LiveChartsCore.SkiaSharpView.VisualElements;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SkiaSharp;
using Splat;

namespace Customizer.ViewModels.Simulator
{
    public sealed class EngineViewModel : ViewModelBase
    {
        /// <summary>
        /// Current product, replaced by productObs. The tickers read parameters from it on each
        /// run.
        /// </summary>
        private Product? _product;
        /// <summary>
        /// Current device link, replaced on every deviceLinkObs value even when that value reports
        /// no connection. The tickers check it for null before talking to the device.
        /// </summary>
        private IDeviceLink? _deviceLink;

        /// <summary>
        /// Panel state parameter written only by the transmit-RPM reset. It is not in
        /// ResetAndRemoveFilter.
        /// </summary>
        private const string PanelStateKey = "AUTO_START_STATE_MACHINE";
        private const string OilPressureKey = "db_0100_ENGINE_OIL_PRESSURE";
        private const string EngineHoursKey = "db_0247_TOTAL_ENGINE_HOURS";
        private const string OilLevelKey = "db_0098_ENGINE_OIL_LEVEL";
        private const string OilTempKey = "db_0175_ENG_OIL_TEMP_1";
        private const string CoolantPressureKey = "db_0109_COOLANT_PRESSURE";
        private const string CoolantLevelKey = "db_0111_COOLANT_LEVEL";
        private const string CoolantTempKey = "db_0110_ENGINE_COOLANT_TEMP";
        private const string FuelLevelKey = "db_0096_FUEL_LEVEL_PERCENT_X100";
        /// <summary>
        /// The four RPM range parameters are read together by RpmRangeMessage, which is registered
        /// under MinRpmKey alone.
        /// </summary>
        private const string MinRpmKey = "NV_RPM_MIN";
        private const string IdleRpmKey = "NV_RPM_IDLE";
        private const string RunRpmKey = "NV_RPM_RUN";
        private const string MaxRpmKey = "NV_RPM_MAX";
        private const string RequestedRpmKey = "fREQUESTED_RPM";
        private const string TransmitRpmKey = "db_0190_ENGINE_RPM";

        /// <summary>
        /// Resolved from the Splat locator in the constructor and assumed non-null from then on.
        /// </summary>
        private ISimulatorService SimulatorService;

        #region Parameters

        /// <summary>
        /// Each reading provider is built with a key and label, initialised per product, given a
        /// 100 ms message per connection and hooked to value updates on activation.
        /// </summary>
        [Reactive]
        public SimulatorValueProvider OilPressure { get; private set; }

        [Reactive]
        public SimulatorValueProvider EngineHours { get; private set; }

        [Reactive]
        public SimulatorValueProvider OilLevel { get; private set; }

        [Reactive]
        public SimulatorValueProvider OilTemp { get; private set; }

        [Reactive]
        public SimulatorValueProvider CoolantPressure { get; private set; }

        [Reactive]
        public SimulatorValueProvider CoolantLevel { get; private set; }

        [Reactive]
        public SimulatorValueProvider CoolantTemp { get; private set; }

        [Reactive]
        public SimulatorValueProvider FuelLevel { get; private set; }

        /// <summary>
        /// The requested RPM as last read from the device.
        /// </summary>
        [Reactive]
        public double RequestedRpm { get; set; }

        /// <summary>
        /// The RPM that was last transmitted to the device, i.e. the source for the needle on the gauge.
        /// Cleared to zero when the engine is stopped.
        /// </summary>
        [Reactive]
        public double TransmitRpm { get; set; }

        /// <summary>
        /// Whether the PanelHandler state machine reports the engine as running, i.e. RequestedRpm
        /// should be pushed to the device.
        /// </summary>
        [Reactive]
        public bool IsEngineRunning { get; set; }

        /// <summary>
        /// Its Text is rewritten from TransmitRpm and its Paint from the theme.
        /// </summary>
        [Reactive]
        public LabelVisual? GaugeTitle { get; private set; }

        /// <summary>
        /// Lower bound of the gauge.
        /// </summary>
        [Reactive]
        public double MinGaugeValue { get; private set; }

        /// <summary>
        /// Minimum RPM as configured on the device (NV_RPM_MIN).
        /// </summary>
        [Reactive]
        public double MinRpmValue { get; private set; }

        /// <summary>
        /// Read from the device and reset to 800, but UpdateGaugeSeries does not use it for any
        /// section.
        /// </summary>
        [Reactive]
        public double IdleRpmValue { get; private set; }

        /// <summary>
        /// Boundary between the green and red gauge sections.
        /// </summary>
        [Reactive]
        public double RunRpmValue { get; private set; }

        /// <summary>
        /// Upper end of the red section, taken from NV_RPM_MAX.
        /// </summary>
        [Reactive]
        public double MaxGaugeValue { get; private set; }

        /// <summary>
        /// Replaced as a whole by UpdateGaugeSeries whenever the RPM range changes.
        /// </summary>
        [Reactive]
        public IEnumerable<ISeries>? RpmGaugeSeries { get; set; }

        /// <summary>
        /// Rebuilt on every theme change. It holds the same needle instance, so the needle keeps
        /// its Value across rebuilds.
        /// </summary>
        [Reactive]
        public IEnumerable<VisualElement>? RpmGaugeVisualElements { get; set; }

        /// <summary>
        /// Its Value follows TransmitRpm.
        /// </summary>
        [Reactive]
        public NeedleVisual? RpmGaugeNeedle { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Only builds state here. All subscriptions are created inside WhenActivated and end when
        /// the activation disposables are released.
        /// </summary>
        public EngineViewModel(IObservable<Product> productObs, IObservable<(IDeviceLink? deviceLink, bool hasConnection)> deviceLinkObs)
            : base("Engine")
        {
            // The second argument is the label shown for each reading.
            OilPressure = new SimulatorValueProvider(OilPressureKey, "Oil Pressure");
            EngineHours = new SimulatorValueProvider(EngineHoursKey, "Hours");
            OilLevel = new SimulatorValueProvider(OilLevelKey, "Oil Level");
            OilTemp = new SimulatorValueProvider(OilTempKey, "Oil Temp");
            CoolantPressure = new SimulatorValueProvider(CoolantPressureKey, "Coolant Pressure");
            CoolantLevel = new SimulatorValueProvider(CoolantLevelKey, "Coolant Level");
            CoolantTemp = new SimulatorValueProvider(CoolantTempKey, "Coolant Temp");
            FuelLevel = new SimulatorValueProvider(FuelLevelKey, "Fuel Level");

            // These defaults match the range reset handler, so the gauge looks the same before the
            // first device read and after a reset. MinGaugeValue stays at its default of 0.
            MinRpmValue = 800;
            IdleRpmValue = 800;
            RunRpmValue = 1800;
            MaxGaugeValue = 3000;

            // The null-forgiving operator means a missing registration surfaces later, on first
            // use of SimulatorService.
            SimulatorService = Locator.Current.GetService<ISimulatorService>()!;

            // MinGaugeValue is still 0 here, so the title starts as "0 RPM".
            GaugeTitle = new LabelVisual
            {
                Text = $"{MinGaugeValue:F0} RPM",
                TextSize = 18
            };

            // The needle must exist before UpdateGaugeSeries runs, because that call goes on to
            // UpdateGaugeVisualProperties, which paints it.
            RpmGaugeNeedle = new NeedleVisual { Value = MinGaugeValue };
            // Builds the sections from the defaults above. With 0, 800, 1800 and 3000 the widths
            // are 800 yellow, 1000 green and 1200 red.
            UpdateGaugeSeries();

            // Every subscription below is added to d, so deactivation removes all of them
            // together.
            this.WhenActivated(d =>
            {
                // Binds the event by name and marshals to the UI thread, so the needle, title and
                // tick colours are re-read whenever the theme variant changes.
                Observable.FromEventPattern(Application.Current!, "ActualThemeVariantChanged")
                    .ObserveOn(MainThreadScheduler)
                    .Subscribe(_ =>
                    {
                        UpdateGaugeVisualProperties();
                    })
                    .DisposeWith(d);

                // The reset runs before _product is replaced, so any reset work done by this call
                // still sees the previous product. The providers are then re-initialised against
                // the new one.
                productObs
                    .ObserveOn(MainThreadScheduler)
                    .Subscribe(product =>
                    {
                        SimulatorService.ResetAndRemove(ResetAndRemoveFilter);
                        _product = product;
                        InitializeParameters(product);
                    })
                    .DisposeWith(d);

                // Each link change first resets this panel's messages. Tickers are re-added only
                // for a non-null, connected link, so a disconnect leaves none registered.
                deviceLinkObs
                    .ObserveOn(MainThreadScheduler)
                    .Subscribe(state =>
                    {
                        SimulatorService.ResetAndRemove(ResetAndRemoveFilter);

                        _deviceLink = state.deviceLink;

                        if (_deviceLink is not null && state.hasConnection)
                        {
                            // Engine state / gauge parameters (0.1s) - the engine-specific
                            // subset driven by the Engine panel UI.
                            SimulatorService.Add(OilPressure.CreateMessage(TimeSpan.FromMilliseconds(100), _deviceLink, _product!, MainThreadScheduler));
                            // All eight readings use the same 100 ms period, link, product and
                            // scheduler.
                            SimulatorService.Add(EngineHours.CreateMessage(TimeSpan.FromMilliseconds(100), _deviceLink, _product!, MainThreadScheduler));
                            SimulatorService.Add(OilLevel.CreateMessage(TimeSpan.FromMilliseconds(100), _deviceLink, _product!, MainThreadScheduler));
                            SimulatorService.Add(OilTemp.CreateMessage(TimeSpan.FromMilliseconds(100), _deviceLink, _product!, MainThreadScheduler));
                            SimulatorService.Add(CoolantPressure.CreateMessage(TimeSpan.FromMilliseconds(100), _deviceLink, _product!, MainThreadScheduler));
                            SimulatorService.Add(CoolantLevel.CreateMessage(TimeSpan.FromMilliseconds(100), _deviceLink, _product!, MainThreadScheduler));
                            SimulatorService.Add(CoolantTemp.CreateMessage(TimeSpan.FromMilliseconds(100), _deviceLink, _product!, MainThreadScheduler));
                            SimulatorService.Add(FuelLevel.CreateMessage(TimeSpan.FromMilliseconds(100), _deviceLink, _product!, MainThreadScheduler));
                            // RPM range ticker, polled every 5 seconds.
                            SimulatorService.Add(RpmRangeMessage());

                            // Requested RPM is read before transmit RPM is registered. The
                            // transmit ticker sends whatever value the requested-RPM parameter
                            // holds when it runs.
                            SimulatorService.Add(RequestedRpmMessage());
                            SimulatorService.Add(TransmitRpmMessage());
                        }
                    })
                    .DisposeWith(d);

                // This subscription has no ObserveOn, so IsEngineRunning is set on whichever
                // thread the data store raises the change.
                SimulatorService.DataStore.WhenAnyValue(x => x.PanelStateValue)
                    .Subscribe(state =>
                    {
                        // The data store holds the state as a double, so each enum member is cast
                        // to double for comparison. These four states count as running.
                        if (state is (double)PanelHandlerState.RUN or (double)PanelHandlerState.DM_EXTERNAL_START or (double)PanelHandlerState.AUTOSTART_DELAYED or (double)PanelHandlerState.AUTOSTART_DLAYD_PRIME)
                        {
                            IsEngineRunning = true;
                        }
                        else if (state is (double)PanelHandlerState.STOP_COMMAND or (double)PanelHandlerState.READY_TO_START or (double)PanelHandlerState.POTENTIAL_CONFLICT_DM_PC)
                        {
                            // Any state in neither list leaves IsEngineRunning unchanged. A
                            // transitional state therefore keeps the last decision.
                            IsEngineRunning = false;
                        }
                    })
                    .DisposeWith(d);

                // Provider value-update subscriptions share the activation disposables, so they
                // end together with the rest.
                OilPressure.RegisterValueUpdate(d);
                EngineHours.RegisterValueUpdate(d);
                OilLevel.RegisterValueUpdate(d);
                OilTemp.RegisterValueUpdate(d);
                CoolantPressure.RegisterValueUpdate(d);
                CoolantLevel.RegisterValueUpdate(d);
                CoolantTemp.RegisterValueUpdate(d);
                FuelLevel.RegisterValueUpdate(d);

                // Tickers write into the data store, and these two subscriptions mirror those
                // values into bindable properties.
                SimulatorService.DataStore.WhenAnyValue(x => x.TransmitRpm)
                    .Subscribe(x => TransmitRpm = x)
                    .DisposeWith(d);

                SimulatorService.DataStore.WhenAnyValue(x => x.RequestedRpm)
                    .Subscribe(x => RequestedRpm = x)
                    .DisposeWith(d);

                // For example, a TransmitRpm of 1799.7 puts the needle at 1799.7 and the title at
                // "1800 RPM", because F0 rounds to whole numbers.
                this.WhenAnyValue(x => x.TransmitRpm)
                    .Subscribe(x =>
                    {
                        RpmGaugeNeedle!.Value = x;
                        GaugeTitle!.Text = $"{x:F0} RPM";
                    })
                    .DisposeWith(d);
            });
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// EngineViewModel only cares about keys that are specifically part of the engine panel.
        /// </summary>
        public bool ResetAndRemoveFilter(SimulatorUsbMessage msg) =>
            msg.Key switch
            {
                OilPressureKey or
                CoolantTempKey or
                MinRpmKey or
                RequestedRpmKey or
                TransmitRpmKey or
                EngineHoursKey or
                OilLevelKey or
                CoolantPressureKey or
                OilTempKey or
                CoolantLevelKey or
                FuelLevelKey => true,
                _ => false
            };

        #endregion

        #region private Functions

        /// <summary>
        /// Run on every product change so that each provider refers to the new product.
        /// </summary>
        private void InitializeParameters(Product product)
        {
            OilPressure.Initialize(product);
            EngineHours.Initialize(product);
            OilLevel.Initialize(product);
            OilTemp.Initialize(product);
            CoolantPressure.Initialize(product);
            CoolantLevel.Initialize(product);
            CoolantTemp.Initialize(product);
            FuelLevel.Initialize(product);
        }

        /// <summary>
        /// Looks up the accent and primary text brushes for the current theme variant. The casts
        /// assume both resources exist and are SolidColorBrush.
        /// </summary>
        private void UpdateGaugeVisualProperties()
        {
            var themeVariant = Application.Current!.ActualThemeVariant;

            // Alpha is forced to 255, so the needle is opaque even if the accent brush is
            // translucent.
            var color = ((SolidColorBrush)Application.Current!.FindResource(themeVariant, "AccentFillColorDefaultBrush")!).Color.ToSKColor().WithAlpha(255);

            RpmGaugeNeedle!.Fill = new SolidColorPaint(color);

            var fill = ((SolidColorBrush)Application.Current!.FindResource(themeVariant, "TextFillColorPrimaryBrush")!).Color.ToSKColor(); ;
            GaugeTitle!.Paint = new SolidColorPaint(fill);

            // A new array is assigned so that the bound property changes and the ticks pick up the
            // new paints.
            RpmGaugeVisualElements = new VisualElement[]
            {
                new AngularTicksVisual
                {
                    // Fixed sizes and offsets for tick labels and marks, independent of the RPM
                    // range.
                    LabelsSize = 16,
                    LabelsOuterOffset = 15,
                    LabelsPaint = new SolidColorPaint(fill),
                    Stroke = new SolidColorPaint(fill),
                    OuterOffset = 65,
                    TicksLength = 20
                },
                RpmGaugeNeedle
            };
        }

        /// <summary>
        /// Section widths are differences between adjacent bounds. With a device range of min 600,
        /// run 2000 and max 3600, the widths are 600 yellow, 1400 green and 1600 red.
        /// </summary>
        private void UpdateGaugeSeries()
        {
            // All three coloured sections share this radius offset and width, so they form one
            // ring.
            var sectionsOuter = 130;
            var sectionsWidth = 20;

            RpmGaugeSeries = GaugeGenerator.BuildAngularGaugeSections(new GaugeItem[]
            {
                new GaugeItem(MinRpmValue-MinGaugeValue, series =>
                {
                    SetGaugeItemStyle(sectionsOuter, sectionsWidth, series, SKColors.Yellow);
                }),
                new GaugeItem(RunRpmValue - MinRpmValue, series =>
                {
                    SetGaugeItemStyle(sectionsOuter, sectionsWidth, series, SKColors.Green);
                }),
                new GaugeItem(MaxGaugeValue - RunRpmValue, series =>
                {
                    SetGaugeItemStyle(sectionsOuter, sectionsWidth, series, SKColors.Red);
                }),
                new GaugeItem(GaugeItem.Background, series =>
                {
                    // The background item is left without fill.
                    series.Fill = null;
                })});

            // Reapplies theme colours to the needle, title and ticks after each rebuild.
            UpdateGaugeVisualProperties();
        }

        /// <summary>
        /// Applies one colour plus the shared ring geometry to a section. IsRelativeToMinValue is
        /// set on every coloured section.
        /// </summary>
        private static void SetGaugeItemStyle(
            double sectionsOuter,
            double sectionsWidth,
            PieSeries<ObservableValue> series,
            SKColor color)
        {
            series.Fill = new SolidColorPaint(color);
            series.IsRelativeToMinValue = true;
            series.OuterRadiusOffset = sectionsOuter;
            series.MaxRadialColumnWidth = sectionsWidth;
        }

        /// <summary>
        /// Validates a device-supplied RPM range value (NV_RPM_MIN/IDLE/RUN/MAX) and stores it in
        /// parameter.ValueScaled. Returns false when the raw value is rejected.
        /// </summary>
        private bool UpdateRpmRangeValue(Generated.Parameter parameter, uint rawValue)
        {
            // Validation uses the product's current version. Callers have already checked _product
            // for null.
            if (!parameter.ValidateRaw(_product!.Versions[_product.CurrentVersion], rawValue, out var result))
            {
                return false;
            }

            // ValidateRaw yields the scaled value, and the caller reads it back from ValueScaled
            // after a true result.
            if (parameter.ValueScaled != result)
            {
                parameter.ValueScaled = result;
            }

            return true;
        }

        /// <summary>
        /// Owns the NV_RPM_MIN/IDLE/RUN/MAX streams. Reads all four parameters in a single batched
        /// GET (one USB round-trip) and updates the bound range properties that drive the gauge
        /// sections.
        /// </summary>
        private SimulatorUsbMessage RpmRangeMessage()
        {
            // Keyed by MinRpmKey with a 5000 ms period. The first callback runs each tick and the
            // second runs on reset.
            return new SimulatorUsbMessage(
                MinRpmKey,
                TimeSpan.FromMilliseconds(5000),
                msg =>
                {
                    // Skips the tick entirely without a link or product, or while this message is
                    // being reset.
                    if (_deviceLink is null || _product is null || msg.IsResetting) return;

                    var min = _product.GetParameter(MinRpmKey);
                    var idle = _product.GetParameter(IdleRpmKey);
                    var run = _product.GetParameter(RunRpmKey);
                    var max = _product.GetParameter(MaxRpmKey);

                    // One command lists all four ids, so a single response carries every range
                    // value.
                    var cmd = CmdFactory.FromJson($"{{\"cmd\": 0, \"ids\": [{min.Id}, {idle.Id}, {run.Id}, {max.Id}]}}");

                    // Runs on the UI thread so that property writes and the gauge rebuild happen
                    // there. IsResetting is checked again because a reset can begin between the
                    // tick and this callback.
                    Scheduler.ScheduleAsync(MainThreadScheduler, async (s, ct) =>
                    {
                        if (msg.IsResetting) return;

                        var response = await _deviceLink.ExecuteCommand(cmd);

                        // Any device error drops the whole batch, and the current range values
                        // stay as they are.
                        if (response.Error != customizerDriversLib.Protocol.Responses.Errors.ResponseError.NoError) return;

                        var document = JsonDocument.Parse(response.Result);
                        if (!document.RootElement.TryGetProperty("data", out var data)) return;

                        // Items are matched by id, so the response order does not matter. Unknown
                        // ids are ignored.
                        foreach (var item in data.EnumerateArray())
                        {
                            var id = item.GetProperty("id").GetInt32();
                            var itemData = item.GetProperty("data");

                            // Returning here also skips UpdateGaugeSeries, so any values already
                            // applied in this loop wait for a later rebuild.
                            if (msg.IsResetting)
                            {
                                return;
                            }

                            // Items whose data is not an unsigned 32-bit integer are skipped
                            // without affecting the others.
                            if (!itemData.TryGetUInt32(out var raw)) continue;

                            if (id == min.Id)
                            {
                                if (UpdateRpmRangeValue(min, raw))
                                {
                                    // Applied only when validation passes. A rejected raw value
                                    // leaves the previous bound value in place.
                                    MinRpmValue = (double)min.ValueScaled!;
                                }
                            }
                            else if (id == idle.Id)
                            {
                                if (UpdateRpmRangeValue(idle, raw))
                                {
                                    IdleRpmValue = (double)idle.ValueScaled!;
                                }
                            }
                            else if (id == run.Id)
                            {
                                if (UpdateRpmRangeValue(run, raw))
                                {
                                    RunRpmValue = (double)run.ValueScaled!;
                                }
                            }
                            else if (id == max.Id && UpdateRpmRangeValue(max, raw))
                            {
                                MaxGaugeValue = (double)max.ValueScaled!;
                            }
                        }

                        // Rebuilt once after the loop, even when no value changed.
                        UpdateGaugeSeries();
                    });
                },
                msg =>
                {
                    // Defaults are restored before the product check, so the gauge returns to
                    // 0/800/1800/3000 even without a product.
                    MinGaugeValue = 0;
                    MinRpmValue = 800;
                    IdleRpmValue = 800;
                    RunRpmValue = 1800;
                    MaxGaugeValue = 3000;

                    if (_product is null) return;

                    var min = _product.GetParameter(MinRpmKey);
                    var idle = _product.GetParameter(IdleRpmKey);
                    var run = _product.GetParameter(RunRpmKey);
                    var max = _product.GetParameter(MaxRpmKey);

                    // The product's four range parameters are also returned to their defaults.
                    min.SetDefault();
                    idle.SetDefault();
                    run.SetDefault();
                    max.SetDefault();

                    UpdateGaugeSeries();
                },
                true);
        }

        /// <summary>
        /// Owns the fREQUESTED_RPM 100ms ticker.
        ///   * tick: GET the current value from the device, validate it, store it in the data store
        ///     and raise ShouldUpdate.
        ///   * reset: zero the requested RPM locally and restore the parameter's original value.
        /// </summary>
        private SimulatorUsbMessage RequestedRpmMessage()
        {
            // 100 ms ticker for the requested RPM. Every exit path, including the early ones, sets
            // msg.ShouldUpdate.
            return new SimulatorUsbMessage(
                RequestedRpmKey,
                TimeSpan.FromMilliseconds(100),
                msg =>
                {
                    if (_deviceLink is null || _product is null || msg.IsResetting)
                    {
                        msg.ShouldUpdate = true;
                        return;
                    }

                    var parameter = _product.GetParameter(RequestedRpmKey);
                    // Reads only the requested-RPM parameter.
                    var cmd = CmdFactory.FromJson($"{{\"cmd\": 0, \"ids\": [{parameter.Id}]}}");

                    // The reset check is repeated on the UI thread because a reset may have
                    // started since the tick.
                    Scheduler.ScheduleAsync(MainThreadScheduler, async (s, ct) =>
                    {
                        if (msg.IsResetting)
                        {
                            msg.ShouldUpdate = true;
                            return;
                        }

                        var response = await _deviceLink.ExecuteCommand(cmd);

                        // On a device error the stored requested RPM is left unchanged.
                        if (response.Error != customizerDriversLib.Protocol.Responses.Errors.ResponseError.NoError)
                        {
                            msg.ShouldUpdate = true;
                            return;
                        }

                        var document = JsonDocument.Parse(response.Result);
                        if (!document.RootElement.TryGetProperty("data", out var data))
                        {
                            msg.ShouldUpdate = true;
                            return;
                        }

                        foreach (var item in data.EnumerateArray())
                        {
                            var id = item.GetProperty("id").GetInt32();
                            var itemData = item.GetProperty("data");
                            // Ignores items for other ids.
                            if (id != parameter.Id) continue;

                            // Read as a double here, whereas the range ticker reads unsigned
                            // integers.
                            if (!itemData.TryGetDouble(out var doubleValue)) continue;

                            if (msg.IsResetting)
                            {
                                msg.ShouldUpdate = true;
                                return;
                            }
                            // An invalid value does not stop the loop, so a later item with the
                            // same id could still be accepted.
                            if (parameter.ValidateRaw(_product.Versions[_product.CurrentVersion], doubleValue, out var result))
                            {
                                if (parameter.ValueScaled != result)
                                {
                                    parameter.ValueScaled = result;
                                }

                                // This write reaches the RequestedRpm property through the
                                // data-store subscription in the constructor. The transmit ticker
                                // reads the parameter itself.
                                SimulatorService.DataStore.RequestedRpm = (double)parameter.ValueScaled;
                                // Stops at the first accepted value.
                                break;
                            }
                        }

                        msg.ShouldUpdate = true;
                    });
                },
                msg =>
                {
                    // Zeroed before the product check, so the bound value clears even without a
                    // product.
                    SimulatorService.DataStore.RequestedRpm = 0;

                    if (_product is null) return;

                    // msg.Key is RequestedRpmKey for this message.
                    var parameter = _product.GetParameter(msg.Key);
                    // Restores the stored original value only when one exists and is not null.
                    // Otherwise the last read value stays.
                    if (parameter.TryGetOriginalValue(out var value) && value is not null)
                    {
                        parameter.ValueScaled = value;
                    }
                },
                false);
        }

        /// <summary>
        /// Owns the db_0190_ENGINE_RPM (transmit RPM) 100ms ticker.
        ///   * tick: compute the value to transmit (the requested RPM if the engine is running,
        ///     otherwise 0), update the parameter and the data store, and push it to the device
        ///     with command 16.
        ///   * reset: zero the transmitted RPM locally and on the device, and set the panel state
        ///     parameter on the device.
        /// </summary>
        private SimulatorUsbMessage TransmitRpmMessage()
        {
            // 100 ms ticker that pushes the engine RPM to the device.
            return new SimulatorUsbMessage(
                TransmitRpmKey,
                TimeSpan.FromMilliseconds(100),
                msg =>
                {
                    // Without a link or product, or while resetting, the tick sends nothing but
                    // still sets ShouldUpdate.
                    if (_deviceLink is null || _product is null || msg.IsResetting)
                    {
                        msg.ShouldUpdate = true;
                        return;
                    }

                    var requestedRpm = _product.GetParameter(RequestedRpmKey);
                    var transmitRpm = _product.GetParameter(TransmitRpmKey);

                    // While the engine is not running the raw value is 0, whatever RPM is
                    // requested. While running, it is the requested scaled value converted to this
                    // parameter's raw form.
                    var newTransmitted = IsEngineRunning ? (uint)transmitRpm.ToRaw(requestedRpm.ValueScaled) : 0u;

                    // A rejected value leaves both the parameter and the data store unchanged, and
                    // nothing is sent this tick.
                    if (!transmitRpm.ValidateRaw(_product!.Versions[_product.CurrentVersion], newTransmitted, out var result))
                    {
                        msg.ShouldUpdate = true;
                        return;
                    }
                    if (transmitRpm.ValueScaled != result)
                    {
                        transmitRpm.ValueScaled = result;
                    }
                    // Drives the needle and title through the TransmitRpm subscriptions.
                    SimulatorService.DataStore.TransmitRpm = (double)transmitRpm.ValueScaled;

                    // The command carries the raw form of the validated value, not newTransmitted
                    // directly.
                    var rawValue = transmitRpm.GetRawAsString();
                    // The t field is UInt16.MaxValue (65535) while running and 0 otherwise.
                    var rawType = IsEngineRunning ? UInt16.MaxValue : 0;
                    // Command 16 carries one entry with the parameter id, its raw value, the t
                    // field and p set to 3.
                    var cmd = CmdFactory.FromJson($"{{\"cmd\": 16, \"data\": [{{\"id\": {transmitRpm.Id}, \"v\": {rawValue}, \"t\": {rawType}, \"p\": 3}}]}}");

                    // The response is not inspected. ShouldUpdate is set only once the command
                    // finishes.
                    Scheduler.ScheduleAsync(MainThreadScheduler, async (s, ct) =>
                    {
                        await _deviceLink.ExecuteCommand(cmd);
                        msg.ShouldUpdate = true;
                    });
                },
                msg =>
                {
                    // Zeroed first so the needle drops even when there is no link or product.
                    SimulatorService.DataStore.TransmitRpm = 0;

                    if (_deviceLink is null || _product is null) return;

                    var transmitRpm = _product.GetParameter(msg.Key);
                    // Sets the raw value to 0, so GetRawAsString below yields the zero form for
                    // the command.
                    transmitRpm.ValueRaw = UInt32.MinValue;

                    var panelState = _product.GetParameter(PanelStateKey);

                    var rawValue = transmitRpm.GetRawAsString();
                    // One command writes two entries: the panel state parameter with v 1, t 5 and
                    // p 1, then the zeroed transmit RPM with t 0 and p 3.
                    var cmd = CmdFactory.FromJson($"{{\"cmd\": 16, \"data\": [{{\"id\": {panelState.Id}, \"v\": 1, \"t\": 5, \"p\": 1}},{{\"id\": {transmitRpm.Id}, \"v\": {rawValue}, \"t\": 0, \"p\": 3}}]}}");

                    // The reset does not set ShouldUpdate and ignores the command's result.
                    Scheduler.ScheduleAsync(MainThreadScheduler, async (s, ct) =>
                    {
                        await _deviceLink.ExecuteCommand(cmd);
                    });
                },
                false);
        }

        #endregion
    }
}
