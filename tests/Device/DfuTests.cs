/*
 * Builds a firmware image in the test and checks that the programmer refuses it before touching
 * the controller. MakeImage writes a CBOR header into a 1 KiB byte pattern and saves it as Intel
 * HEX records. The driver's DFU reader then reads that file into a DfuImageSet that matches Specs.
 * The test hands that set to the programmer obtained for a link to the attached controller. It
 * then checks that no .dfu file appeared and that the firmware version did not change.
 */
using System.Formats.Cbor;
using System.Reactive.Threading.Tasks;
using System.Text;
using customizerDriversLib.Dfu;
using Xunit;

namespace Customizer.Tests.Devices;

/// <summary>
/// Firmware update through DriverMain.GetProgrammer: an image of another platform than the controller's is refused
/// before the controller stand-in enters DFU mode.
/// </summary>
[Collection(DeviceEnvironment.Collection)]
public class DfuTests
{
    private const int Access = 8646;
    private const int HeaderAddress = 0x0800_0234;
    /// <summary>
    /// A single application region: start 0x08000000, length 0x1D8000, a header at HeaderAddress,
    /// and a header length of 0x100 bytes.
    /// </summary>
    private static readonly List<DfuImageSpec> Specs = new() { new DfuImageSpec(0x0800_0000, 0x1D_8000, HeaderAddress, 0x100, DfuImageType.Application) };

    private readonly DeviceEnvironment _env;

    public DfuTests(DeviceEnvironment env)
    {
        _env = env;
    }

    /// <summary>An Intel HEX application image of 1 KiB from 0x08000000 whose header names the platform and version.</summary>
    private DfuImageSet MakeImage(string folder, int platform, string version)
    {
        var header = new CborWriter();
        header.WriteStartMap(4);
        header.WriteTextString("version");
        header.WriteTextString(version);
        header.WriteTextString("Manufacturer");
        header.WriteTextString("StandIn");
        header.WriteTextString("Platform");
        header.WriteUInt32((uint)platform);
        header.WriteTextString("app");
        header.WriteTextString("MiniApp");
        header.WriteEndMap();
        var image = Enumerable.Range(0, 0x400).Select(i => (byte)i).ToArray();
        // The header lands at offset 0x234 of the image, which is the gap between HeaderAddress
        // and the image start.
        header.Encode().CopyTo(image, HeaderAddress - 0x0800_0000);

        // The first record is an extended linear address record for 0x0800. Each data record's
        // 16-bit offset is therefore relative to 0x08000000, and 64 records of 16 bytes cover
        // offsets 0 to 0x3F0.
        var hex = new StringBuilder(":020000040800F2\n");
        for (var offset = 0; offset < image.Length; offset += 16)
        {
            var record = new byte[] { 16, (byte)(offset >> 8), (byte)offset, 0 }.Concat(image.Skip(offset).Take(16)).ToList();
            // Intel HEX checksum: the negated byte sum truncated to a byte, so all bytes of the
            // record sum to zero modulo 256.
            record.Add((byte)-record.Sum(b => b));
            hex.Append(':').Append(Convert.ToHexString(record.ToArray())).Append('\n');
        }
        hex.Append(":00000001FF\n");
        var path = Path.Combine(folder, "firmware.hex");
        File.WriteAllText(path, hex.ToString());

        DfuImageSet? set = null;
        // The reader reports success with false; the set it filled is returned.
        Assert.False(_env.Driver.DfuReader.ReadFile(path, Specs, ref set));
        return set!;
    }

    [Fact]
    public async Task Program_ImageOfAnotherPlatform_IsRefusedBeforeDfu()
    {
        var controller = await _env.Attach("PririLio200", "1.3");
        try
        {
            var image = MakeImage(controller.Folder, 5, "1.3.1");
            var programmer = _env.Driver.GetProgrammer(_env.Driver.GetLink(controller.DeviceId, Access, Access));

            // WaitAsync bounds the wait at 60 seconds, so a programmer that never answers fails
            // the test instead of hanging it.
            var failed = await programmer.Program(Specs, image, new[] { DfuImageType.Application }, new Progress<double>(), TestContext.Current.CancellationToken)
                .ToTask().WaitAsync(TimeSpan.FromSeconds(60), TestContext.Current.CancellationToken);

            Assert.True(failed);
            // No .dfu file in the controller's DFU folder shows that it never entered DFU mode.
            Assert.False(Directory.Exists(controller.DfuDir) && Directory.EnumerateFiles(controller.DfuDir, "*.dfu").Any());
            // The version is still 1.3.0, not the image's 1.3.1, so nothing was written.
            Assert.Equal("1.3.0", await _env.FirmwareVersion(controller));
        }
        finally
        {
            await _env.Detach(controller);
        }
    }
}
