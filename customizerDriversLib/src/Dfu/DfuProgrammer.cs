namespace customizerDriversLib.Dfu;

using Image;
using Interop.Stm32CubeProgrammer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;

/// <summary>
/// DFU Programmer Class.
/// </summary>
public class DfuProgrammer : IDisposable
{
    private readonly IDfuDeviceConnection _connection;
    private readonly IScheduler _scheduler;
    private readonly DfuDeviceListParameters _dfuParams;
    private readonly GeneralInfoParameters _genParams;
    private bool _isDisposed;

    /// <summary>
    /// Initializes a new instance of the <see cref="DfuProgrammer"/> class.
    /// </summary>
    /// <param name="connection">The connection that represents the DFU Connection to the target device.</param>
    /// <param name="deviceParams">The parameters for the device from cubeProgrammer.</param>
    /// <param name="dfuParams">The parameters for the device from cubeProgrammer.</param>
    /// <param name="scheduler">The scheduler to use when creating the observable. Mostly a testing point.</param>
    public DfuProgrammer(IDfuDeviceConnection connection, DfuDeviceListParameters deviceParams, GeneralInfoParameters dfuParams, IScheduler scheduler)
    {
        _connection = connection ?? throw new ArgumentNullException(nameof(connection));
        _scheduler = scheduler ?? throw new ArgumentException(nameof(scheduler));
        _dfuParams = deviceParams;
        _genParams = dfuParams;
    }

    /// <summary>
    /// Gets the underlying DFU Device Info struction about the device connectivity.
    /// </summary>
    public DfuDeviceListParameters DeviceInfo
    {
        get { return _dfuParams; }
    }

    /// <summary>
    /// Gets the underlying DFU Device Params struction about the device.
    /// </summary>
    public GeneralInfoParameters DfuParams
    {
        get { return _genParams; }
    }

    /* public methods */

    /// <summary>
    /// Programs a single image to device.
    /// </summary>
    /// <param name="file">DfuImage of the file to be programmed.</param>
    /// <param name="progress">An progress interface that gets progress updates on programming progress.</param>
    /// <param name="cancel">Cancellation token for cancelling the programming.</param>
    /// <returns>An observable boolean.</returns>
    public IObservable<bool> ProgramDevice(DfuImage file, IProgress<double>? progress, CancellationToken cancel)
    {
        return Observable.Defer(() =>
        {
            return Observable.Start(() =>
            {
                var retVal = true;
                cancel.ThrowIfCancellationRequested();
                if (file.IsValid)
                {
                    var sizes = new List<int>();
                    sizes.AddRange(file.Data.Select(r => r.Size));
                    sizes.AddRange(file.Data.Select(r => r.Size));
                    sizes.AddRange(file.Data.Select(r => r.Size));
                    var ratios = new List<double>();
                    ratios.AddRange(file.Data.Select(r => 0.25));
                    ratios.AddRange(file.Data.Select(r => 1.0));
                    ratios.AddRange(file.Data.Select(r => 0.25));
                    DfuProgrammerProgress progressHandler = new(sizes, ratios, progress);

                    if (_connection.IsConnected())
                    {
                        List<DfuImageData> currentData = new List<DfuImageData>(file.Data.Count);

                        cancel.ThrowIfCancellationRequested();
                        foreach (var fileMem in file.Data)
                        {
                            if (_connection.ReadMemory(fileMem.Address, fileMem.Size, out DfuImageData? currentRegion, progressHandler.GetNextOp()))
                            {
                                return retVal;
                            }

                            cancel.ThrowIfCancellationRequested();
                            currentData.Add(currentRegion!);
                        }

                        cancel.ThrowIfCancellationRequested();
                        int j = 0;
                        foreach (var fileMem in file.Data)
                        {
                            var progOp = progressHandler.GetNextOp();
                            if (!fileMem.Verify(currentData[j]))
                            {
                                if (_connection.WriteMemory(fileMem, progOp))
                                {
                                    return retVal;
                                }
                            }

                            j++;
                        }

                        cancel.ThrowIfCancellationRequested();
                        List<DfuImageData> progData = new List<DfuImageData>(file.Data.Count);
                        foreach (var fileMem in file.Data)
                        {
                            if (_connection.ReadMemory(fileMem.Address, fileMem.Size, out DfuImageData? currentRegion, progressHandler.GetNextOp()))
                            {
                                return retVal;
                            }

                            cancel.ThrowIfCancellationRequested();
                            progData.Add(currentRegion!);
                        }

                        DfuImage data = file.CreateNew(progData);
                        if (file.Verify(data))
                        {
                            progressHandler.Finished();
                            retVal = false;
                        }
                    }
                }

                return retVal;
            }, _scheduler);
        });
    }

    /// <summary>
    /// Switches the device from DFU mode to normal mode.
    /// </summary>
    /// <returns>An observable boolean.</returns>
    public IObservable<bool> PutInNormalMode()
    {
        return Observable.Defer(() =>
        {
            return Observable.Start(() =>
            {
                return _connection.Execute(0x08000000);
            }, _scheduler);
        });
    }

    /// <summary>
    /// Reads a range of memory from the DFU Device.
    /// </summary>
    /// <param name="startAddress">The start address of the memory to read.</param>
    /// <param name="size">The size of memory to read from the device.</param>
    /// <returns>An observable of the memory read from the device.</returns>
    public IObservable<DfuImageData> Read(int startAddress, int size)
    {
        return Observable.Defer(() =>
        {
            return Observable.Start(() =>
            {
                DfuImageData data;
                _connection.ReadMemory(startAddress, size, out data, null);
                return data;
            });
        });
    }

    /// <summary>
    /// Releases unmanaged resources and performs other cleanup operations before the
    /// <see cref="DfuProgrammer"/> is reclaimed by garbage collection.
    /// </summary>
    ~DfuProgrammer()
    {
        Dispose(disposing: false);
    }

    /// <inheritdoc/>
    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The dispose method that represents the actual IDisposable.Dispose() interface implementation.
    /// </summary>
    /// <param name="disposing">Whether or not this is disposing of the object.</param>
    private void Dispose(bool disposing)
    {
        if (!_isDisposed)
        {
            _connection?.Disconnect();
            _isDisposed = true;
        }
    }
}
