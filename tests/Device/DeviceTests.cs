using System.Text.Json;
using System.Text.Json.Nodes;
using BeldaVan;
using customizerDriversLib.Entry.Commands;
using customizerDriversLib.Entry.Commands.Ascii;
using customizerDriversLib.Protocol.Responses;
using customizerDriversLib.Protocol.Responses.Errors;
using customizerDriversLib.Protocol.Responses.Errors.Device;
using Generated;
using Xunit;

namespace Customizer.Tests.Devices;

/// <summary>
/// End to end through DriverMain, SerialPortBuffer and a pseudo-terminal against the controller stand-in, with the
/// commands the app's Import/Export view models build.
/// </summary>
[Collection(DeviceEnvironment.Collection)]
public class DeviceTests
{
    // The access level and password the app asks every command with.
    private const int Access = 8646;

    private readonly DeviceEnvironment _env;

    public DeviceTests(DeviceEnvironment env)
    {
        _env = env;
    }

    /// <summary>
    /// Every command goes to the controller's device id with Access as both access level and
    /// password. A missing answer throws from WaitAsync after the environment's timeout and fails
    /// the test.
    /// </summary>
    private Task<IResponse> Execute(DeviceEnvironment.Controller controller, ICmd cmd) =>
        _env.Driver.ExecuteCommand(controller.DeviceId, Access, Access, cmd).WaitAsync(DeviceEnvironment.Timeout);

    private static Product DefaultProduct(string version)
    {
        var product = Platform.TgMini.CreateProductInstance(ProductId.PririLio200);
        Assert.True(product.TrySetCurrentVersion(FirmwareVersion.Parse(version)));
        product.LoadDefaults();
        return product;
    }

    /// <summary>Reads the ids with cmd 0 and gives each item's "data" from the response's Result, as the import does.</summary>
    private async Task<Dictionary<int, JsonElement>> Read(DeviceEnvironment.Controller controller, IEnumerable<int> ids)
    {
        var response = await Execute(controller, CmdFactory.FromJson($"{{\"cmd\": 0, \"ids\": [{string.Join(",", ids)}]}}"));
        Assert.Equal(ResponseError.NoError, response.Error);
        // Clone makes each element independent of the parsed document. Ids must be unique in the
        // reply, because ToDictionary throws on a duplicate.
        return JsonDocument.Parse(response.Result).RootElement.GetProperty("data").EnumerateArray()
            .ToDictionary(item => item.GetProperty("id").GetInt32(), item => item.GetProperty("data").Clone());
    }

    private async Task SetConfigActive(DeviceEnvironment.Controller controller, int value, int ttl)
    {
        // Writes database id 1 with the given value and time to live. A reply of any type other
        // than WriteDatabaseResp fails the test.
        var response = await Execute(controller, CmdFactory.FromJson($"{{\"cmd\":16,\"data\":[{{\"id\":1,\"v\":{value},\"t\":{ttl},\"p\":3}}]}}"));
        Assert.IsType<WriteDatabaseResp>(response);
    }

    [Fact]
    public async Task ReadConfiguration_AsTheImportDoes_GivesTheControllersValues()
    {
        var controller = await _env.Attach("PririLio200", "1.3");
        try
        {
            var enter = await Execute(controller, new EnterCborAsciiCmd());
            Assert.IsType<EnterCborModeResp>(enter);
            // Switched on with ttl 65535 for the whole read, and switched off with 0, 0 once the
            // batches are done.
            await SetConfigActive(controller, 1, 65535);

            var product = DefaultProduct("1.3");
            var parameters = product.Versions[product.CurrentVersion].Parameters.Where(p => !p.IsRuntime).ToList();
            var read = new Dictionary<int, JsonElement>();
            // Ids go out ten per command, so 23 parameters would take three commands of 10, 10 and
            // 3 ids. The replies are merged into one dictionary keyed by id.
            foreach (var batch in parameters.Chunk(10))
                foreach (var (id, data) in await Read(controller, batch.Select(p => p.Id)))
                    read[id] = data;

            await SetConfigActive(controller, 0, 0);

            Assert.Equal(parameters.Select(p => p.Id).Order(), read.Keys.Order());
            foreach (var parameter in parameters)
            {
                var data = read[parameter.Id];
                // CBOR parameters come back as a string that ConvertCborToJson turns into JSON.
                // That JSON is compared as a tree, so key order and spacing don't matter. String
                // parameters compare as text, and everything else as a 32-bit unsigned number.
                if (parameter.IsCbor)
                    Assert.True(JsonNode.DeepEquals(JsonNode.Parse((string)parameter.ValueRaw), JsonNode.Parse(data.GetString()!.ConvertCborToJson())));
                else if (parameter.Type == ParameterType.String)
                    Assert.Equal((string)parameter.ValueRaw, data.GetString());
                else
                    Assert.Equal(Convert.ToUInt32(parameter.ValueRaw), data.GetUInt32());
            }
            // Id 1 reads 0, which shows the switch-off write took effect.
            Assert.Equal(0u, (await Read(controller, new[] { 1 }))[1].GetUInt32());
        }
        finally
        {
            await _env.Detach(controller);
        }
    }

    [Fact]
    public async Task WriteConfiguration_AsTheExportDoes_IsReadBack()
    {
        var controller = await _env.Attach("PririLio200", "1.3");
        try
        {
            var eventJson = "{\"en\":0,\"cond\":\"db(100) < 15\",\"act\":{\"onSet\":[],\"onClear\":[]},\"delay\":9}";
            // ConvertJsonToCbor yields hex. Its bytes are sent as a JSON array of integers, the
            // form the v field takes for id 40.
            var eventBytes = JsonSerializer.Serialize(Convert.FromHexString(Utility.ConvertJsonToCbor(eventJson, out _)).Select(b => (int)b));
            await SetConfigActive(controller, 1, 65535);
            // Id 13 is sent as the string "1900" yet reads back as the number 1900, while id 20
            // stays text.
            var write = await Execute(controller, CmdFactory.FromJson("{\"cmd\":16,\"data\":[" +
                "{\"id\":12,\"v\":950,\"t\":65535,\"p\":1}," +
                "{\"id\":13,\"v\":\"1900\",\"t\":65535,\"p\":1}," +
                "{\"id\":20,\"v\":\"Pump house\",\"t\":65535,\"p\":1}," +
                $"{{\"id\":40,\"v\":{eventBytes},\"t\":65535,\"p\":1}}]}}"));
            Assert.Equal(ResponseError.NoError, write.Error);
            await SetConfigActive(controller, 0, 0);

            var read = await Read(controller, new[] { 12, 13, 20, 40 });

            Assert.Equal(950u, read[12].GetUInt32());
            Assert.Equal(1900u, read[13].GetUInt32());
            Assert.Equal("Pump house", read[20].GetString());
            // The event comes back as CBOR and matches the sent JSON as a tree.
            Assert.True(JsonNode.DeepEquals(JsonNode.Parse(eventJson), JsonNode.Parse(read[40].GetString()!.ConvertCborToJson())));
        }
        finally
        {
            await _env.Detach(controller);
        }
    }

    [Fact]
    public async Task BusyController_GivesTheBusyError_AndTheRetryIsAnswered()
    {
        var controller = await _env.Attach("PririLio200", "1.3");
        try
        {
            await SetConfigActive(controller, 1, 65535);
            // Written after SetConfigActive, so only the read below meets the busy state.
            File.WriteAllText(controller.BusyFile, "1");

            var busy = await Execute(controller, CmdFactory.FromJson("{\"cmd\": 0, \"ids\": [11,12]}"));

            // The busy answer has its own response type. It carries BusyDevice, the refused
            // command's id 0 and the controller's error text unchanged.
            var error = Assert.IsType<BusyDeviceErrorResp>(busy);
            Assert.Equal((ResponseError.BusyDevice, 0), (error.Error, error.CmdId));
            Assert.Equal("{\"error\": -2, \"cmd\": 0}", error.Result);
            // Repeating the same read through Read now succeeds and returns both ids.
            Assert.Equal(new[] { 11, 12 }, (await Read(controller, new[] { 11, 12 })).Keys.Order());
        }
        finally
        {
            await _env.Detach(controller);
        }
    }
}
