/*
 * Polls for DFU devices and produces a programmer for the first listed device that passes the
 * header checks. When a header location is given, a device passes only if its CBOR header matches
 * the requested platform and firmware version. A 100 ms interval drives device enumeration on the
 * supplied scheduler, Concat keeps enumerations from overlapping, and Take limits the number of
 * polls. Each poll's device list is tried in order on the single shared connection, and the
 * connection is closed again for any device that is tried but not chosen. The observable yields
 * the first programmer found, or null once every poll has passed without one.
 */
using customizerDriversLib.Cbor;
using customizerDriversLib.Dfu.Image;
using customizerDriversLib.Protocol.Responses.Cbor.Headers;
using System;
using System.Formats.Cbor;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

namespace customizerDriversLib.Dfu
{
    public class DfuProgrammerFactory
    {
        readonly IDfuDeviceConnection _connection;
        readonly IScheduler _scheduler;

        public DfuProgrammerFactory(IDfuDeviceConnection connection, IScheduler scheduler)
        {
            _connection = connection;
            _scheduler = scheduler;
        }

        /// <summary>
        /// Finds a device.
        /// </summary>
        /// <param name="platform">Only looks for this platform. If no value is given it will connect with the first open device it finds.</param>
        /// <param name="firmwareVersion">If this parameter is provided it will look for a specific firmware version.</param>
        /// <param name="timeout">The number of polls, 100 milliseconds apart, to look for the device.</param>
        /// <param name="headerAddress">The address of the header block.</param>
        /// <param name="headerSize">The size of the header block.</param>
        public IObservable<DfuProgrammer> Connect(int? platform, string? firmwareVersion, int timeout, int? headerAddress, int? headerSize)
        {
            // With a timeout of 50, the search lasts about five seconds. Defer creates a fresh
            // GetDfuDevices call for each tick instead of reusing one result.
            return Observable.Interval(TimeSpan.FromMilliseconds(100), _scheduler)
                .Select(r1 => Observable.Defer(() => Observable.Start(() => _connection.GetDfuDevices(), _scheduler)))
                .Concat()
                .Take(timeout)
                .Select(
                    r2 =>
                    {
                        // Null means this poll found nothing. Such values are filtered out below,
                        // so only a real programmer ends the sequence early.
                        DfuProgrammer dfuProgrammer = null;
                        foreach (var device in r2)
                        {
                            // If the shared connection is already open, this poll stops trying
                            // further devices and yields nothing.
                            if(_connection.IsConnected())
                            {
                                break;
                            }
                            if (!_connection.Connect(device.usbindex, out var deviceInfo))
                            {
                                try
                                {
                                    var foundTheDevice = false;
                                    // Without both a header address and a header size, no header
                                    // is read and any device reaching this point is accepted
                                    // regardless of platform or firmware version.
                                    if (headerAddress.HasValue && headerSize.HasValue)
                                    {
                                        if (_connection.ReadMemory(headerAddress.Value, headerSize.Value, out DfuImageData data))
                                        {
                                            continue;
                                        }
                                        var cbor = new CborLib();
                                        var parsedHeader = (HeaderResp)HeaderRespFactory.Create(cbor.Process(data.Data));
                                        // A null platform or a null firmware version matches
                                        // anything, so the two filters are optional and
                                        // independent of each other.
                                        var platformMatches = !platform.HasValue || platform == parsedHeader.Platform;
                                        if (platformMatches && (firmwareVersion == null || firmwareVersion == parsedHeader.FirmwareVersion))
                                        {
                                            foundTheDevice = true;
                                        }
                                    }
                                    else
                                    {
                                        foundTheDevice = true;
                                    }
                                    if (foundTheDevice)
                                    {
                                        dfuProgrammer = new DfuProgrammer(_connection, device, deviceInfo, _scheduler);
                                    }
                                }
                                catch (Exception e) when (e is InvalidOperationException || e is CborContentException)
                                {
                                    // If there is an error don't use the failing device.
                                }
                                finally
                                {
                                    // Runs on every path out of the try, including the continue
                                    // above and the handled exceptions, so the connection is
                                    // closed whenever this device was not chosen.
                                    if (dfuProgrammer == null)
                                    {
                                        _connection.Disconnect();
                                    }
                                }
                                // Once a programmer is created, it keeps the connection open and
                                // the rest of the device list is skipped.
                                if(dfuProgrammer != null)
                                {
                                    break;
                                }
                            }
                        }

                        return dfuProgrammer;
                    }
                )
                .Where(r3 => r3 != null)
                .FirstOrDefaultAsync();
        }
    }
}
