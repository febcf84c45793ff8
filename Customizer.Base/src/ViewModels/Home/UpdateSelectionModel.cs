/*
 * Builds display text for one device and keeps its update items as given: a header of platform,
 * product name and device id, plus a firmware and serial number line.
 */
using System;
using System.Collections.Generic;
using customizerDriversLib.Entry;
using Generated;

namespace Customizer.ViewModels.Home
{
    public class UpdateSelectionModel
    {
        public IDeviceInfo Device { get; }
        public string Header { get; }
        public string Description { get; }
        public IList<object> UpdateItems { get; }
        public UpdateSelectionModel(IDeviceInfo device, IList<object> updateItems)
        {
            Device = device;
            UpdateItems = updateItems;
            // The product name is used only when Product is set and matches a defined ProductId;
            // otherwise the header says Unknown. Both branches read Platform.Value, so Platform
            // must be non-null.
            if (device.Product != null && Enum.IsDefined(typeof(ProductId), device.Product!.Value))
            {
                Header = $"{((Platform)device.Platform!.Value).ToString()} - {((ProductId)device.Product!.Value).ToString()} ({device.DeviceId})";
            }
            else
            {
                Header = $"{((Platform)device.Platform!.Value).ToString()} - Unknown ({device.DeviceId})";
            }
            Description = $"Firmware Version: {device.FirmwareVersion}, Serial Number: {device.SerialNumber}";
        }
    }
}
