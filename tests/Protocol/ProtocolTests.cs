/*
 * Runs the driver library's Device against FakeDevice: IDN parsing, device error statuses,
 * recovery from a noise byte, and elevated access. In that access check, a key made from the
 * device's seed earns a token that the later write must carry. Other tests need no device: CBOR
 * app header parsing, the loss-of-comms bound, port discovery from an environment variable, and
 * reading Intel HEX into DfuImageSpec images.
 */
using System.Formats.Cbor;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using customizerDriversLib.Cbor;
using customizerDriversLib.Dfu;
using customizerDriversLib.Entry;
using customizerDriversLib.Entry.Commands;
using customizerDriversLib.Entry.Commands.Ascii;
using customizerDriversLib.Interop.Stm32CubeProgrammer;
using customizerDriversLib.Interop.Windows;
using customizerDriversLib.Protocol;
using customizerDriversLib.Protocol.Responses;
using customizerDriversLib.Protocol.Responses.Cbor.Headers;
using customizerDriversLib.Protocol.Responses.Connections;
using customizerDriversLib.Protocol.Responses.Errors;
using customizerDriversLib.Protocol.Responses.Errors.Device;
using TS200Security;
using Xunit;

namespace Customizer.Tests.Protocol;

[Collection(Customizer.Tests.Devices.DeviceEnvironment.Collection)]
public class ProtocolTests
{
    [Fact]
    public async Task Idn_ReplyIsParsedAndFoldedIntoDeviceInfo()
    {
        // The CBOR handler answers nothing, so only the ASCII commands are served.
        var device = FakeDevice.Attach(new FakeDevice(FakeDevice.Protocol(_ => null)), new Version(2, 0));

        var resp = await device.ExecuteCommand(null, 0, new IdnAsciiCmd());

        var idn = Assert.IsType<IdnAsciiResp>(resp);
        Assert.Equal((3, 10, "SN123", "1.2.3", new Version(2, 1)),
            (idn.Platform, idn.Product, idn.SerialNumber.Value, idn.FirmwareVersion.Value, idn.UsbVersion.Value));
        // Device info takes its serial and USB version from the IDN reply. The device was attached
        // with 2.0 and now reports 2.1, while the port name still comes from the attach.
        var info = device.GetDeviceInfo();
        Assert.Equal(("SN123", new Version(2, 1), "/dev/null"), (info.SerialNumber.Value, info.UsbVersion.Value, info.ComPortName.Value));
    }

    [Theory]
    [InlineData(-1, typeof(GeneralDeviceErrorResp), ResponseError.GeneralDevice)]
    [InlineData(-2, typeof(BusyDeviceErrorResp), ResponseError.BusyDevice)]
    [InlineData(-6, typeof(AccessDeviceErrorResp), ResponseError.AccessDeniedDevice)]
    [InlineData(-7, typeof(CmdNotImplDeviceErrorResp), ResponseError.CommandNotImplementedDevice)]
    public async Task ErrorStatus_IsMappedToItsDeviceErrorResp(int status, Type type, ResponseError error)
    {
        // Every CBOR request gets a map with this row's status and cmd 0, and nothing else.
        var device = FakeDevice.Attach(new FakeDevice(FakeDevice.Protocol(_ => FakeDevice.Reply(status, 0))), new Version(2, 0));

        var resp = await device.ExecuteCommand(null, 0, CmdFactory.FromJson("{\"cmd\":0,\"ids\":[1]}"));

        Assert.IsType(type, resp);
        Assert.Equal((status, error), (((DeviceErrorResp)resp).DeviceErrorCode, resp.Error));
    }

    [Fact]
    public async Task NoiseByteThatStartsAMapOfHugeCount_IsSkippedAndTheReplyRead()
    {
        // 0xBA starts a CBOR map whose entry count sits in the next four bytes. Here those are the
        // reply's own first bytes, A2 66 73 74, a count of over two billion. The framing must drop
        // the noise byte and read the reply that follows it.
        var device = FakeDevice.Attach(new FakeDevice(FakeDevice.Protocol(_ => new byte[] { 0xBA }.Concat(FakeDevice.Reply(-1, 0)).ToArray())), new Version(2, 0));

        var resp = await device.ExecuteCommand(null, 0, CmdFactory.FromJson("{\"cmd\":0,\"ids\":[1]}"));

        Assert.IsType<GeneralDeviceErrorResp>(resp);
    }

    [Theory]
    [InlineData(8646, true)]
    [InlineData(1234, false)]
    public async Task ElevatedAccess_KeyFromSeedAndPasswordGetsTokenThatTheWriteCarries(int password, bool granted)
    {
        var seed = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 };
        var token = new byte[] { 9, 8, 7, 6 };
        var buffer = new FakeDevice(FakeDevice.Protocol(req =>
        {
            // Cmd 208 hands out the seed for access id 2. Cmd 209 compares the key against one
            // made from that seed and 8646, and answers with a token. Any other command is
            // accepted only if it carries that token, and otherwise gets status -6.
            switch (Convert.ToInt32(req["cmd"]))
            {
                case 208:
                    return FakeDevice.Reply(0, 208, ("id", 2), ("data", seed));
                case 209:
                    return ((byte[])req["key"]).SequenceEqual(new Miniv2KeyAlgorithm().GenerateKey(seed, 8646))
                        ? FakeDevice.Reply(0, 209, ("id", 2), ("t", 60), ("token", token))
                        : FakeDevice.Reply(-6, 209);
                default:
                    // The token arrives from CborLib as a list of objects, one per byte, so each
                    // one is converted before comparing.
                    return req.TryGetValue("token", out var sent) && ((List<object>)sent).Select(Convert.ToByte).SequenceEqual(token)
                        ? FakeDevice.Reply(0, 16)
                        : FakeDevice.Reply(-6, 16);
            }
        }));
        var device = FakeDevice.Attach(buffer, new Version(2, 1));

        // Access level 2 with this row's password. The fake accepts the write, cmd 16, only after
        // the seed and key exchange has produced the token.
        var resp = await device.ExecuteCommand(2, password,
            CmdFactory.FromJson("{\"cmd\":16,\"data\":[{\"id\":5,\"v\":1,\"t\":65535,\"p\":3}]}"));

        if (granted)
        {
            Assert.IsType<WriteDatabaseResp>(resp);
            Assert.True(device.Security.IsAuthenticated(2));
        }
        else
        {
            // With the wrong password the key check answers -6, and the write comes back as
            // NotAuthenticated.
            Assert.Equal(ResponseError.NotAuthenticated, resp.Error);
            Assert.False(device.Security.IsAuthenticated(2));
        }
    }

    [Fact]
    public void Header_UnsignedCompileTimeAndGitStatusAreRead()
    {
        var bytes = FakeDevice.Reply(0, 8, ("version", "1.2.3"), ("Manufacturer", "M"), ("Platform", 3),
            ("compileTime", 1700000000), ("git status", 1));

        var header = Assert.IsType<AppHeaderResp>(RespFactory.CreateCborResponse(new CborLib().Process(bytes)));

        Assert.Equal((3, 1700000000, 1), (header.Platform, header.CompileTime, header.GitStatus));
    }

    [Fact]
    public void SetLossOfComms_RejectsLessThanOneSecond()
    {
        // 500 is under one second and throws; 2000 is kept as given.
        Assert.Throws<ArgumentOutOfRangeException>(() => new DeviceConfigBuilder().Default().SetLossOfComms(500));
        Assert.Equal(2000, new DeviceConfigBuilder().Default().SetLossOfComms(2000).Build().LossOfCommsTimeout);
    }

    [Fact]
    public async Task Discovery_PortNamedByTheSettingIsReportedWithWhatDeviceNeeds()
    {
        var port = Path.GetTempFileName();
        // Entries are separated by semicolons, each giving a path, a product and a USB version.
        // The first entry's 0x000A equals 10, the filter's product. The second differs in product,
        // and its path is never created.
        Environment.SetEnvironmentVariable(DeviceFactoryWin32.SerialPortsVariable, $"{port},0x000A,2.1;{port}x,11,2.1");
        try
        {
            var factory = new DeviceFactoryWin32();
            factory.AddDeviceFilter(9877, 10);

            var change = await factory.Start().FirstAsync().Timeout(TimeSpan.FromSeconds(5)).ToTask();
            var resp = factory.GetInfo(false, change, 1);

            Assert.Equal(DeviceChangeType.Added, change.Type);
            Assert.Equal(ConnectionStatusType.AttachedNew, resp.ConnectionStatus);
            var info = resp.DeviceInfo;
            Assert.Equal((port, 10, new Version(2, 1), DeviceStatus.Ready, 1),
                (info.ComPortName.Value, info.Product, info.UsbVersion.Value, info.Status, info.DeviceId));
        }
        finally
        {
            Environment.SetEnvironmentVariable(DeviceFactoryWin32.SerialPortsVariable, null);
            File.Delete(port);
        }
    }

    [Fact]
    public void HexReader_ReadsIntelHexIntoTheSpecImages()
    {
        // A 0x200-byte application at 0x08000000 with its CBOR header at 0x08000100.
        var image = Enumerable.Range(0, 0x200).Select(i => (byte)i).ToArray();
        var header = FakeDevice.Reply(0, 8, ("version", "1.2.3"), ("Manufacturer", "M"), ("Platform", 3));
        header.CopyTo(image, 0x100);
        // An extended linear address record for 0x0800, then sixteen 32-byte data records, then
        // the end-of-file record.
        var lines = new List<string> { Record(0x04, 0, new byte[] { 0x08, 0x00 }) };
        for (var offset = 0; offset < image.Length; offset += 32)
            lines.Add(Record(0x00, offset, image[offset..(offset + 32)]));
        lines.Add(Record(0x01, 0, Array.Empty<byte>()));
        var path = Path.GetTempFileName();
        File.WriteAllLines(path, lines);
        var specs = new List<DfuImageSpec> { new(0x08000000, 0x200, 0x08000100, header.Length, DfuImageType.Application) };
        try
        {
            DfuImageSet? set = null;
            Assert.False(new StCubeProg().ReadFile(path, specs, ref set));
            var app = set!.Find(DfuImageType.Application)!;
            Assert.True(set.IsValid);
            Assert.Equal(3, app.Header!.Platform);
            Assert.True(app.Find(0x08000000, 0x200, out var data));
            // The data records reassemble into exactly the original 0x200 bytes.
            Assert.Equal(image, data);

            // The file is reduced to the first data record with its checksum replaced. That
            // record's checksum is 0xF0: the length 0x20 plus bytes 0 to 31 sum to 528, or 0x210.
            // So 00 is wrong, and the reader now reports failure with true.
            File.WriteAllLines(path, new[] { lines[1][..^2] + "00" });
            Assert.True(new StCubeProg().ReadFile(path, specs, ref set));
        }
        finally
        {
            File.Delete(path);
        }
    }

    private static string Record(byte type, int offset, byte[] data)
    {
        var record = new List<byte> { (byte)data.Length, (byte)(offset >> 8), (byte)offset, type };
        record.AddRange(data);
        // Two's complement of the byte sum, masked to one byte. For example, the end-of-file
        // record 00 00 00 01 sums to 1 and gets FF, giving :00000001FF.
        record.Add((byte)(-record.Sum(b => b) & 0xFF));
        return ":" + Convert.ToHexString(record.ToArray());
    }
}
