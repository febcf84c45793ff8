/*
 * Drives the Read page (ImportConfigViewModel) and the Write page (ExportConfigViewModel) against
 * controllers attached through DeviceEnvironment, with the app's UsbDriverService registered over
 * the environment's driver. Each test attaches a controller and detaches it at the end. The Write
 * and Read helpers talk to the controller through the driver directly, to seed values before a
 * read and to check them after a write. Pages run in a ViewLocatorService router keyed by the
 * test's own contract, so GetCurrentViewModel shows where a page sent the user. The failure tests
 * make the controller busy through its BusyFile or unplug it mid-read, then check the message and
 * that the page is still usable.
 */
using System.Reactive.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Avalonia.Headless.XUnit;
using BeldaVan;
using Customizer.Interfaces;
using Customizer.Services;
using Customizer.Tests.Devices;
using Customizer.ViewModels.Control;
using Customizer.ViewModels.Home;
using Customizer.ViewModels.Parameter;
using customizerDriversLib.Entry;
using customizerDriversLib.Entry.Commands;
using customizerDriversLib.Protocol.Responses.Errors;
using FluentAvalonia.UI.Controls;
using Generated;
using ReactiveUI;
using Splat;
using Xunit;
using static Customizer.Tests.App.Configurations.ConfigurationEnvironment;

namespace Customizer.Tests.App.Device;

/// <summary>
/// The Read (ImportConfigViewModel) and Write (EditConfigViewModel.ExportCommand -> ExportConfigViewModel) pages against
/// the controller stand-in, in a tab's router as the app joins them; the app's driver service is over the device tests' driver.
/// </summary>
[Collection(DeviceEnvironment.Collection)]
public class DevicePagesTests
{
    /// <summary>
    /// Passed as both access arguments of every command the helpers send.
    /// </summary>
    private const int Access = 8646;
    /// <summary>
    /// An event definition that is written to the device as CBOR bytes and expected back as
    /// equivalent JSON.
    /// </summary>
    private const string EventJson = "{\"en\":0,\"cond\":\"db(100) < 15\",\"act\":{\"onSet\":[],\"onClear\":[]},\"delay\":9}";

    private readonly DeviceEnvironment _env;
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own contract and router.
    /// </summary>
    private readonly string _contract = Guid.NewGuid().ToString();
    private readonly ViewLocatorService _screen;

    public DevicePagesTests(DeviceEnvironment env)
    {
        _env = env;
        // Every page built in these tests resolves this driver service, which sits over the
        // environment's shared driver.
        Locator.CurrentMutable.RegisterConstant<IUsbDriverService>(new UsbDriverService(env.Driver));
        _screen = new ViewLocatorService(_contract);
    }

    /// <summary>
    /// Sends command 16 with the given items and fails the test if the device reports an error or
    /// no answer comes within DeviceEnvironment.Timeout.
    /// </summary>
    private async Task Write(DeviceEnvironment.Controller controller, string data)
    {
        var response = await _env.Driver.ExecuteCommand(controller.DeviceId, Access, Access,
            CmdFactory.FromJson("{\"cmd\":16,\"data\":[" + data + "]}")).WaitAsync(DeviceEnvironment.Timeout);
        Assert.Equal(ResponseError.NoError, response.Error);
    }

    /// <summary>
    /// Sends command 0 for the given ids and maps each returned id to its data. Clone keeps each
    /// element valid independently of the parsed document.
    /// </summary>
    private async Task<Dictionary<int, JsonElement>> Read(DeviceEnvironment.Controller controller, params int[] ids)
    {
        var response = await _env.Driver.ExecuteCommand(controller.DeviceId, Access, Access,
            CmdFactory.FromJson($"{{\"cmd\": 0, \"ids\": [{string.Join(",", ids)}]}}")).WaitAsync(DeviceEnvironment.Timeout);
        Assert.Equal(ResponseError.NoError, response.Error);
        return JsonDocument.Parse(response.Result).RootElement.GetProperty("data").EnumerateArray()
            .ToDictionary(item => item.GetProperty("id").GetInt32(), item => item.GetProperty("data").Clone());
    }

    private async Task<ImportConfigViewModel> OpenRead(DeviceEnvironment.Controller controller)
    {
        var import = new ImportConfigViewModel(_contract);
        await _screen.Router.Navigate.Execute(import);
        import.Activator.Activate();
        // The page lists devices in the background, so OpenRead waits until this controller
        // appears before returning.
        await DeviceEnvironment.Until(() => import.DeviceCollection?.Any(x => x.Device.DeviceId == controller.DeviceId) == true, "The device is not listed.");
        return import;
    }

    [AvaloniaFact]
    public async Task ReadFromDevice_OpensTheEditorWithTheDevicesValues()
    {
        var controller = await _env.Attach("PririLio200", "1.3");
        try
        {
            // The event JSON is turned into CBOR hex, decoded to bytes and written as a list of
            // integers, the form the id 40 item is given in.
            var eventBytes = JsonSerializer.Serialize(Convert.FromHexString(Utility.ConvertJsonToCbor(EventJson, out _)).Select(b => (int)b));
            await Write(controller, "{\"id\":12,\"v\":950,\"t\":65535,\"p\":1},{\"id\":20,\"v\":\"Pump house\",\"t\":65535,\"p\":1}," +
                                    $"{{\"id\":40,\"v\":{eventBytes},\"t\":65535,\"p\":1}}");
            var import = await OpenRead(controller);

            import.ProductSelected(import.DeviceCollection.First(x => x.Device.DeviceId == controller.DeviceId));
            // Waiting for either the editor or the info box means a failed read is seen at once,
            // and the type check below then fails instead of the wait timing out.
            await DeviceEnvironment.Until(() => _screen.Router.GetCurrentViewModel() is EditConfigViewModel || import.ImportInfoOpen, "The read did not end.");

            var edit = Assert.IsType<EditConfigViewModel>(_screen.Router.GetCurrentViewModel());
            Assert.Equal((ProductId.PririLio200, FirmwareVersion.Parse("1.3")), (edit.Product.Id, edit.Product.CurrentVersion));
            Assert.Equal(950u, Convert.ToUInt32(edit.Product.GetParameter("NV_RPM_IDLE").ValueRaw));
            Assert.Equal("Pump house", (string)edit.Product.GetParameter("SITE_NAME").ValueRaw);
            // DeepEquals compares the JSON structure, so differences in key order or spacing in
            // the stored event do not matter.
            Assert.True(JsonNode.DeepEquals(JsonNode.Parse(EventJson), JsonNode.Parse((string)edit.Product.GetParameter("EVENT_LOW_OIL").ValueRaw)));
            // After the read, id 1 still reads 0 on the controller.
            Assert.Equal(0u, (await Read(controller, 1))[1].GetUInt32());
        }
        finally
        {
            await _env.Detach(controller);
        }
    }

    [AvaloniaFact]
    public async Task WriteFromEditor_ListsTheDevice_AndWritesTheEditedValues()
    {
        var controller = await _env.Attach("PririLio200", "1.3");
        try
        {
            var product = Platform.TgMini.CreateProductInstance(ProductId.PririLio200);
            Assert.True(product.TrySetCurrentVersion(FirmwareVersion.Parse("1.3")));
            product.LoadDefaults();
            // Two values are set on the product before the editor exists, and the minimum is then
            // changed through its editor, so both kinds of edit are written.
            product.GetParameter("NV_RPM_IDLE").ValueScaled = 1000d;
            product.GetParameter("SITE_NAME").ValueScaled = "North pump";
            var edit = new EditConfigViewModel(product, _contract);
            await _screen.Router.Navigate.Execute(edit);
            Editor<NumericUpDownViewModel>(Page(edit, "Engine"), "NV_RPM_MIN").InternalValue = 750;

            // ExportCommand navigates the router to the Write page for this product.
            await edit.ExportCommand.Execute();
            var export = Assert.IsType<ExportConfigViewModel>(_screen.Router.GetCurrentViewModel());
            export.Activator.Activate();
            await DeviceEnvironment.Until(() => export.DeviceCollection?.Any(x => x.Device.DeviceId == controller.DeviceId) == true, "The device is not listed.");
            var item = export.DeviceCollection.First(x => x.Device.DeviceId == controller.DeviceId);
            // DisabledReason becomes the assertion message, so a refused device says why.
            Assert.True(item.CanExport, item.DisabledReason);

            export.ProductSelected(item);
            await DeviceEnvironment.Until(() => export.ExportInfoOpen, "The write did not end.");

            Assert.True(export.ExportSucceeded, export.ExportInfoMessage);
            var read = await Read(controller, 1, 11, 12, 20);
            // Ids 11, 12 and 20 read back the editor's minimum, idle and site name, and id 1 reads
            // 0.
            Assert.Equal((0u, 750u, 1000u, "North pump"), (read[1].GetUInt32(), read[11].GetUInt32(), read[12].GetUInt32(), read[20].GetString()));
            await export.BackCommand.Execute();
            // Back returns to the same editor instance, not a rebuilt one.
            Assert.Same(edit, _screen.Router.GetCurrentViewModel());
        }
        finally
        {
            await _env.Detach(controller);
        }
    }

    [AvaloniaFact]
    public async Task WriteToADeviceOfAnotherVersion_IsRefusedWithTheAlert()
    {
        var controller = await _env.Attach("PririLio200", "1.3");
        try
        {
            var product = Platform.TgMini.CreateProductInstance(ProductId.PririLio200);
            // Any available version other than the controller's 1.3 makes the mismatch.
            Assert.True(product.TrySetCurrentVersion(product.AvailableVersions.First(v => v != FirmwareVersion.Parse("1.3"))));
            product.LoadDefaults();
            var export = new ExportConfigViewModel(product, _contract);
            var alerts = new List<AlertViewModel>();
            // The alert handler records each alert and answers at once, so the page is not left
            // waiting on a dialog.
            export.ShowAlert.RegisterHandler(x => { alerts.Add(x.Input); x.SetOutput(FAContentDialogResult.None); });
            export.Activator.Activate();
            await DeviceEnvironment.Until(() => export.DeviceCollection?.Any(x => x.Device.DeviceId == controller.DeviceId) == true, "The device is not listed.");
            var item = export.DeviceCollection.First(x => x.Device.DeviceId == controller.DeviceId);

            export.ProductSelected(item);

            // The device is refused before any write starts: CanExport is false with the mismatch
            // reason, exactly one alert is shown, and no update is running.
            Assert.Equal((false, "Version does not match."), (item.CanExport, item.DisabledReason));
            Assert.Equal("Invalid Target", Assert.Single(alerts).Title);
            Assert.False(export.IsUpdating);
        }
        finally
        {
            await _env.Detach(controller);
        }
    }

    [AvaloniaFact]
    public async Task ReadFromABusyDevice_ShowsTheFailure_AndTheNextReadWorks()
    {
        var controller = await _env.Attach("PririLio200", "1.3");
        try
        {
            var import = await OpenRead(controller);
            var item = import.DeviceCollection.First(x => x.Device.DeviceId == controller.DeviceId);
            // The BusyFile puts the controller into its busy state for the first read.
            File.WriteAllText(controller.BusyFile, "1000");

            import.ProductSelected(item);
            await DeviceEnvironment.Until(() => import.ImportInfoOpen, "The read did not end.");

            Assert.Equal("Read Failed", import.ImportInfoTitle);
            Assert.False(import.IsImporting);
            // A failed read leaves the user on the Read page with the info box open.
            Assert.Same(import, _screen.Router.GetCurrentViewModel());

            // Writing "0" clears the busy state, and the next read on the same item opens the
            // editor.
            File.WriteAllText(controller.BusyFile, "0");
            import.ProductSelected(item);
            await DeviceEnvironment.Until(() => _screen.Router.GetCurrentViewModel() is EditConfigViewModel || import.ImportInfoOpen && !import.IsImporting, "The read did not end.");
            Assert.IsType<EditConfigViewModel>(_screen.Router.GetCurrentViewModel());
        }
        finally
        {
            await _env.Detach(controller);
        }
    }

    [AvaloniaFact]
    public async Task DeviceUnpluggedDuringARead_ShowsTheFailure_AndThePageStaysUsable()
    {
        // There is no try/finally here, because detaching is part of the test itself.
        var controller = await _env.Attach("PririLio200", "1.3");
        var import = await OpenRead(controller);

        var item = import.DeviceCollection.First(x => x.Device.DeviceId == controller.DeviceId);

        // The detach is started before the read and awaited after it, so the unplug overlaps the
        // read.
        var unplugged = _env.Detach(controller);
        import.ProductSelected(item);
        await unplugged;
        await DeviceEnvironment.Until(() => import.ImportInfoOpen, "The read did not end.");

        Assert.Equal("Read Failed", import.ImportInfoTitle);
        Assert.False(import.IsImporting);
        // The failure message names the device by its list header.
        Assert.StartsWith($"Failed to read the configuration from device: {item.Header}.", import.ImportInfoMessage);
        Assert.Same(import, _screen.Router.GetCurrentViewModel());
        // BackCommand can still run, so the page was not left stuck in the import.
        Assert.True(await import.BackCommand.CanExecute.FirstAsync());
    }
}
