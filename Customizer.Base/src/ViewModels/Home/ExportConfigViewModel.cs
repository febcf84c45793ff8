/*
 * Lists connected devices and writes the current product configuration to one of them that the
 * user picks. Each device is wrapped in an ExportSelectionModel that records whether its platform,
 * product ID and firmware version match the product. When a device is chosen, ProductSelected runs
 * its checks, marks the device busy and sets IsUpdating, then starts an async job on the task-pool
 * scheduler. That job sets CONFIG_ACTIVE, sends the writable parameters in batches of ten, may set
 * the device clock, clears CONFIG_ACTIVE, and finally reports the result and frees the device on
 * the main thread. GetDevices holds back a new device list while a write is running, and the job's
 * final step applies it. CancelExport ends the job by disposing its handle.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using Unit = System.Reactive.Unit;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text.Json;
using BeldaVan;
using Customizer.Interfaces;
using Customizer.ViewModels.Control;
using customizerDriversLib.Entry;
using customizerDriversLib.Entry.Commands;
using customizerDriversLib.Entry.Commands.Cbor.Factory;
using customizerDriversLib.Protocol.Responses.Errors;
using customizerDriversLib.Utility;
using FluentAvalonia.UI.Controls;
using Generated;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Customizer.ViewModels.Home;

/// <summary>
/// An immutable row for the device list. CanExport and DisabledReason are fixed when the row is
/// built, from the result of IsValidTarget.
/// </summary>
public class ExportSelectionModel
{
    public IDeviceInfo Device { get; }
    public string Header { get; }
    public string Description { get; }
    public bool CanExport { get; }
    public string DisabledReason { get; }

    public ExportSelectionModel(IDeviceInfo device, bool canExport, string disabledReason)
    {
        Device = device;

        // The header names the product only when the device reports a product value that is
        // defined in ProductId. Otherwise it reads, for example, "Unknown (3)" for a device with
        // ID 3.
        Header = device.Product is not null && Enum.IsDefined(typeof(ProductId), device.Product.Value)
            ? $"{((ProductId)device.Product.Value)} ({device.DeviceId})"
            : $"Unknown ({device.DeviceId})";

        Description =
            $"Firmware Version: {device.FirmwareVersion}, Serial Number: {device.SerialNumber}";

        CanExport = canExport;
        DisabledReason = disabledReason;
    }
}

public sealed partial class ExportConfigViewModel : ProductHostViewModelBase
{
    public ExportConfigViewModel(
        Product product,
        string routerContract,
        IScheduler? mainThreadScheduler = null,
        IScheduler? taskPoolScheduler = null
    ) : base("Write", product, routerContract, mainThreadScheduler, taskPoolScheduler)
    {
        // The service may be null. ProductSelected then returns without writing, while GetDevices
        // uses it without a null check.
        _driverService = Locator.Current.GetService<IUsbDriverService>();

        if (Tab is not null && !IsUpdating)
        {
            Tab.Title = "Write Configuration";
            Tab.Progress = 0;
            Tab.CanClose = true;
            Tab.DisplayMode = TabDisplayMode.TitleAndDescription;
            Tab.Icon = new FASymbolIconSource() { Symbol = FASymbol.ViewAll };
            Tab.ShowInfoBadge = false;
        }

        this.WhenActivated(SetupActivation);
    }

    /// <summary>
    /// This is true from the moment a write is accepted until the main-thread step at the end of
    /// the job. While it is true, new selections are ignored and device-list refreshes are
    /// deferred.
    /// </summary>
    [Reactive] public bool IsUpdating { get; private set; }

    [Reactive]
    public ObservableCollection<ExportSelectionModel> DeviceCollection { get; private set; }

    [Reactive] public bool DevicesUpdating { get; private set; }
    [Reactive] public string? ExportInfoTitle { get; private set; }
    [Reactive] public string? ExportInfoMessage { get; private set; }
    [Reactive] public bool ExportSucceeded { get; private set; }
    [Reactive] public bool ExportInfoOpen { get; private set; }

    public ReactiveCommand<Unit, IRoutableViewModel?> BackCommand { get; private set; }
    public ReactiveCommand<Unit, Unit> CancelCommand { get; private set; }

    /// <summary>
    /// This is set by CancelExport and cleared only when the export job reports its result.
    /// </summary>
    [Reactive] private bool IsCancelling { get; set; }

    /// <summary>
    /// Compares the device with the product in this order: firmware version parsing, product ID,
    /// platform, then exact equality of all three. It returns false with a reason at the first step
    /// that fails.
    /// </summary>
    private bool IsValidTarget(IDeviceInfo device, out string reason)
    {
        var version = Product.CurrentVersion;
        var platform = Product.Platform;
        var id = Product.Id;
        reason = string.Empty;

        // A firmware string that cannot be parsed (a null value is parsed as empty) is reported as
        // a version mismatch.
        if (!FirmwareVersion.TryParse(device.FirmwareVersion.Value ?? string.Empty, true,
               out var deviceVersion))
        {
            reason = "Version does not match.";
            LogHost.Log(this).Warn($"Failed to parse device version: {device.FirmwareVersion.Value}");
            return false;
        }

        ProductId? deviceId = null;

        if (device.Product is not null &&
            Enum.IsDefined(typeof(ProductId), device.Product.Value))
        {
            deviceId = (ProductId)device.Product.Value;
        }

        // A missing product value and an undefined one both end up here as a product mismatch.
        if (deviceId is null)
        {
            reason = "Product does not match.";
            LogHost.Log(this).Warn($"Failed to parse device product id: {device.Product}");
            return false;
        }

        Platform? devicePlatform = null;

        if (device.Platform is not null &&
            Enum.IsDefined(typeof(Platform), device.Platform.Value))
        {
            devicePlatform = (Platform)device.Platform.Value;
        }

        if (devicePlatform is null)
        {
            reason = "Product does not match.";
            LogHost.Log(this).Warn($"Failed to parse device platform id: {device.Platform}");
            return false;
        }

        if (devicePlatform != platform || deviceId != id || deviceVersion != version)
        {
            // The version message wins whenever the versions differ. A device that differs only in
            // platform or ID gets "Product does not match."
            reason = deviceVersion != version ? "Version does not match." : "Product does not match.";
            LogHost.Log(this)
                .Warn(
                    $"Device {devicePlatform} - {deviceId} v{deviceVersion} is not a valid target for configuration focusing {platform} - {id} v{version}");
            return false;
        }

        LogHost.Log(this)
            .Info($"Device {devicePlatform} - {deviceId} v{deviceVersion} is a valid target for configuration export.");
        return true;
    }

    /// <summary>
    /// The checks run in a fixed order: an invalid target shows an alert; a missing service, a
    /// running write or a missing device ID return silently; a recovery update or a busy device
    /// shows an alert. Only then is the device claimed.
    /// </summary>
    public void ProductSelected(ExportSelectionModel selectionModel)
    {
        if (!selectionModel.CanExport)
        {
            ShowAlert
                .Handle(new AlertViewModel("Invalid Target",
                    $"{selectionModel.Header} {selectionModel.Description}\n\n" +
                    "This device is not a valid target for the configuration.\n" +
                    $"Reason: {selectionModel.DisabledReason}\n" +
                    $"Expected:\n" +
                    $"- Product: {Product.Id}\n" +
                    $"- Version: {Product.CurrentVersion}"))
                .Subscribe();
            return;
        }

        // Because IsUpdating is set before the job starts, a second selection made while a write
        // is running stops here.
        if (_driverService is null || IsUpdating)
        {
            return;
        }

        if (selectionModel.Device.DeviceId is null)
        {
            return;
        }

        if (_driverService.IsDfuUpdating())
        {
            ShowAlert
                .Handle(new AlertViewModel("Recovery in Progress",
                    "A recovery update is currently in progress in another tab. " +
                    "Please wait for the recovery update to complete."))
                .Subscribe();
            return;
        }

        if (_driverService.IsDeviceBusy(selectionModel.Device.DeviceId.Value))
        {
            ShowAlert
                .Handle(new AlertViewModel("Device Busy",
                    $"The device:\n{selectionModel.Header}\nis currently occupied by another tab."))
                .Subscribe();
            return;
        }

        // The device is marked busy before the job is scheduled. The job's final main-thread step
        // is the only place in this class that clears the flag again.
        _driverService.SetDeviceBusy(selectionModel.Device.DeviceId.Value, true);
        IsUpdating = true;
        ExportInfoOpen = false;

        if (Tab is not null)
        {
            Tab.CanClose = false;
            Tab.Title = $"Writing {selectionModel.Header}...";
            Tab.Progress = 0;
            Tab.DisplayMode = TabDisplayMode.TitleAndProgress;
            Tab.ShowInfoBadge = false;
        }

        // The returned handle is kept so that CancelExport can dispose it. Disposing the handle
        // signals the token y, which the batch loop checks before each batch.
        _exportDisposable = TaskPoolScheduler.ScheduleAsync(async (x, y) =>
        {
            // (0) Regular config export
            // ==================================================================

            // Write to CONFIG_ACTIVE var
            if (Product.TryGetParameterByKey("CONFIG_ACTIVE", out var configActiveParam))
            {
                var configActiveId = configActiveParam!.Id;
                // The flag is written with v set to 1 before any parameter is sent. After the
                // loop, the same parameter is written again with v and t set to 0.
                var param2Cmd = $"{{\"id\":{configActiveId},\"v\":1,\"t\":65535,\"p\":3}}";
                var setConfigActiveCmd =
                    CmdFactory.FromJson(
                        "{\"cmd\":16,\"data\":[" + param2Cmd + "]}");

                await _driverService.Driver.ExecuteCommand(selectionModel.Device.DeviceId!.Value, 8646, 8646,
                    setConfigActiveCmd);
            }

            bool exportPassed = true;

            // Get and batch all writable parameters
            var exportParams = CurrentData.Parameters.Where(param => !param.IsRuntime && !param.IsReadOnly)
                .ToArray();

            // Each request carries at most ten parameter IDs. GetParameterBatches groups the IDs
            // of the writable parameters into these batches.
            int batchSize = 10;

            var batches = IUsbDriverService.GetParameterBatches(batchSize, exportParams);
            int totalRequests = batches.Count;
            int currentRequest = 0;

            // The loop stops after the last batch, on cancellation, or as soon as a
            // single-parameter request fails.
            while (currentRequest < totalRequests && !y.IsCancellationRequested && exportPassed)
            {
                var batchStrParams = new List<string>();

                // Add each entry to the command
                foreach (var id in batches[currentRequest])
                {
                    // Each ID is matched back to its parameter. First throws if a batch holds an
                    // ID that is not among the writable parameters.
                    var parameter = exportParams.First(parameter => parameter.Id == id);

                    // Check if value should be strung.
                    string v;

                    // Int and Float raw values are inserted as JSON literals without quotes. Every
                    // other type, including a null type, is either converted to a CBOR byte array
                    // or sent as a quoted JSON string.
                    switch (parameter.Type)
                    {
                        case ParameterType.Int:
                        case ParameterType.Float:
                            v = parameter.GetRawAsString();
                            break;
                        case null:
                        default:
                        {
                            if (parameter.IsCbor)
                            {
                                var cbor = BeldaVan.Utility.ConvertJsonToCbor(parameter.GetRawAsString(),
                                    out int size);
                                v = StrUtil.ByteHexStrToJsonArrayByteStr(cbor);
                            }
                            else
                            {
                                // JsonSerializer escapes the raw text and adds quotes. A null raw
                                // value is sent as an empty string "".
                                v = JsonSerializer.Serialize(parameter.GetRawAsString() ?? string.Empty);
                            }
                        }
                            break;
                    }

                    var t = "65535";
                    var p = "1";

                    // Each parameter becomes one JSON object, with t fixed at 65535 and p at 1.
                    // For example, id 12 with Int value 5 becomes {"id":12,"v":5,"t":65535,"p":1}.
                    batchStrParams.Add($"{{\"id\":{id},\"v\":{v},\"t\":{t},\"p\":{p}}}");
                }

                var exportIds = batches[currentRequest];
                LogHost.Log(this).Info($"Exporting ID(s): ({string.Join(",", exportIds)})");
                
                var finalCmd =
                    CmdFactory.FromJson(
                        "{\"cmd\":16,\"data\":[" + string.Join(",", batchStrParams) + "]}");

                var writeConfigResult = await _driverService.Driver.ExecuteCommand(
                    selectionModel.Device.DeviceId!.Value,
                    8646, 8646, finalCmd);

                if (writeConfigResult.Error != ResponseError.NoError)
                {
                    LogHost.Log(this)
                        .Info(
                            $"Export Failure ({string.Join(",", exportIds)}): cmd={writeConfigResult.CmdId}, error={writeConfigResult.Error}, result={(writeConfigResult.Error == ResponseError.NoError ? writeConfigResult.Result.ToString() : "n/a")}");
                    LogHost.Log(this).Info("Splitting batch request into single requests...");
                    
                    // A failed batch of several IDs is replaced, at the same position, by one
                    // single-ID batch per ID. The loop continues without moving on, so the first
                    // single ID is retried next. For example, a failed batch [4,5,6] becomes
                    // [4],[5],[6], and totalRequests grows by 2.
                    if (exportIds.Count > 1)
                    {
                        batches.RemoveAt(currentRequest);
                        batches.InsertRange(currentRequest, exportIds.Select(@in => new List<int> { @in }));
                        totalRequests = batches.Count;
                        continue;
                    }
                    
                    // Only a failed request that holds a single ID fails the whole export. Its
                    // progress is still reported, and then the loop ends.
                    exportPassed = false;
                }

                // Progress is computed before currentRequest is incremented. With 5 batches the
                // values shown are 0, 20, 40, 60 and 80, so 100 is never shown during the loop.
                double progressDouble = ((double)currentRequest / totalRequests) * 100;

                if (progressDouble > 100)
                {
                    progressDouble = 100;
                }

                // Tab updates are sent to the main thread. progressDouble is a fresh local in each
                // loop pass, so every scheduled update keeps its own value.
                MainThreadScheduler.Schedule(() =>
                {
                    double progress = progressDouble;

                    if (Tab is not null)
                    {
                        Tab.Progress = progress;
                        Tab.Title = $"[{progress:F1}%] Writing {selectionModel.Header}";
                    }
                });

                currentRequest++;
            }

            // Export finished.
            var configExported = !y.IsCancellationRequested && exportPassed;

            // Update RTC
            if (configExported && OperatingSystem.IsWindows())
            {
                // The clock is written only after a complete, uncancelled export, and only on
                // Windows. It gets whole UTC seconds since the Unix epoch and the hour and minute
                // parts of the local standard offset.
                long unixTime = (long)(DateTime.UtcNow - DateTime.UnixEpoch).TotalSeconds;
                var localOffset = TimeZoneInfo.Local.BaseUtcOffset;
                var hour = localOffset.Hours;
                var minute = localOffset.Minutes;

                var cmd = new WriteRtcTimeCmd(unixTime, hour, minute);

                await _driverService.Driver.ExecuteCommand(
                    selectionModel.Device.DeviceId!.Value,
                    8646, 8646, cmd);
            }

            // Write to CONFIG_ACTIVE var
            if (configActiveParam is not null)
            {
                // The clear step runs whenever the parameter was found, including after a failed
                // or cancelled export.
                var configActiveId = configActiveParam.Id;
                var param1Cmd = $"{{\"id\":{configActiveId},\"v\":0,\"t\":0,\"p\":3}}";
                var clearConfigActiveCmd = CmdFactory.FromJson(
                    "{\"cmd\":16,\"data\":[" + param1Cmd + "]}");

                await _driverService.Driver.ExecuteCommand(selectionModel.Device.DeviceId!.Value, 8646, 8646,
                    clearConfigActiveCmd);
            }

            // The result, the tab state, the busy flag and IsUpdating are all changed on the main
            // thread in this one step, after every device command has finished.
            Scheduler.Schedule(MainThreadScheduler, () =>
            {
                if (!configExported)
                {
                    if (Tab is not null)
                    {
                        Tab.CanClose = true;
                        Tab.Title = "Write Failed";
                        Tab.Progress = 0;
                        Tab.DisplayMode = TabDisplayMode.TitleAndDescription;
                        Tab.ShowInfoBadge = true;
                        Tab.SetInfoBadge(InfoBadgeKind.Error);
                    }

                    ExportInfoTitle = "Write Failed";
                    ExportInfoMessage =
                        $"Failed to write the configuration to device: {selectionModel.Header}.";
                }
                else
                {
                    if (Tab is not null)
                    {
                        Tab.CanClose = true;
                        Tab.Title = "Write Successful";
                        Tab.Progress = 0;
                        Tab.DisplayMode = TabDisplayMode.TitleAndDescription;
                        Tab.ShowInfoBadge = true;
                        Tab.SetInfoBadge(InfoBadgeKind.Success);
                    }

                    ExportInfoTitle = "Write Successful";
                    ExportInfoMessage =
                        $"Successfully wrote the configuration to device: {selectionModel.Header}.";
                }

                ExportSucceeded = configExported;
                ExportInfoOpen = true;

                _driverService.SetDeviceBusy(selectionModel.Device.DeviceId!.Value, false);
                IsCancelling = false;
                IsUpdating = false;

                // A device list gathered by GetDevices during the write is applied here. It is
                // skipped if a refresh is currently in progress.
                if (updateDevices)
                {
                    updateDevices = false;

                    if (!DevicesUpdating)
                    {
                        DeviceCollection = new ObservableCollection<ExportSelectionModel>(_updateCollection!);
                    }
                }
            });
        });
    }

    /// <summary>
    /// This does the same thing as the selector in GetDevices: a valid device gets CanExport true
    /// and no reason, an invalid one gets the reason from IsValidTarget.
    /// </summary>
    private ExportSelectionModel CreateSelectionModel(IDeviceInfo device)
    {
        return IsValidTarget(device, out var reason)
            ? new ExportSelectionModel(device, true, string.Empty)
            : new ExportSelectionModel(device, false, reason);
    }

    /// <summary>
    /// Only devices that are Ready or Updating and have a DeviceId are listed. Every one of them is
    /// included, and invalid ones are marked as not exportable.
    /// </summary>
    private void GetDevices(DeviceEvent? changedDevice)
    {
        DevicesUpdating = true;

        var collection =
            _driverService!.Driver.GetAllInfoForDevices()
                .Where(x => x.Status is DeviceStatus.Updating or DeviceStatus.Ready && x.DeviceId is not null)
                .Select(x => IsValidTarget(x, out var reason)
                    ? new ExportSelectionModel(x, true, string.Empty)
                    : new ExportSelectionModel(x, false, reason));

        // While a write is running, DeviceCollection stays as it is. The list is copied into
        // _updateCollection, and the flag tells the export job's last step to apply it.
        if (IsUpdating)
        {
            _updateCollection = new List<ExportSelectionModel>(collection);
            updateDevices = true;
            DevicesUpdating = false;
            return;
        }

        DeviceCollection = new ObservableCollection<ExportSelectionModel>(collection);
        DevicesUpdating = false;
    }

    /// <summary>
    /// This only sets the flag and disposes the job handle. The job itself notices the cancellation
    /// between batches and still runs its final steps.
    /// </summary>
    private void CancelExport()
    {
        IsCancelling = true;
        _exportDisposable?.Dispose();
    }

    private IUsbDriverService? _driverService;
    private IDisposable? _exportDisposable;
    /// <summary>
    /// Set by GetDevices during a write and cleared by the export job's final step, which is the
    /// only place that reads _updateCollection.
    /// </summary>
    private bool updateDevices;
    private List<ExportSelectionModel>? _updateCollection;
}
