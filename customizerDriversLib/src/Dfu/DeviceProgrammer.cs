namespace customizerDriversLib.Dfu;

using Cbor;
using Entry.Commands;
using Entry.Commands.Ascii;
using Entry.DeviceConnect;
using Image;
using Protocol.Responses;
using Protocol.Responses.Cbor.Headers;
using System;
using System.Collections.Generic;
using System.Formats.Cbor;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// DeviceProgrammer Class
/// </summary>
public class DeviceProgrammer
{
    private readonly IDeviceLink _deviceLink;
    private readonly IDfuDeviceConnection _connection;
    private readonly IScheduler _scheduler;

    /// <summary>
    /// Initializes a new instance of the <see cref="DeviceProgrammer"/> class.
    /// </summary>
    /// <param name="cmdLink">An optional deviceLink. Can't be null when calling <see cref="Program"/>.</param>
    /// <param name="connection">An IDfuDeviceConnection interface for the points reference in the DfuImage.</param>
    /// <param name="scheduler">An IScheduler interface.</param>
    public DeviceProgrammer(IDeviceLink cmdLink, IDfuDeviceConnection connection, IScheduler scheduler)
    {
        _deviceLink = cmdLink;
        _connection = connection;
        _scheduler = scheduler;
    }

    /// <summary>
    /// Program an array of images to a device. These are expected to be a list of application and bootloader, or a combined image.
    /// </summary>
    /// <param name="currentSpec">The current image partition specificiation as read from the target device.</param>
    /// <param name="file">An array of DfuImage to be programmed.</param>
    /// <param name="mask">Which device memory contents should be programmed.</param>
    /// <param name="progress">Optional parameter to receive a callback on progress.</param>
    /// <param name="token">A cancellation token to cancel progress.</param>
    /// <returns>Returns an IObservable&lt;bool&gt; whether or not the device was programmed correctly.</returns>
    /// <exception cref="InvalidOperationException">File is invalid - can't contain only recovery image.</exception>
    public IObservable<bool> Program(ICollection<DfuImageSpec> currentSpec, DfuImageSet file, ICollection<DfuImageType> mask, IProgress<double> progress, CancellationToken token)
    {
        if (_deviceLink == null)
        {
            throw new InvalidOperationException("A valid deviceLink must be passed into the contructor to use this method.");
        }

        if (currentSpec == null)
        {
            throw new ArgumentNullException(nameof(currentSpec));
        }

        if (file == null)
        {
            throw new ArgumentNullException(nameof(file));
        }

        if (mask == null)
        {
            throw new ArgumentNullException(nameof(mask));
        }

        if (mask.Count == 0)
        {
            throw new ArgumentException($"{nameof(mask)} must contain at least one item", nameof(mask));
        }

        return Observable.FromAsync(async () =>
        {
            if (file.IsValid)
            {
                token.ThrowIfCancellationRequested();
                var executeCmd = await WaitForDevice(100, 50).ToTask();

                if (executeCmd)
                {
                    /* Ensure the platform ID of the device matches the platform ID in the application header. */
                    var spec = currentSpec.FirstOrDefault(s => s.Type == DfuImageType.Application);
                    if (spec != null)
                    {
                        var rsp = await _deviceLink.ExecuteCommand(new ReadAppHeaderCmd());
                        var response = rsp as AppHeaderResp;
                        if (response != null)
                        {
                            var header = file.Find(DfuImageType.Application);
                            if (header != null)
                            {
                                if (header.Header.PlatformId == response.PlatformId)
                                {
                                    token.ThrowIfCancellationRequested();
                                    var rsp2 = await _deviceLink.ExecuteCommand(new EnterDfuCmd());
                                    if (rsp2 is EnterDfuResp)
                                    {
                                        if (!await ExecuteDfu(response.Platform, response.FirmwareVersion, spec.HeaderAddress, spec.HeaderSize, p => DfuProgHelper(p, file, mask, progress, token)).ToTask())
                                        {
                                            return false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return true;
        }, _scheduler);
    }

    /// <summary>
    /// Program an array of images to a device. Only support single device connections.
    /// </summary>
    /// <param name="file">An array of DfuImage to be programmed.</param>
    /// <param name="mask">Which device memory contents should be programmed.</param>
    /// <param name="progress">Optional parameter to receive a callback on progress.</param>
    /// <param name="token">A cancellation token to cancel progress.</param>
    /// <returns>Returns an IObservable&lt;bool&gt; whether or not the device was programmed correctly.</returns>
    public IObservable<bool> DfuRawProgram(DfuImageSet file, ICollection<DfuImageType> mask, IProgress<double> progress, CancellationToken token)
    {
        if (file == null)
        {
            throw new ArgumentNullException(nameof(file));
        }

        if (mask == null)
        {
            throw new ArgumentNullException(nameof(mask));
        }

        if (mask.Count == 0)
        {
            throw new ArgumentException($"{nameof(mask)} must contain at least one item", nameof(mask));
        }

        return Observable.FromAsync(async () =>
        {
            if (_connection.GetDfuDevices().Count > 1)
            {
                return true;
            }

            return await ExecuteDfu(null, null, null, null, p => DfuProgHelper(p, file, mask, progress, token)).ToTask();
        }, _scheduler);
    }

    /// <summary>
    /// Reads an array of memory regions from a device. Only support single device connection.
    /// </summary>
    /// <param name="spec">An array of DfuImageSpec structures to be read.</param>
    /// <param name="token">A cancellation token to cancel progress.</param>
    /// <returns>Returns an IObservable&lt;bool&gt; of the array of memory regions as DfuImage.</returns>
    public IObservable<ICollection<DfuImage>> DfuRawRead(ICollection<DfuImageSpec> spec, CancellationToken? token)
    {
        if (spec == null)
        {
            throw new ArgumentNullException(nameof(spec));
        }

        if (spec.Count == 0)
        {
            throw new ArgumentException($"{nameof(spec)} must contain at least one item", nameof(spec));
        }

        return Observable.FromAsync(async () =>
        {
            List<DfuImage>? retList = null;
            if (_connection.GetDfuDevices().Count <= 1)
            {
                token?.ThrowIfCancellationRequested();
                DfuProgrammerFactory factory = new DfuProgrammerFactory(_connection, _scheduler);
                using DfuProgrammer? prog = await factory.Connect(null, null, 50, null, null).ToTask();
                if (prog != null)
                {
                    /* got a connection - read the regions */
                    foreach (DfuImageSpec imageSpec in spec)
                    {
                        token?.ThrowIfCancellationRequested();
                        DfuImageData? image = await prog.Read(imageSpec.StartAddress, imageSpec.Size).ToTask();
                        if (image == null)
                        {
                            break;
                        }

                        if (retList == null)
                        {
                            retList = new List<DfuImage>();
                        }

                        /* attempt to get the header */
                        HeaderResp? header = GetHeader(new List<DfuImageData> { image }, imageSpec.HeaderAddress, imageSpec.HeaderSize);

                        retList.Add(new DfuImage(new List<DfuImageData> { image }, header, imageSpec));
                    }
                }
            }

            return retList;
        }, _scheduler);
    }

    /// <inheritdoc/>
    private IObservable<bool> ExecuteDfu(int? platform, string? firmwareVersion, int? headerAddress, int? headerSize, Func<DfuProgrammer, Task<bool>> dfuFunc)
    {
        return Observable.FromAsync(async () =>
        {
            bool isError = true;
            DfuProgrammerFactory factory = new DfuProgrammerFactory(_connection, _scheduler);
            using DfuProgrammer? prog = await factory.Connect(platform, firmwareVersion, 50, headerAddress, headerSize).ToTask();
            if (prog != null)
            {
                /* Use the connection - execute the function */
                if (!await dfuFunc(prog))
                {
                    isError = false;
                }
            }

            return isError;
        }, _scheduler);
    }

    /// <inheritdoc/>
    private async Task<bool> DfuProgHelper(DfuProgrammer prog, DfuImageSet file, ICollection<DfuImageType> mask, IProgress<double> progress, CancellationToken token)
    {
        var isError = true;
        var sizes = new List<int>();
        var ratios = new List<double>();
        for (var i = 0; i < file.Images.Count; i++)
        {
            sizes.Add(file.Images[i].GetSize());
            ratios.Add(1);
        }

        DfuProgrammerProgress progressHandler = new(sizes, ratios, progress);

        token.ThrowIfCancellationRequested();
        var programmed = true;
        foreach (var type in mask)
        {
            var image = file.Find(type);
            if (image == null)
            {
                programmed = false;
                break;
            }

            var progOp = progressHandler.GetNextOp();
            if (await prog.ProgramDevice(image, progOp, token).ToTask())
            {
                programmed = false;
                break;
            }
        }

        if (programmed)
        {
            token.ThrowIfCancellationRequested();
            if (!await prog.PutInNormalMode().ToTask())
            {
                isError = false;
            }
        }

        progressHandler.Finished();
        return isError;
    }

    private IObservable<bool> WaitForDevice(int interval, int tries)
    {
        // Check if device shows up.
        return Observable
            .Interval(TimeSpan.FromMilliseconds(interval), _scheduler)
            .Select(r => Observable
                .FromAsync(async (r2) =>
                {
                    var rsp = await _deviceLink.ExecuteCommand(new IdnAsciiCmd());
                    return rsp.Error == Protocol.Responses.Errors.ResponseError.NoError;
                }, _scheduler))
            .Concat()
            .Take(tries, _scheduler)
            .FirstOrDefaultAsync(r => r);
    }

    private HeaderResp? GetHeader(List<DfuImageData> dataToSearch, int address, int size)
    {
        HeaderResp? ret = null;
        List<DfuImageData>? data = ImageDataSplitter.SearchAndSplit(dataToSearch, address, size);
        if (data.Count > 0)
        {
            try
            {
                CborLib cbor = new CborLib();
                ret = (HeaderResp)HeaderRespFactory.Create(cbor.Process(data[0].Data));
            }
            catch (InvalidOperationException)
            {
                /* It's ok - just means the header isn't valid */
                ret = null;
            }
            catch (CborContentException)
            {
                /* It's ok - just means the header isn't valid */
                ret = null;
            }
        }

        return ret;
    }
}
