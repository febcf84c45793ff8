/*
 * Declares the contracts for application update checks and for USB driver access. The driver
 * contract exposes busy flags for each device and for DFU and standard updates, along with device
 * connection events and the driver itself. It also carries the firmware flash layouts, keyed by
 * layout version, and a helper that splits parameter ids into batches.
 */
using customizerDriversLib.Dfu;
using customizerDriversLib.Entry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Customizer.Interfaces;

/// <summary>
/// Checks for new versions of the application and shows the update window.
/// </summary>
public interface IUpdateService
{
    /// <summary>
    /// True while an update is available to show.
    /// </summary>
    IObservable<bool> ShowUpdateAvailable { get; }

    Task CheckForUpdates();

    void ShowUpdate();
}

public interface IUsbDriverService
{
    /// <summary>
    /// Maps a layout version string to the flash regions of its DFU image, each given as a start
    /// address, size, header address and header size. "1.0" has a single main region, while "1.1"
    /// has separate qmk, tmk and main regions.
    /// </summary>
    public static readonly Dictionary<string, List<DfuImageSpec>> FirmwareSpecs = new()
    {
        // only QMK
        ["1.0"] = new()
        {
            new(startAddress: 0x800_0000, size: 0x1D_8000, headerAddress: 0x800_0234, headerSize: 0x0100, type: DfuImageType.main)
        },

        // QMK + Tmk
        ["1.1"] = new()
        {
            new(startAddress: 0x800_0000, size: 0x0000_2000, headerAddress: 0x800_0238, headerSize: 0x0100, type: DfuImageType.qmk),
            new(startAddress: 0x800_2000, size: 0x0002_6000, headerAddress: 0x800_2238, headerSize: 0x0100, type: DfuImageType.tmk),
            new(startAddress: 0x802_8000, size: 0x1D_8000, headerAddress: 0x802_8238, headerSize: 0x0100, type: DfuImageType.main)
        }
    };

    bool AnyDeviceBusy();

    bool IsDfuUpdating();

    void SetDfuUpdating(bool dfuUpdating);

    bool IsStandardUpdating();

    void SetStandardUpdating(bool standardUpdating);

    DriverMain Driver { get; }

    /// <summary>
    /// Connection events of every device the driver sees.
    /// </summary>
    IObservable<DeviceEvent> DriverEvent { get; }

    /// <summary>
    /// Emits whenever a device becomes busy or free, with <see cref="AnyDeviceBusy"/>.
    /// </summary>
    IObservable<bool> BusyObservable { get; }

    bool IsDeviceBusy(int deviceId);

    void SetDeviceBusy(int deviceId, bool busy);

    /// <summary>
    /// Groups non-matrix parameter ids into lists of at most batchSize, keeping their input order,
    /// then adds each matrix parameter as a list of its own. For example, five non-matrix ids a to
    /// e plus one matrix id m with batchSize 2 give [a,b], [c,d], [e], [m]. batchSize must be
    /// positive.
    /// </summary>
    static List<List<int>> GetParameterBatches(int batchSize, IList<Generated.Parameter> parameters)
    {
        var result = new List<List<int>>();
        var nonMatrixParams = parameters
            .Where(parameter => parameter.Type != Generated.ParameterType.Matrix)
            .Select(parameter => parameter.Id)
            .ToList();

        var matrixParams = parameters
            .Where(parameter => parameter.Type == Generated.ParameterType.Matrix)
            .Select(parameter => parameter.Id)
            .ToList();


        for (var i = 0; i < nonMatrixParams.Count; i += batchSize)
        {
            var start = i;
            var count = batchSize;
            // This trims the last batch to what remains. With 5 ids and batchSize 2, start 4 gives
            // a count of 1.
            if (start + batchSize > nonMatrixParams.Count)
            {
                count = nonMatrixParams.Count - start;
            }

            var batch = nonMatrixParams.Skip(start).Take(count).ToList();
            result.Add(batch);
        }

        // Matrix ids are never grouped, so they always follow every non-matrix batch, one per
        // list.
        result.AddRange(matrixParams.Select(id => new List<int> {id}));

        return result;
    }
}
