using System.Diagnostics;
using customizerDriversLib.Entry;
using customizerDriversLib.Entry.Commands.Ascii;
using customizerDriversLib.Interop.Windows;
using customizerDriversLib.Protocol.Responses;
using customizerDriversLib.Protocol.Responses.Errors;
using Xunit;

namespace Customizer.Tests.Devices;

/// <summary>
/// The tests that set CUSTOMIZER_SERIAL_PORTS run one at a time, and the device tests share one DriverMain (which
/// watches that setting from its start on, as the app's one does).
/// </summary>
[CollectionDefinition(DeviceEnvironment.Collection)]
public class SerialPortsSettingCollection : ICollectionFixture<DeviceEnvironment>
{
}

/// <summary>
/// One DriverMain for the device tests, as the app has one; each test attaches a controller stand-in
/// (stubs/ControllerDevice, a child process on a pseudo-terminal) named in CUSTOMIZER_SERIAL_PORTS.
/// </summary>
public sealed class DeviceEnvironment
{
    public const string Collection = "Serial ports setting";

    public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(15);

    public DeviceEnvironment()
    {
        Driver = new DriverMain(new DeviceConfigBuilder().Default().DisableHeartbeat().DisableLossOfComms()
            .SetReplyTimeout(3000).AddProductIds(global::BeldaVan.Factory.GetProducts().Select(x => (int)x.Id).ToList()).Build());
    }

    public DriverMain Driver { get; }

    /// <summary>Starts a stand-in of the product version and waits until the driver has it attached and answering.</summary>
    public async Task<Controller> Attach(string product, string version, params string[] options)
    {
        Assert.True(OperatingSystem.IsLinux(), "The controller stand-in plays on a Linux pseudo-terminal.");
        Assert.True(File.ReadAllText("/proc/self/maps").Contains("ptyshim.so"),
            "ptyshim.so is not in LD_PRELOAD of the test host: run the tests with dotnet test (the run settings set it), gcc installed.");

        var controller = new Controller(product, version, options);
        try
        {
            Environment.SetEnvironmentVariable(DeviceFactoryWin32.SerialPortsVariable, $"{controller.Port},{controller.ProductId},2.1");
            Environment.SetEnvironmentVariable("STM32_DFU_DIR", controller.DfuDir);
            var watch = Stopwatch.StartNew();
            while (true)
            {
                Assert.True(watch.Elapsed < Timeout, "The driver did not attach the stand-in.");
                var info = Driver.GetAllInfoForDevices().FirstOrDefault(i => i.ComPortName.HasValue &&
                    i.ComPortName.Value == controller.Port && i.Status != DeviceStatus.UnAvailable);
                if (info?.DeviceId is { } id &&
                    (await Driver.ExecuteCommand(id, null, 0, new IdnAsciiCmd()).WaitAsync(Timeout)).Error == ResponseError.NoError)
                {
                    controller.DeviceId = id;
                    return controller;
                }
                await Task.Delay(200);
            }
        }
        catch
        {
            await Detach(controller);
            throw;
        }
    }

    /// <summary>The firmware version the controller identifies itself with, once it answers (it restarts after DFU).</summary>
    public async Task<string> FirmwareVersion(Controller controller)
    {
        for (var attempt = 0; ; attempt++)
        {
            var idn = await Driver.ExecuteCommand(controller.DeviceId, null, 0, new IdnAsciiCmd()).WaitAsync(Timeout);
            if (idn is IdnAsciiResp || attempt == 3)
                return Assert.IsType<IdnAsciiResp>(idn).FirmwareVersion.Value!;
        }
    }

    /// <summary>Waits up to a minute for an app page to get where <paramref name="done"/> says.</summary>
    public static async Task Until(Func<bool> done, string what)
    {
        var watch = Stopwatch.StartNew();
        while (!done())
        {
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(60), what);
            await Task.Delay(50);
        }
    }

    /// <summary>Stops the stand-in (as a controller unplugged), takes its port out of the setting and waits until the driver has let the device go.</summary>
    public async Task Detach(Controller controller)
    {
        controller.Dispose();
        Environment.SetEnvironmentVariable(DeviceFactoryWin32.SerialPortsVariable, null);
        var watch = Stopwatch.StartNew();
        while (watch.Elapsed < Timeout && Driver.GetAllInfoForDevices().Any(i =>
                   i.ComPortName.HasValue && i.ComPortName.Value == controller.Port && i.Status != DeviceStatus.UnAvailable))
            await Task.Delay(100);
    }

    /// <summary>The stand-in process and its files (port, busy count, DFU folder).</summary>
    public sealed class Controller : IDisposable
    {
        private readonly Process _process;

        public Controller(string product, string version, params string[] options)
        {
            Folder = Directory.CreateTempSubdirectory("customizer-device-").FullName;
            ProductId = (int)Enum.Parse<Generated.ProductId>(product);
            var portFile = Path.Combine(Folder, "port");
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "ControllerDevice.dll"), product, version,
                         "--port-file", portFile, "--busy-file", BusyFile, "--dfu-dir", DfuDir }.Concat(options))
                start.ArgumentList.Add(arg);
            _process = Process.Start(start)!;
            _process.OutputDataReceived += (_, _) => { };
            _process.BeginOutputReadLine();
            var watch = Stopwatch.StartNew();
            while (!File.Exists(portFile) || File.ReadAllText(portFile).Length == 0)
            {
                if (_process.HasExited || watch.Elapsed > Timeout)
                {
                    if (!_process.HasExited)
                        _process.Kill();
                    throw new InvalidOperationException("The stand-in did not start: " + _process.StandardError.ReadToEnd());
                }
                Thread.Sleep(50);
            }
            Port = File.ReadAllText(portFile);
        }

        public string Folder { get; }
        public string Port { get; }
        public int ProductId { get; }
        public int DeviceId { get; set; }
        public string BusyFile => Path.Combine(Folder, "busy");
        public string DfuDir => Path.Combine(Folder, "dfu");

        public void Dispose()
        {
            if (!_process.HasExited)
                _process.Kill();
            _process.WaitForExit(5000);
            _process.Dispose();
            Directory.Delete(Folder, true);
        }
    }
}
