// Stands in for a controller's flash memory: the application image with its CBOR header, which the DFU bootloader
// (stubs/STM32CubeProgrammer) reads and writes while the controller is in DFU mode.
using System.Formats.Cbor;

namespace ControllerDevice;

/// <summary>
/// The controller's flash (erased bytes 0xFF), from Base. The application header (a CBOR map: version, Manufacturer,
/// Platform, app...) sits at HeaderAddress, where the firmware image puts it.
/// </summary>
internal sealed class Flash
{
    public const int Base = 0x0800_0000;
    public const int Size = 0x20_0000;
    public const int HeaderSize = 0x100;

    private byte[] _data;

    public Flash(int headerAddress, IEnumerable<(string, object)> header)
    {
        HeaderAddress = headerAddress;
        _data = new byte[Size];
        Array.Fill(_data, (byte)0xFF);
        var encoded = Cbor.Encode(header.ToList());
        encoded.CopyTo(_data, headerAddress - Base);
    }

    public int HeaderAddress { get; }

    /// <summary>The application header's items, or null when the flash holds no valid header.</summary>
    public Dictionary<string, object>? ReadHeader()
    {
        try
        {
            var reader = new CborReader(_data.AsMemory(HeaderAddress - Base, HeaderSize), CborConformanceMode.Lax, allowMultipleRootLevelValues: true);
            return Cbor.Read(reader) as Dictionary<string, object>;
        }
        catch (Exception e) when (e is CborContentException or InvalidOperationException)
        {
            return null;
        }
    }

    public void Save(string path) => File.WriteAllBytes(path, _data);

    public void Load(string path) => _data = File.ReadAllBytes(path);
}
