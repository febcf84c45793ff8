/*
 * Runs the simulator pages' view models against an attached controller running firmware 1.3,
 * feeding them the product and the device link through two replay subjects the way
 * SimulatorViewModel does. A page's value is checked by reading the parameter back from the device
 * through the link and polling until it matches or the timeout runs out. Each test activates a
 * page, calls Start, changes values, calls Stop and checks that the device holds the product
 * defaults again, then detaches the controller in finally. The throttle chart test also renders
 * the view headless and looks for the line colours in the captured frame. The last test builds the
 * whole SimulatorViewModel over a local driver service and signs in an account without a licence,
 * checking that simulating cannot be started.
 */
using System.Diagnostics;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text.Json;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Media.Imaging;
using BeldaVan;
using Customizer.Interfaces;
using Customizer.Models;
using Customizer.Services;
using Customizer.Tests.Devices;
using Customizer.Tests.Licensing;
using Customizer.ViewModels;
using Customizer.ViewModels.Simulator;
using Customizer.Views;
using Customizer.Views.Simulator;
using customizerDriversLib.Entry;
using customizerDriversLib.Entry.Commands;
using customizerDriversLib.Entry.DeviceConnect;
using customizerDriversLib.Protocol.Responses.Errors;
using Generated;
using Splat;
using Xunit;

namespace Customizer.Tests.App.Simulator;

/// <summary>
/// The simulator pages against the controller stand-in, behind the licence check: each page's view model gets the
/// product and a link to the device as SimulatorViewModel hands them on Start, and queues its messages on the app's
/// SimulatorService.
/// </summary>
[Collection(DeviceEnvironment.Collection)]
public sealed class SimulatorTests : IDisposable
{
    /// <summary>
    /// Passed as both numeric arguments to GetLink, for every link these tests open.
    /// </summary>
    private const int Access = 8646;
    /// <summary>
    /// Bounds each command wait and each polling loop in this class.
    /// </summary>
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);

    private readonly DeviceEnvironment _env;
    private readonly LicensingEnvironment _licensing;
    /// <summary>
    /// One service per test instance, registered in Splat so the pages queue on it, and disposed
    /// with the test.
    /// </summary>
    private readonly SimulatorService _service = new();
    /// <summary>
    /// Holds only the latest product and replays it to anyone subscribing later.
    /// </summary>
    private readonly ReplaySubject<Product> _product = new(1);
    /// <summary>
    /// Pairs the link, or null, with the simulating flag; Start pushes the link with true and Stop
    /// pushes null with false.
    /// </summary>
    private readonly ReplaySubject<(IDeviceLink?, bool)> _device = new(1);
    /// <summary>
    /// Built once per test instance and only read, as the values Stop should bring back.
    /// </summary>
    private readonly Product _defaults = DefaultProduct();

    public SimulatorTests(DeviceEnvironment env, LicensingEnvironment licensing)
    {
        _env = env;
        _licensing = licensing;
        Locator.CurrentMutable.RegisterConstant<ISimulatorService>(_service);
    }

    public void Dispose() => _service.Dispose();

    private static Product DefaultProduct()
    {
        var product = Platform.TgMini.CreateProductInstance(ProductId.PririLio200);
        // Setting the version must succeed, and comes before LoadDefaults so the defaults loaded
        // are those of version 1.3.
        Assert.True(product.TrySetCurrentVersion(FirmwareVersion.Parse("1.3")));
        product.LoadDefaults();
        return product;
    }

    private async Task<(DeviceEnvironment.Controller Controller, IDeviceLink Link)> Attach()
    {
        // Firmware 1.3, the same version DefaultProduct selects, so the product's parameter ids
        // are the ones the controller answers to.
        var controller = await _env.Attach("PririLio200", "1.3");
        return (controller, _env.Driver.GetLink(controller.DeviceId, Access, Access));
    }

    /// <summary>Starts simulating as SimulatorViewModel does: the product, then the link with simulating on.</summary>
    private void Start(IDeviceLink link)
    {
        // A new product is sent before the link, so a page already has the product when simulating
        // is turned on.
        _product.OnNext(DefaultProduct());
        _device.OnNext((link, true));
    }

    /// <summary>Stops simulating as SimulatorViewModel does.</summary>
    private void Stop() => _device.OnNext((null, false));

    private double Default(string key) => (double)_defaults.GetParameter(key).ValueScaled;

    private async Task<double> ReadScaled(IDeviceLink link, string key)
    {
        // A fresh product for each read gives the parameter's id and scaling without touching the
        // shared defaults.
        var parameter = DefaultProduct().GetParameter(key);
        // The doubled braces are escapes in the interpolated string; only the parameter's id is
        // inserted into the JSON.
        var response = await link.ExecuteCommand(CmdFactory.FromJson($"{{\"cmd\": 0, \"ids\": [{parameter.Id}]}}")).WaitAsync(Timeout);
        Assert.Equal(ResponseError.NoError, response.Error);
        // The value sits at data[0].data of the response; the device gives it raw and ToScaled
        // converts it into the units the pages use.
        var data = JsonDocument.Parse(response.Result).RootElement.GetProperty("data")[0].GetProperty("data");
        return (double)parameter.ToScaled(data.GetDouble());
    }

    /// <summary>The controller's own side: a value its firmware sets.</summary>
    private async Task WriteScaled(IDeviceLink link, string key, double value)
    {
        // A fresh product, because setting ValueScaled below would otherwise change the defaults
        // the tests compare against.
        var parameter = DefaultProduct().GetParameter(key);
        // The caller passes a scaled value; setting it on the parameter lets GetRawAsString give
        // the raw text the command sends.
        parameter.ValueScaled = value;
        var response = await link.ExecuteCommand(CmdFactory.FromJson(
            $"{{\"cmd\": 16, \"data\": [{{\"id\": {parameter.Id}, \"v\": {parameter.GetRawAsString()}, \"t\": 65535, \"p\": 3}}]}}")).WaitAsync(Timeout);
        Assert.Equal(ResponseError.NoError, response.Error);
    }

    private static async Task Until(Func<Task<bool>> condition, string what)
    {
        var watch = Stopwatch.StartNew();
        // The condition is checked first, so one already true returns with no delay; otherwise it
        // is checked every 100 ms and the test fails with the given text once Timeout has passed.
        while (!await condition())
        {
            Assert.True(watch.Elapsed < Timeout, what);
            await Task.Delay(100);
        }
    }

    /// <summary>
    /// Wraps a plain condition so both kinds share the same loop and timeout.
    /// </summary>
    private static Task Until(Func<bool> condition, string what) => Until(() => Task.FromResult(condition()), what);

    private Task DeviceHas(IDeviceLink link, string key, double value) =>
        Until(async () => Math.Abs(await ReadScaled(link, key) - value) < 1e-3, $"{key} did not become {value} on the device.");

    [AvaloniaFact]
    public async Task Engine_RpmComesBackToTheGauge_ValuesReachTheDevice_StopResetsThem()
    {
        var (controller, link) = await Attach();
        try
        {
            // The controller's set points and the RPM it requests.
            await WriteScaled(link, "NV_RPM_RUN", 2000);
            await WriteScaled(link, "fREQUESTED_RPM", 1500);

            var engine = new EngineViewModel(_product, _device);
            using var activation = engine.Activator.Activate();
            // The panel state is RUN before Start; later the test sets STOP_COMMAND and expects
            // the engine RPM on the device to drop to 0.
            _service.DataStore.PanelStateValue = (double)PanelHandlerState.RUN;
            Start(link);

            // The wait ends only when the set point, the requested and transmitted RPM, the gauge
            // needle and its title all agree; the failure text prints the values reached.
            await Until(() => engine.RunRpmValue == 2000 && engine.RequestedRpm == 1500 && engine.TransmitRpm == 1500 &&
                              engine.RpmGaugeNeedle!.Value == 1500 && engine.GaugeTitle!.Text == "1500 RPM",
                $"The set points and requested RPM did not come back from the device to the gauge: {engine.RunRpmValue} {engine.RequestedRpm} {engine.TransmitRpm} {engine.GaugeTitle!.Text}.");
            await DeviceHas(link, "db_0190_ENGINE_RPM", 1500);

            // Engine hours must be enabled before a value is set, so the write cannot be dropped
            // by a disabled field.
            Assert.True(engine.EngineHours.Enabled);
            engine.EngineHours.Value = 1234;
            await DeviceHas(link, "db_0247_TOTAL_ENGINE_HOURS", 1234);

            // Stopping the engine (panel state) transmits 0.
            _service.DataStore.PanelStateValue = (double)PanelHandlerState.STOP_COMMAND;
            await DeviceHas(link, "db_0190_ENGINE_RPM", 0);

            _service.DataStore.PanelStateValue = (double)PanelHandlerState.RUN;
            await DeviceHas(link, "db_0190_ENGINE_RPM", 1500);

            // After Stop, the hours return to the default, the RPM to 0 and the state machine to
            // READY_TO_START, and the page's own transmitted RPM reads 0.
            Stop();
            await DeviceHas(link, "db_0247_TOTAL_ENGINE_HOURS", Default("db_0247_TOTAL_ENGINE_HOURS"));
            await DeviceHas(link, "db_0190_ENGINE_RPM", 0);
            await DeviceHas(link, "AUTO_START_STATE_MACHINE", (double)PanelHandlerState.READY_TO_START);
            Assert.Equal(0, engine.TransmitRpm);
        }
        finally
        {
            await _env.Detach(controller);
        }
    }

    [AvaloniaFact]
    public async Task TierFour_ValuesReachTheDevice_StopResetsThem()
    {
        var (controller, link) = await Attach();
        try
        {
            var tierFour = new TierFourViewModel(_product, _device);
            using var activation = tierFour.Activator.Activate();
            Start(link);

            await Until(() => tierFour.SootLevel.Enabled && tierFour.AshLevel.Enabled, "The Tier 4 values were not set up.");
            // Whole numbers of increments above the minimum keep the values on the fields' step;
            // with minimum 0 and increment 0.5, soot would be 5 and ash 10.
            var soot = tierFour.SootLevel.Minimum + 10 * tierFour.SootLevel.Increment;
            var ash = tierFour.AshLevel.Minimum + 20 * tierFour.AshLevel.Increment;
            tierFour.SootLevel.Value = soot;
            tierFour.AshLevel.Value = ash;
            await DeviceHas(link, "db_3719_SOOT_PERCENT", soot);
            await DeviceHas(link, "db_3720_ASH_PERCENT", ash);

            // An active regeneration, picked from its list, turns the exhaust high temperature lamp on.
            tierFour.DpfActiveRegenStatus.SelectedIndex = 1;
            // The lamp is checked at once on the page, while the device value below is polled.
            Assert.Equal(1, tierFour.ExhaustHighTempLamp.Value);
            await DeviceHas(link, "REGEN_ACTIVE_SPN_3700", 1);

            Stop();
            await DeviceHas(link, "db_3719_SOOT_PERCENT", Default("db_3719_SOOT_PERCENT"));
            await DeviceHas(link, "db_3720_ASH_PERCENT", Default("db_3720_ASH_PERCENT"));
        }
        finally
        {
            await _env.Detach(controller);
        }
    }

    [AvaloniaFact]
    public async Task Transducers_ValuesReachTheDevice_StopResetsThem()
    {
        var (controller, link) = await Attach();
        try
        {
            var transducers = new TransducersViewModel(_product, _device);
            using var activation = transducers.Activator.Activate();
            Start(link);

            await Until(() => transducers.Transducer1PercentX10.Enabled && transducers.SwitchFloat1.Enabled, "The transducer values were not set up.");
            // Set 25 increments above the minimum, so the value is a valid step of the field.
            var percent = transducers.Transducer1PercentX10.Minimum + 25 * transducers.Transducer1PercentX10.Increment;
            transducers.Transducer1PercentX10.Value = percent;
            // OnValue is the switch's own on value, so the test needs no constant for it.
            transducers.SwitchFloat1.Value = transducers.SwitchFloat1.OnValue;
            await DeviceHas(link, "TRANS_1_PERCENT_x10", percent);
            await DeviceHas(link, "SWITCH_FLOAT1", transducers.SwitchFloat1.OnValue);

            Stop();
            await DeviceHas(link, "TRANS_1_PERCENT_x10", Default("TRANS_1_PERCENT_x10"));
            await DeviceHas(link, "SWITCH_FLOAT1", Default("SWITCH_FLOAT1"));
        }
        finally
        {
            await _env.Detach(controller);
        }
    }

    [AvaloniaFact]
    public async Task ThrottleChart_PlotsRequestedAndTransmittedRpmWithStateMarkers()
    {
        var (controller, link) = await Attach();
        try
        {
            await WriteScaled(link, "fREQUESTED_RPM", 1200);

            var engine = new EngineViewModel(_product, _device);
            using var activation = engine.Activator.Activate();
            var chart = new ThrottleChartViewModel(_product, _device);
            var window = new Window { Width = 1000, Height = 600, Content = new ThrottleChartView { ViewModel = chart } };
            window.Show();

            _service.DataStore.PanelStateValue = (double)PanelHandlerState.RUN;
            _service.DataStore.PanelStateString = "Run";
            Start(link);

            // Series 0 is the requested RPM, 1 the transmitted RPM and 2 the state markers; the
            // collections are read live, so later waits see points added after this line.
            var requested = (IEnumerable<ThrottleChartObservablePoint>)chart.Series[0].Values!;
            var transmitted = (IEnumerable<ThrottleChartObservablePoint>)chart.Series[1].Values!;
            var states = (IEnumerable<ThrottleChartObservablePoint>)chart.Series[2].Values!;
            await Until(() => requested.Any(p => p.Value == 1200) && transmitted.Any(p => p.Value == 1200),
                "The requested and transmitted RPM were not plotted.");
            // While the panel stays in Run there is exactly one marker, labelled with the panel
            // state string.
            Assert.Equal("Run", Assert.Single(states).State);

            // Changing only the state string is enough to add a second marker carrying the new
            // text.
            _service.DataStore.PanelStateString = "Stop";
            await Until(() => states.Count() == 2, "The state change was not marked.");
            Assert.Equal("Stop", states.Last().State);

            // Both charts drew the series: the requested (blue) and transmitted (red) lines are on the frame.
            await Task.Delay(500);
            // The headless platform renders the window and returns the frame; it is saved as a PNG
            // in the temp folder for a look after a run.
            var frame = window.CaptureRenderedFrame()!;
            var path = Path.Combine(Path.GetTempPath(), "customizer-throttle-chart.png");
            frame.Save(path);
            var pixels = Pixels(frame);
            // Blue counts as blue above 200 with red and green below 80; the next line tests red
            // the same way.
            Assert.Contains(pixels, p => p.B > 200 && p.R < 80 && p.G < 80);
            Assert.Contains(pixels, p => p.R > 200 && p.G < 80 && p.B < 80);

            Stop();
            // After Stop a short wait lets points already on their way arrive; the count then must
            // not grow over the next second, showing plotting stopped.
            await Task.Delay(500);
            var count = requested.Count();
            await Task.Delay(1000);
            Assert.Equal(count, requested.Count());
            window.Close();
        }
        finally
        {
            await _env.Detach(controller);
        }
    }

    private static List<(byte R, byte G, byte B)> Pixels(WriteableBitmap frame)
    {
        using var buffer = frame.Lock();
        // RowBytes times the height covers every row with its padding; all of it is copied out of
        // the locked frame.
        var bytes = new byte[buffer.RowBytes * buffer.Size.Height];
        System.Runtime.InteropServices.Marshal.Copy(buffer.Address, bytes, 0, bytes.Length);
        // Rgba8888 keeps the byte order; any other format is read as BGRA, with bytes 0 and 2
        // swapped, and the fourth byte of each group is skipped.
        var rgba = buffer.Format == Avalonia.Platform.PixelFormat.Rgba8888;
        var pixels = new List<(byte, byte, byte)>();
        // The bound i + 3 keeps a short group at the end from being read past the buffer.
        for (var i = 0; i + 3 < bytes.Length; i += 4)
            pixels.Add(rgba ? (bytes[i], bytes[i + 1], bytes[i + 2]) : (bytes[i + 2], bytes[i + 1], bytes[i]));
        return pixels;
    }

    [AvaloniaFact]
    public async Task Simulator_WithoutLicence_StartStaysDisabled()
    {
        // The account service and the local driver service are registered before
        // SimulatorViewModel is built, so it picks up both.
        var account = new AccountService();
        Locator.CurrentMutable.RegisterConstant(account);
        Locator.CurrentMutable.RegisterConstant<IUsbDriverService>(new DriverService(_env.Driver));
        var (controller, _) = await Attach();
        try
        {
            var simulator = new SimulatorViewModel();
            var view = new SimulatorView { ViewModel = simulator };
            var window = new Window { Width = 1200, Height = 800, Content = view };
            window.Show();

            // The device is selected only once it is listed, then the test waits for the page to
            // finish setting it up.
            await Until(() => simulator.DeviceCollection.Any(d => d.Device.DeviceId == controller.DeviceId), "The device was not listed.");
            simulator.SelectedDevice = simulator.DeviceCollection.First(d => d.Device.DeviceId == controller.DeviceId);
            await Until(() => simulator.DeviceReadyToSimulate, "The device was not set up.");

            // Takes the first value CanExecute gives, with nobody signed in.
            Assert.False(await simulator.ToggleSimulatingCommand.CanExecute.FirstAsync());
            Assert.True(view.SignInBar!.IsOpen);

            // Signed in through the account service as the login window does, without a licence: the licence server
            // stand-in is asked and refuses every one.
            const string password = "Secret-123";
            // A new address for each run, so CreateAccount does not meet an account made before.
            var email = $"{Guid.NewGuid():N}@example.com";
            Assert.True(await account.CreateAccount(email, password, "Simulator user"));
            // The verification code is read from the licensing environment for the sign-up step.
            Assert.True(await account.VerifyAccount(email, _licensing.ReadCode(email, "sign-up")));
            Assert.True(await account.LoginWithCredentials(email, password));
            account.SetIsLoggedIn(true);
            Assert.True(await account.RefreshActiveLicense());
            // Statuses are refreshed against the current Unix time in seconds.
            account.RefreshLicenseStatuses(DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            // A short wait for the sign-in and licence state to reach the simulator page.
            await Task.Delay(200);

            Assert.True(simulator.IsLoggedIn);
            // The licence state is neither valid nor expiring, the two states the test checks
            // against.
            Assert.NotEqual(LicenseState.Valid, simulator.CurrentLicenseState);
            Assert.NotEqual(LicenseState.Expiring, simulator.CurrentLicenseState);
            Assert.False(await simulator.ToggleSimulatingCommand.CanExecute.FirstAsync());
            Assert.False(simulator.IsSimulating);
            window.Close();
        }
        finally
        {
            await _env.Detach(controller);
        }
    }

    /// <summary>
    /// The app's USB service over the device tests' one driver; the pages list the devices on each driver event, and
    /// this one gives one at subscription (the test driver sends no heartbeat events).
    /// </summary>
    private sealed class DriverService(DriverMain driver) : IUsbDriverService
    {
        /// <summary>
        /// Device ids marked busy; adding one twice keeps it once and removing an unmarked id
        /// changes nothing.
        /// </summary>
        private readonly HashSet<int> _busy = new();
        private readonly Subject<bool> _busyObservable = new();

        public DriverMain Driver => driver;
        /// <summary>
        /// The driver's own status events follow the one default event given at subscription.
        /// </summary>
        public IObservable<DeviceEvent> DriverEvent => driver.DeviceStatusObs.StartWith(default(DeviceEvent));
        public IObservable<bool> BusyObservable => _busyObservable;
        public bool AnyDeviceBusy() => _busy.Count > 0;
        /// <summary>
        /// The DFU and standard update flags always read false here, and their setters ignore what
        /// they are given.
        /// </summary>
        public bool IsDfuUpdating() => false;
        public void SetDfuUpdating(bool dfuUpdating) { }
        public bool IsStandardUpdating() => false;
        public void SetStandardUpdating(bool standardUpdating) { }
        public bool IsDeviceBusy(int deviceId) => _busy.Contains(deviceId);

        public void SetDeviceBusy(int deviceId, bool busy)
        {
            if (busy) _busy.Add(deviceId); else _busy.Remove(deviceId);
            // Every call publishes whether any device is busy, even when the set did not change.
            _busyObservable.OnNext(AnyDeviceBusy());
        }
    }
}
