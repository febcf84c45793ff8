/*
 * Wraps a device with display text built once in the constructor from its product, id, firmware
 * and serial number.
 */
using customizerDriversLib.Entry;

namespace Customizer.ViewModels.Home;

public class ImportSelectionModel
{
    public IDeviceInfo Device { get; }

    public string Header { get; }
    public string Description { get; }

    public ImportSelectionModel(IDeviceInfo device)
    {
        Device = device;

        // A product value with no matching enum name prints as its number.
        Header = $"{((Generated.ProductId)device.Product.Value).ToString()} ({device.DeviceId})";
        Description = $"Firmware Version: {device.FirmwareVersion}, Serial Number: {device.SerialNumber}";
    }
}
