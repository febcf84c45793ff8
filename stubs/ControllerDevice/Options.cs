// Stands in for a controller: what the controller is (product, firmware, USB version, serial...), from the command line.
using System.Globalization;
using BeldaVan;
using Generated;

namespace ControllerDevice;

internal sealed class Options
{
    public const string Usage =
        "usage: ControllerDevice <product> <version> [--usb 2.1] [--serial S] [--manufacturer M] [--password N]\n" +
        "         [--port-file F] [--port-link L] [--busy-file F] [--dfu-dir D] [--header-address 0x08000234]\n" +
        "  product: a product id (PririLio200, Cp500 or its number); version: one of the product's versions (1.3).\n" +
        "  --port-file: also write the serial port path to F. --port-link: a link L to the port, gone while in DFU\n" +
        "  mode (as a USB port goes when the controller restarts into DFU). --busy-file: while F holds a number N > 0 the next\n" +
        "  N CBOR requests are answered busy (status -2). --dfu-dir: where the controller shows up in DFU mode\n" +
        "  (default $STM32_DFU_DIR, else <temp>/stm32-dfu).";

    public ProductId Product { get; private set; }
    public Platform Platform { get; private set; }
    public FirmwareVersion Version { get; private set; } = null!;
    public Version UsbVersion { get; private set; } = new(2, 1);
    public string Serial { get; private set; } = "00000001";
    public string Manufacturer { get; private set; } = "StandIn";
    public string BootloaderVersion { get; private set; } = "1.0.0";
    public int Password { get; private set; } = 8646;
    public string? PortFile { get; private set; }
    public string? PortLink { get; private set; }
    public string? BusyFile { get; private set; }
    public string DfuDir { get; private set; } =
        Environment.GetEnvironmentVariable("STM32_DFU_DIR") is { Length: > 0 } dir ? dir : Path.Combine(Path.GetTempPath(), "stm32-dfu");
    public int HeaderAddress { get; private set; } = 0x0800_0234;

    /// <summary>The firmware version text of the application header ("1.3" is given as 1.3.0).</summary>
    public string FirmwareText => $"{Version.Major}.{Version.Minor}.{Math.Max(Version.Patch, 0)}{(Version.IsPreRelease ? "-" + Version.PreRelease : "")}";

    public static Options Parse(string[] args)
    {
        if (args.Length < 2)
            throw new ArgumentException(Usage);
        var o = new Options { Product = Enum.Parse<ProductId>(args[0], true) };
        var lookup = Factory.GetProducts().FirstOrDefault(p => p.Id == o.Product)
                     ?? throw new ArgumentException($"Unknown product {args[0]}");
        o.Platform = lookup.Platform;
        o.Version = lookup.AvailableVersions.FirstOrDefault(v => v == FirmwareVersion.Parse(args[1], true))
                    ?? throw new ArgumentException($"{o.Product} has no version {args[1]}");
        for (var i = 2; i + 1 < args.Length; i += 2)
        {
            var value = args[i + 1];
            switch (args[i])
            {
                case "--usb": o.UsbVersion = System.Version.Parse(value); break;
                case "--serial": o.Serial = value; break;
                case "--manufacturer": o.Manufacturer = value; break;
                case "--password": o.Password = int.Parse(value, CultureInfo.InvariantCulture); break;
                case "--port-file": o.PortFile = value; break;
                case "--port-link": o.PortLink = value; break;
                case "--busy-file": o.BusyFile = value; break;
                case "--dfu-dir": o.DfuDir = value; break;
                case "--header-address": o.HeaderAddress = System.Convert.ToInt32(value, 16); break;
                default: throw new ArgumentException($"Unknown option {args[i]}\n{Usage}");
            }
        }
        return o;
    }

    /// <summary>True when the request is to be answered busy: the busy file holds a count above 0, which this takes one from.</summary>
    public bool TakeBusy()
    {
        if (BusyFile == null || !File.Exists(BusyFile) ||
            !int.TryParse(File.ReadAllText(BusyFile).Trim(), out var count) || count <= 0)
            return false;
        File.WriteAllText(BusyFile, (count - 1).ToString(CultureInfo.InvariantCulture));
        return true;
    }
}
