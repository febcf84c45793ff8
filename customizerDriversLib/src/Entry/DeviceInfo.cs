/*
 * Holds one device's known details as an immutable snapshot. A newer snapshot is built by merging
 * an update into the previous one, and IsThereAnUpdate tells whether such a merge would change
 * anything. An unknown member is null for the nullable numbers and status, and NotAvailable for
 * the wrappers.
 */
using System;

namespace customizerDriversLib.Entry
{
    /// <summary>
    /// The device information gathered so far: each update's known members replace the previous ones.
    /// </summary>
    public class DeviceInfo : IDeviceInfo
    {
        /// <summary>
        /// Starts with every member unknown: nullable members are null and each wrapper holds its
        /// NotAvailable value.
        /// </summary>
        public DeviceInfo()
        {
        }

        /// <summary>
        /// Takes each member from the update when it is known, else from the previous info. If the
        /// previous Platform is 3 and the update's is null, the result is 3. An update SerialNumber
        /// that has a value replaces the old one.
        /// </summary>
        public DeviceInfo(IDeviceInfo previous, IDeviceInfo update)
        {
            // Nullable members use ?? and the wrapper members test HasValue; both apply the same
            // known-wins rule.
            DeviceId = update.DeviceId ?? previous.DeviceId;
            SerialNumber = update.SerialNumber.HasValue ? update.SerialNumber : previous.SerialNumber;
            FirmwareVersion = update.FirmwareVersion.HasValue ? update.FirmwareVersion : previous.FirmwareVersion;
            Platform = update.Platform ?? previous.Platform;
            Product = update.Product ?? previous.Product;
            FriendlyName = update.FriendlyName.HasValue ? update.FriendlyName : previous.FriendlyName;
            ComPortName = update.ComPortName.HasValue ? update.ComPortName : previous.ComPortName;
            DeviceDescription = update.DeviceDescription.HasValue ? update.DeviceDescription : previous.DeviceDescription;
            ManufacturerDescription = update.ManufacturerDescription.HasValue ? update.ManufacturerDescription : previous.ManufacturerDescription;
            ManufacturerName = update.ManufacturerName.HasValue ? update.ManufacturerName : previous.ManufacturerName;
            UsbVersion = update.UsbVersion.HasValue ? update.UsbVersion : previous.UsbVersion;
            UsbVid = update.UsbVid ?? previous.UsbVid;
            UsbPid = update.UsbPid ?? previous.UsbPid;
            Status = update.Status ?? previous.Status;
        }

        public int? DeviceId { get; }
        public StringParam SerialNumber { get; } = StringParam.NotAvailable();
        public StringParam FirmwareVersion { get; } = StringParam.NotAvailable();
        public int? Platform { get; }
        public int? Product { get; }
        public StringParam FriendlyName { get; } = StringParam.NotAvailable();
        public StringParam ComPortName { get; } = StringParam.NotAvailable();
        public StringParam DeviceDescription { get; } = StringParam.NotAvailable();
        public StringParam ManufacturerDescription { get; } = StringParam.NotAvailable();
        public StringParam ManufacturerName { get; } = StringParam.NotAvailable();
        public RefParam<Version> UsbVersion { get; } = RefParam<Version>.NotAvailable();
        public int? UsbVid { get; }
        public int? UsbPid { get; }
        public DeviceStatus? Status { get; }

        /// <summary>
        /// True when the update holds a known member that differs from this information.
        /// </summary>
        public bool IsThereAnUpdate(IDeviceInfo update)
        {
            // Checks only the update's known members against this instance, so an update with
            // nothing known returns false. When it returns false, new DeviceInfo(this, update)
            // matches this on every member under these comparisons. Example: with this Status
            // Ready, an update holding only Status Ready gives false, while an update with UsbPid
            // 2 against null gives true.
            return (update.DeviceId.HasValue && update.DeviceId != DeviceId) ||
                   (update.SerialNumber.HasValue && !update.SerialNumber.Equals(SerialNumber)) ||
                   (update.FirmwareVersion.HasValue && !update.FirmwareVersion.Equals(FirmwareVersion)) ||
                   (update.Platform.HasValue && update.Platform != Platform) ||
                   (update.Product.HasValue && update.Product != Product) ||
                   (update.FriendlyName.HasValue && !update.FriendlyName.Equals(FriendlyName)) ||
                   (update.ComPortName.HasValue && !update.ComPortName.Equals(ComPortName)) ||
                   (update.DeviceDescription.HasValue && !update.DeviceDescription.Equals(DeviceDescription)) ||
                   (update.ManufacturerDescription.HasValue && !update.ManufacturerDescription.Equals(ManufacturerDescription)) ||
                   (update.ManufacturerName.HasValue && !update.ManufacturerName.Equals(ManufacturerName)) ||
                   (update.UsbVersion.HasValue && !update.UsbVersion.Equals(UsbVersion)) ||
                   (update.UsbVid.HasValue && update.UsbVid != UsbVid) ||
                   (update.UsbPid.HasValue && update.UsbPid != UsbPid) ||
                   (update.Status.HasValue && update.Status != Status);
        }

        public override string ToString()
        {
            // Prints only a subset of members: the friendly name, descriptions, manufacturer name
            // and USB ids are left out.
            return $"{nameof(DeviceInfo)} <DeviceId: {DeviceId}, Port: {ComPortName}, Platform: {Platform}, Product: {Product}, Serial: {SerialNumber}, Firmware: {FirmwareVersion}, USB: {UsbVersion}, Status: {Status}>";
        }
    }
}
