/*
 * Supplies the fixed product catalogue: GetProducts builds two product lookups for the TgMini
 * platform, each with the same seven firmware version entries and two text keys.
 */
namespace Generated;


static internal partial class Resources {
    internal static IEnumerable<IProduct> GetProducts() {
        // A new list is built on every call, so callers can change what they receive without
        // affecting later calls.
        var rVal = new List<IProduct>();
        rVal.Add(new ProductLookup(Platform.TgMini, ProductId.Cp500, new[] { new FirmwareVersion("1.0", false), new FirmwareVersion("1.1", false), new FirmwareVersion("1.1-rc.1", false), new FirmwareVersion("1.1-rc.2", false), new FirmwareVersion("1.2", false), new FirmwareVersion("1.2-rc.1", false), new FirmwareVersion("1.3", false) }, "cp500", "cp500Comment"));
        rVal.Add(new ProductLookup(Platform.TgMini, ProductId.PririLio200, new[] { new FirmwareVersion("1.0", false), new FirmwareVersion("1.1", false), new FirmwareVersion("1.1-rc.1", false), new FirmwareVersion("1.1-rc.2", false), new FirmwareVersion("1.2", false), new FirmwareVersion("1.2-rc.1", false), new FirmwareVersion("1.3", false) }, "pririLio200", "pririLio200Comment"));
        return rVal;
    }
}
