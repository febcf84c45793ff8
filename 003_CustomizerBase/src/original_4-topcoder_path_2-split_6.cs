using System;
using System.Collections.Generic;
using System.Linq;
using Customizer.Interfaces;
using customizerDriversLib.Entry;
using Splat;

namespace Customizer.Services;

internal class UsbDriverService : IUsbDriverService, IEnableLogger
{
    private bool _isDfuUpdating;
    private bool _isStandardUpdating;

    public bool IsDfuUpdating()
    {
        return _isDfuUpdating;
    }

    public bool IsStandardUpdating()
    {
        return _isStandardUpdating;
    }

    public void SetDfuUpdating(bool dfuUpdating)
    {
        _isDfuUpdating = dfuUpdating;
    }

    public void SetStandardUpdating(bool standardUpdating)
    {
        _isStandardUpdating = standardUpdating;
    }

    public bool AnyDeviceBusy()
    {
        lock (_busyDevices)
            return _busyDevices.Any();
    }

    public bool IsDeviceBusy(int deviceId)
    {
        lock (_busyDevices)
            return _busyDevices.Any(x => x == deviceId);
    }

    public void SetDeviceBusy(int deviceId, bool busy)
    {
        lock (_busyDevices)
        {
            if (busy)
            {
                if (!_busyDevices.Contains(deviceId))
                    _busyDevices.Add(deviceId);
            }
            else
                _busyDevices.Remove(deviceId);
        }
    }
    public DriverMain Driver { get; private set; } = new(new DeviceConfigBuilder()
                                                         .Default()
                                                         .AddProductIds(BeldaVan.Factory.GetProducts()
                                                                                          .Select(x => (int)x.Id)
                                                                                          .ToList())
                                                         .Build());

    private List<int> _busyDevices = new();
}
