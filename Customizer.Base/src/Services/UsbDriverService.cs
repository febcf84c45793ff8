/*
 * Wraps a USB driver and tracks update and busy state for the connected devices. Each device
 * status event from the driver goes to DriverEvent subscribers, with the last one kept for late
 * subscribers. The same event is also sent on the message bus under the UI update name. Two plain
 * flags record the DFU and standard update modes. A locked list of busy device ids backs the busy
 * queries, and each SetDeviceBusy call publishes whether any device is still busy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using Customizer.Helpers;
using Customizer.Interfaces;
using customizerDriversLib.Entry;
using ReactiveUI;
using Splat;

namespace Customizer.Services;

internal class UsbDriverService : IUsbDriverService, IEnableLogger
{
    private bool _isDfuUpdating;
    private bool _isStandardUpdating;
    /// <summary>
    /// A replay size of 1 lets a late subscriber get the most recent device event at once.
    /// </summary>
    private readonly ReplaySubject<DeviceEvent> _driverEvent = new(1);
    /// <summary>
    /// A plain subject: subscribers see only busy changes made after they subscribe.
    /// </summary>
    private readonly Subject<bool> _busyObservable = new();

    /// <summary>
    /// The default driver config uses the default settings plus the id of every product the factory
    /// lists, cast to int.
    /// </summary>
    public UsbDriverService() : this(new(new DeviceConfigBuilder()
                                        .Default()
                                        .AddProductIds(BeldaVan.Factory.GetProducts()
                                                                         .Select(x => (int)x.Id)
                                                                         .ToList())
                                        .Build()))
    {
    }

    /// <summary>
    /// Over a driver already started (the tests hand theirs: one driver opens a port).
    /// </summary>
    internal UsbDriverService(DriverMain driver)
    {
        Driver = driver;

        // Hand each device event to the subscribers and to the pages listening for UI updates.
        Driver.DeviceStatusObs.Subscribe(deviceEvent =>
        {
            _driverEvent.OnNext(deviceEvent);
            MessageBus.Current.SendMessage(deviceEvent, EventAggregatorHelper.UiUpdatedEventName);
        });
    }

    public IObservable<DeviceEvent> DriverEvent => _driverEvent;

    public IObservable<bool> BusyObservable => _busyObservable;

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
                // The Contains check keeps each id in the list at most once, so a single Remove
                // clears it.
                if (!_busyDevices.Contains(deviceId))
                    _busyDevices.Add(deviceId);
            }
            else
                _busyDevices.Remove(deviceId);
        }

        // This value is read after the lock is released, and AnyDeviceBusy locks again. It is
        // published even when nothing changed; for example, clearing an id that was never busy
        // still sends false.
        _busyObservable.OnNext(AnyDeviceBusy());
    }
    public DriverMain Driver { get; private set; }

    /// <summary>
    /// Field initializers run before the constructor body, so this list exists before any driver
    /// event or busy call.
    /// </summary>
    private List<int> _busyDevices = new();
}
