/*
 * Drives a firmware update tab. It lists connected devices that are in bootloader or found state
 * and pass a version and platform check, each with a menu holding a Browse entry plus hex files
 * from Firmware/<platform> folders, and it flashes the chosen file. A standard update goes through
 * a device link, checks the file's platform and decides whether to include the recovery bootloader
 * image. A recovery update programs a device in DFU mode without a link. Both run on the task pool
 * under driver service flags that other tabs check, and report back on the main thread.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive;
using Unit = System.Reactive.Unit;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text;
using System.Text.Json;
using System.Reactive.Threading.Tasks;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Avalonia.Platform.Storage;
using BeldaVan;
using Customizer.Extensions;
using Customizer.Interfaces;
using Customizer.ViewModels.Control;
using customizerDriversLib;
using customizerDriversLib.Dfu;
using customizerDriversLib.Entry;
using customizerDriversLib.Entry.Commands;
using customizerDriversLib.Entry.DeviceConnect;
using customizerDriversLib.Protocol.Responses;
using customizerDriversLib.Protocol.Responses.Errors;
using FluentAvalonia.UI.Controls;
using Generated;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Customizer.ViewModels.Home;

public sealed partial class FirmwareUpdateViewModel : RoutingViewModelBase
{
    /// <summary>
    /// Symbol code for the tab icon, cast to FASymbol. The icon is reset to it whenever the tab
    /// goes back to its idle state.
    /// </summary>
    private const int FirmwareUpdateGlyph = 0xE149;

    /// <summary>
    /// Resolved once in the constructor and may stay null, in which case both update entry points
    /// return at once. Its busy and updating flags are shared with other tabs and keep updates from
    /// overlapping across tabs.
    /// </summary>
    private IUsbDriverService? _driverService;
    /// <summary>
    /// Null when no IFileService is registered. Then each device lists only a Browse entry, and
    /// both update paths fail at file selection with an alert.
    /// </summary>
    private IFileService? _fileService;
    /// <summary>
    /// Handle of the running update work from TaskPoolScheduler.ScheduleAsync; disposing it cancels
    /// the CancellationToken passed to that work. Standard and recovery updates both store into it,
    /// and IsUpdating keeps them from overlapping within this tab.
    /// </summary>
    private IDisposable? _updateDisposable;

    [Reactive]
    public ObservableCollection<UpdateSelectionModel> DeviceCollection { get; private set; }

    [Reactive]
    public bool IsUpdating { get; private set; }

    [Reactive]
    public bool DevicesUpdating { get; private set; }

    [Reactive]
    public string UpdateInfoTitle { get; private set; }

    [Reactive]
    public string UpdateInfoMessage { get; private set; }

    [Reactive]
    public bool UpdateSucceeded { get; private set; }

    [Reactive]
    public bool UpdateInfoOpen { get; private set; }

    public ReactiveCommand<Unit, IRoutableViewModel> BackCommand { get; private set; }

    public ReactiveCommand<Unit, Unit> CancelCommand { get; private set; }

    public ReactiveCommand<Unit, Unit> UpdateDfuCommand { get; private set; }

    public ReactiveCommand<Unit, Unit> ViewFirmwareFilesCommand { get; private set; }

    [Reactive]
    private bool IsCancelling { get; set; }

    public FirmwareUpdateViewModel(string routerContract, IScheduler? mainThreadScheduler = null, IScheduler? taskPoolScheduler = null)
        : base("Firmware Update", routerContract, mainThreadScheduler, taskPoolScheduler)
    {
        // No null check here. A missing driver service is handled by the update methods, and
        // PopulateDeviceCollection treats it as an empty device list through its null-conditional
        // calls.
        _driverService = Locator.Current.GetService<IUsbDriverService>();

        try
        {
            // The throw only routes a missing service into the catch so that it is logged.
            // _fileService stays null and construction continues.
            _fileService = Locator.Current.GetService<IFileService>()
                           ?? throw new NullReferenceException("Missing file service instance.");
        }
        catch (Exception e)
        {
            this.Log().Error(e);
        }

        // Starts the first device scan at once. It finishes asynchronously, so DeviceCollection is
        // still unassigned when the constructor returns.
        PopulateDeviceCollection();

        // Tab may be null, and every tab update in this class is guarded the same way. These
        // values are the idle state that the cleanup paths restore.
        if (Tab is not null)
        {
            Tab.Title = "Firmware Update";
            Tab.Progress = 0;
            Tab.CanClose = true;
            Tab.DisplayMode = TabDisplayMode.TitleOnly;
            Tab.Icon = new FASymbolIconSource { Symbol = (FASymbol)FirmwareUpdateGlyph };
            Tab.ShowInfoBadge = false;
        }

        this.WhenActivated(HandleActivation);
    }

    public void UpdateInvoke(FirmwareUpdateMenuItem menuItem)
    {
        // Maps a menu entry back to its device by id against the current collection. First throws
        // InvalidOperationException if the list was rebuilt without that device.
        MenuItemSelected(DeviceCollection.First(x => x.Device.DeviceId == menuItem.DeviceId), menuItem);
    }

    /// <summary>
    /// Declared async void, so callers cannot await it. It validates and claims the device on the
    /// calling thread, then hands the long work to ScheduleAsync. An update already running here or
    /// a missing device id returns silently, while a DFU recovery, a standard update in another
    /// tab, or a busy device each show an alert and return.
    /// </summary>
    private async void MenuItemSelected(UpdateSelectionModel selectionModel, FirmwareUpdateMenuItem menuItem)
    {
        if (_driverService is null || IsUpdating)
        {
            return;
        }

        if (!selectionModel.Device.DeviceId.HasValue)
        {
            return;
        }

        if (_driverService.IsDfuUpdating())
        {
            ShowAlert.Handle(new AlertViewModel("Recovery in Progress",
                "A recovery update is currently in progress in another tab. A device update cannot be done while a recovery operation is in progress.")).Subscribe();
            return;
        }

        if (_driverService.IsStandardUpdating())
        {
            ShowAlert.Handle(new AlertViewModel("Update in Progress",
                "A device firmware update is currently in progress in another tab. Please wait for the update process to complete before trying again.")).Subscribe();
            return;
        }

        // Busy is tracked per device, but the standard-update check above already blocks while any
        // other tab is flashing.
        if (_driverService.IsDeviceBusy(selectionModel.Device.DeviceId.Value))
        {
            ShowAlert.Handle(new AlertViewModel("Device Busy",
                $"The device:\n{selectionModel.Header}\nis currently occupied by another tab.")).Subscribe();
            return;
        }

        // Claims the device and the global standard-update flag before any await, so other tabs
        // see them at once. Both the pick-failure cleanup and the completion handler release them
        // on the main thread.
        _driverService.SetDeviceBusy(selectionModel.Device.DeviceId.Value, true);
        _driverService.SetStandardUpdating(true);

        IsUpdating = true;
        UpdateInfoOpen = false;

        // The tab cannot be closed while the update runs. CanClose is restored by both the
        // pick-failure cleanup and the completion handler.
        if (Tab is not null)
        {
            Tab.CanClose = false;
            Tab.Title = $"Updating {selectionModel.Header}...";
            Tab.Progress = 0;
            Tab.DisplayMode = TabDisplayMode.TitleAndProgress;
            Tab.ShowInfoBadge = false;
        }

        // x is the scheduler and y the CancellationToken. DoCancel disposes _updateDisposable,
        // which signals y; y is passed to the programmer and checked when the final result is
        // computed.
        _updateDisposable = TaskPoolScheduler.ScheduleAsync(async (x, y) =>
        {
            var failedFileRead = false;
            var failedWrongPlatform = false;

            // The link is opened before the file is chosen. It is used for the recovery bootloader
            // header command and by the programmer.
            var deviceLink = _driverService.Driver.GetLink(selectionModel.Device.DeviceId.Value, null, 8646);

            string filePath;

            try
            {
                // Browse entries open a picker. Listed entries already carry the path found by
                // PopulateDeviceCollection.
                if (menuItem.IsBrowse)
                {
                    if (_fileService is null)
                    {
                        MainThreadScheduler.Schedule(() =>
                            ShowAlert.Handle(new AlertViewModel("File Service Error",
                                "File system access is not supported on this device.")).Subscribe());

                        throw new Exception("File system access is not supported on this device.");
                    }

                    var fileService = _fileService;

                    // Only one .hex file can be picked, and the picker starts in the file
                    // service's app folder.
                    var filePicker = new FilePickerOpenOptions
                    {
                        AllowMultiple = false,
                        SuggestedStartLocation =
                            await fileService.TryGetFolderFromPathAsync(_fileService.AppFolderPath),
                        FileTypeFilter = new FilePickerFileType[]
                        {
                            new FilePickerFileType("Device Firmware")
                            {
                                Patterns = new[] { "*.hex" },
                                AppleUniformTypeIdentifiers = new[] { "public.data" },
                                MimeTypes = new[] { "application/octet-stream" }
                            }
                        },
                        Title = "Select Firmware Update File",
                    };

                    var files = await fileService.OpenFilePickerAsync(filePicker);

                    // A null result throws here, while an empty list makes First throw instead.
                    // Both land in the catch below, which ends the update without showing a
                    // result.
                    if (files is null)
                    {
                        throw new Exception("No firmware files selected.");
                    }

                    // TryGetLocalPath returns null when the storage item has no local file path,
                    // and the check below turns that into an alert and an exception.
                    filePath = files.First().TryGetLocalPath();

                    if (String.IsNullOrWhiteSpace(filePath))
                    {
                        MainThreadScheduler.Schedule(() =>
                            ShowAlert.Handle(new AlertViewModel("Invalid Path",
                                "We were unable to obtain the local file path for the file specified.")).Subscribe());

                        throw new Exception("Invalid file path.");
                    }
                }
                else
                {
                    filePath = menuItem.FilePath;
                }
            }
            catch (Exception e)
            {
                ((IEnableLogger)this).Log().Error(e);
                // Cleanup runs on the main thread because it writes reactive properties and tab
                // state. It releases both driver flags and restores the idle tab, but leaves
                // UpdateInfoOpen false.
                MainThreadScheduler.Schedule(() =>
                {
                    _driverService.SetDeviceBusy(selectionModel.Device.DeviceId.Value, false);
                    _driverService.SetStandardUpdating(false);

                    if (Tab is not null)
                    {
                        Tab.Title = "Firmware Update";
                        Tab.Progress = 0;
                        Tab.CanClose = true;
                        Tab.DisplayMode = TabDisplayMode.TitleOnly;
                        Tab.Icon = new FASymbolIconSource { Symbol = (FASymbol)FirmwareUpdateGlyph };
                        Tab.ShowInfoBadge = false;
                    }
                    IsCancelling = false;
                    IsUpdating = false;
                });

                return;
            }

            var reader = _driverService.Driver.DfuReader;
            DfuImageSet? hexFile = null;

            // Every check below feeds into this value. Once it is false, later checks and
            // programming are skipped, but execution still reaches the completion handler.
            var success = true;

            // Any stops at the first spec for which the lambda holds (ReadFile returns false and
            // hexFile is valid), so hexFile keeps the image set read with that spec. If no spec
            // matches, or hexFile ends up invalid, the update fails and failedFileRead selects the
            // file-read message.
            if (IUsbDriverService.FirmwareSpecs.Any(firmwareSpec => !reader.ReadFile(filePath, firmwareSpec.Value, ref hexFile) && hexFile is { IsValid: true }) is false ||
                hexFile is not { IsValid: true })
            {
                success = false;
                failedFileRead = true;
            }

            Platform? platform = null;

            // Enum.IsDefined rejects platform ids that are not in the Platform enum. That leaves
            // platform null and fails the update with the generic message rather than the
            // compatibility one.
            if (selectionModel.Device.Platform.HasValue &&
                Enum.IsDefined(typeof(Platform), selectionModel.Device.Platform.Value))
            {
                platform = (Platform)selectionModel.Device.Platform.Value;
            }

            if (!platform.HasValue)
            {
                this.Log().Warn("Failed to parse device platform id: " + selectionModel.Device.Platform);
                success = false;
            }

            // check that the firmware file targets the platform of the device
            if (success)
            {
                // The file's platform comes from the TurtleFirmware image header. A file without
                // that image counts as incompatible.
                var fileHeader = hexFile.Find(DfuImageType.TurtleFirmware)?.Header;

                if (fileHeader is not null)
                {
                    Platform? filePlatform = null;

                    if (fileHeader.Platform.HasValue &&
                        Enum.IsDefined(typeof(Platform), fileHeader.Platform.Value))
                    {
                        filePlatform = (Platform)fileHeader.Platform.Value;
                    }

                    // An unparseable header platform fails with the generic message, while a
                    // parsed but different platform sets failedWrongPlatform. For example, a file
                    // built for another platform than the device's gives the compatibility
                    // message.
                    if (!filePlatform.HasValue)
                    {
                        this.Log().Warn("Failed to parse file header platform id: " + fileHeader.Platform);
                        success = false;
                    }

                    if (success && filePlatform != platform)
                    {
                        success = false;
                        failedWrongPlatform = true;
                    }
                }
                else
                {
                    success = false;
                    failedWrongPlatform = true;
                }
            }

            // Decides whether the RecoveryBtl image is flashed with the rest. It becomes true for
            // devices at version 1.0 or below, or when the device's recovery bootloader version is
            // unreadable or older than the file's.
            var applyAppFirmware = false;

            FirmwareVersion deviceAppVersion =
                FirmwareVersion.Parse(selectionModel.Device.FirmwareVersion.Value, true);
            this.Log().Info($"Device App Version: {deviceAppVersion}");

            // Chooses the spec to program with: keep the FirmwareSpecs keys whose parsed base
            // version is at most the device's, then take the highest. For example, keys 1.0, 1.2
            // and 2.0 with a device at 1.5 keep 1.0 and 1.2 and pick 1.2. First throws if no key
            // qualifies. This step runs even after a failed check.
            var versionComparableFirmwareSet = IUsbDriverService.FirmwareSpecs.Where(x =>
                                                       {
                                                           var parsedVersion = FirmwareVersion.Parse(x.Key, true);

                                                           this.Log().Info(
                                                               $"Parsed: {parsedVersion} | <= {deviceAppVersion} = {parsedVersion.BaseVersion() <= deviceAppVersion.BaseVersion()}");

                                                           return parsedVersion.BaseVersion() <=
                                                                  deviceAppVersion.BaseVersion();
                                                       })
                                                   .ToList()
                                                   .OrderByDescending(x => FirmwareVersion.Parse(x.Key, true))
                                                   .First();

            this.Log().Info("Current Spec: " + versionComparableFirmwareSet.Key);

            var firmwareSet = versionComparableFirmwareSet.Value;

            if (success)
            {
                // Devices at version 1.0 or below always get the recovery bootloader image,
                // without reading it from the device.
                if (!applyAppFirmware && deviceAppVersion <= FirmwareVersion.Parse("1.0", true))
                {
                    this.Log().Info($"Device App Version: {deviceAppVersion}");
                    this.Log().Info("Including recovery bootloader update.");

                    applyAppFirmware = true;
                }
            }

            // check if recovery bootloader should be updated based on proper header
            if (success && !applyAppFirmware)
            {
                // The device is queried only when the file carries a RecoveryBtl image. Otherwise
                // applyAppFirmware stays false and RecoveryBtl is filtered out of the flash list
                // anyway.
                var fileRecoveryHeader = hexFile.Find(DfuImageType.RecoveryBtl);

                if (fileRecoveryHeader is not null)
                {
                    var fileHeaderVersion =
                        FirmwareVersion.Parse(fileRecoveryHeader.Header.FirmwareVersion, true);

                    this.Log().Info($"File Recovery Version: {fileHeaderVersion}");

                    var command = new ReadRecoveryBootloaderCmd();

                    // Any error response is treated as an unknown device version and forces the
                    // bootloader update, as the else branch below shows.
                    var response = await deviceLink.ExecuteCommand(command);

                    if (response.Error == ResponseError.NoError)
                    {
                        this.Log().Info("Read Recovery Header: " + response.Result);

                        // The result is JSON text whose version property holds the installed
                        // recovery bootloader version. A missing, empty or whitespace value leaves
                        // recoveryBootHeaderVersion null.
                        var document = JsonDocument.Parse(response.Result);
                        FirmwareVersion? recoveryBootHeaderVersion = null;

                        if (document.RootElement.TryGetProperty("version", out var versionElement))
                        {
                            var stringVersion = versionElement.GetString();

                            if (!String.IsNullOrWhiteSpace(stringVersion))
                            {
                                recoveryBootHeaderVersion =
                                    FirmwareVersion.Parse(stringVersion, true);
                            }
                        }

                        // An unknown device version forces the update; a known one does so only
                        // when the file version is strictly newer. For example, file 1.3 against
                        // device 1.3 keeps applyAppFirmware false.
                        if (recoveryBootHeaderVersion is null)
                        {
                            this.Log().Warn("Failed to parse device recovery bootloader version.");
                            this.Log().Info("Including recovery bootloader update.");
                            applyAppFirmware = true;
                        }
                        else if (fileHeaderVersion > recoveryBootHeaderVersion)
                        {
                            this.Log()
                                .Info(
                                    $"Firmware file recovery bootloader version is larger than the device current recovery bootloader version. File: {fileHeaderVersion} | Device: {recoveryBootHeaderVersion}");
                            this.Log().Info("Including recovery bootloader update.");
                            applyAppFirmware = true;
                        }
                    }
                    else
                    {
                        this.Log().Warn($"Failed to read recovery header: {response.Error}");
                        this.Log().Info("Including recovery bootloader update.");
                        applyAppFirmware = true;
                    }
                }
            }

            // confirm recovery bootloader update
            if (success && applyAppFirmware)
            {
                // Awaiting the interaction yields the dialog result. The Cancel close button gives
                // FAContentDialogResult.None, which stops the update as a plain failure.
                var confirmation = await ShowAlert.Handle(
                                                       new AlertViewModel("Recovery Bootloader Update Required",
                                                           "The recovery bootloader will be updated. This will overwrite the existing recovery bootloader on the device. The device may become unusable if the recovery bootloader update fails, are you sure you want to continue with the update?")
                                                       {
                                                           CloseText = "Cancel",
                                                           PrimaryText = "Continue"
                                                       })
                                                   .ObserveOn(MainThreadScheduler);

                if (confirmation == FAContentDialogResult.None)
                {
                    success = false;
                }
            }

            if (success)
            {
                // Each report is moved to the main thread, capped at 100, and dropped unless it is
                // larger than the tab's current progress, so the bar never moves back. For
                // example, reports of 40, 35 and 120 show 40 and then 100. With no Tab, each value
                // is only logged.
                var progress = new Progress<double>(r =>
                {
                    MainThreadScheduler.Schedule(() =>
                    {
                        var max = 100.0;

                        if (r > max)
                        {
                            r = max;
                        }

                        if (Tab is not null)
                        {
                            // don't allow any updated value that is less than the current progress
                            if (r <= Tab.Progress)
                            {
                                return;
                            }

                            Tab.Progress = r;
                            Tab.Title = $"[{r:F0}%] Updating {selectionModel.Header}";
                        }

                        this.Log().Info($"Update Progress: {r:F0}%");
                    });
                });

                // With the bootloader included, every image except ImgBase is flashed. The else
                // branch also drops RecoveryBtl, which leaves the device's recovery bootloader as
                // it is.
                if (applyAppFirmware)
                {
                    var imagesToFlash = hexFile.Images.Select(x => x.Spec.Type).Where(x => x != DfuImageType.ImgBase)
                                               .ToList();

                    var programmer = _driverService.Driver.GetProgrammer(deviceLink);

                    try
                    {
                        // Program receives the spec chosen above and the cancellation token. A
                        // true result is counted as failure here, and an exception is logged and
                        // also fails the update.
                        var programResult = await programmer
                                                  .Program(firmwareSet, hexFile, imagesToFlash, progress, y)
                                                  .ToTask();

                        if (programResult)
                        {
                            success = false;
                        }
                    }
                    catch (Exception e)
                    {
                        this.Log().Error(e);
                        success = false;
                    }
                }
                else
                {
                    var imagesToFlash = hexFile.Images.Select(x => x.Spec.Type)
                                               .Where(x => x != DfuImageType.ImgBase &&
                                                           x != DfuImageType.RecoveryBtl).ToList();

                    var programmer = _driverService.Driver.GetProgrammer(deviceLink);

                    try
                    {
                        var programResult = await programmer
                                                  .Program(firmwareSet, hexFile, imagesToFlash, progress, y)
                                                  .ToTask();

                        if (programResult)
                        {
                            success = false;
                        }
                    }
                    catch (Exception e)
                    {
                        this.Log().Error(e);
                        success = false;
                    }
                }
            }

            // Cancellation overrides success even when programming returned normally, so a
            // cancelled run reports failure.
            var finalResult = success && y.IsCancellationRequested is false;

            // Runs on the main thread. It shows the result, releases both driver flags, rescans
            // devices and only then clears IsUpdating.
            MainThreadScheduler.Schedule(() =>
            {
                if (finalResult is false)
                {
                    if (Tab is not null)
                    {
                        Tab.CanClose = true;
                        Tab.Title = "Update Failed";
                        Tab.Progress = 0;
                        Tab.DisplayMode = TabDisplayMode.TitleOnly;
                        Tab.ShowInfoBadge = true;
                        Tab.SetInfoBadge(InfoBadgeKind.CriticalIcon);
                    }

                    UpdateInfoTitle = "Update Failed";

                    // A file-read failure takes priority over a platform mismatch. Any other
                    // failure, including a declined confirmation, cancellation or a programming
                    // error, gets the generic text.
                    if (failedFileRead)
                    {
                        UpdateInfoMessage =
                            $"Something went wrong when trying to read the hex file {Path.GetFileNameWithoutExtension(filePath)} for device {selectionModel.Header}.";
                    }
                    else if (failedWrongPlatform)
                    {
                        UpdateInfoMessage =
                            $"The firmware file {Path.GetFileNameWithoutExtension(filePath)} is not compatible with the device {selectionModel.Header}.";
                    }
                    else
                    {
                        UpdateInfoMessage = $"Failed to update the firmware on device: {selectionModel.Header}.";
                    }
                }
                else
                {
                    if (Tab is not null)
                    {
                        Tab.CanClose = true;
                        Tab.Title = "Update Successful";
                        Tab.Progress = 0;
                        Tab.DisplayMode = TabDisplayMode.TitleOnly;
                        Tab.ShowInfoBadge = true;
                        Tab.SetInfoBadge(InfoBadgeKind.SuccessIcon);
                    }

                    UpdateInfoTitle = "Update Successful";
                    UpdateInfoMessage = "Successfully updated the device firmware.";
                }

                UpdateSucceeded = finalResult;
                UpdateInfoOpen = true;

                _driverService.SetStandardUpdating(false);
                _driverService.SetDeviceBusy(selectionModel.Device.DeviceId.Value, false);

                // Refreshes the versions shown after flashing. OnDeviceStatusChanged skipped
                // events while IsUpdating was set, so this call catches up.
                PopulateDeviceCollection();

                IsCancelling = false;
                IsUpdating = false;
            });
        });
    }

    /// <summary>
    /// A device is listed only if its firmware version string parses and its platform id is a
    /// defined Platform value. A null version is parsed as an empty string, and each rejection is
    /// logged as a warning.
    /// </summary>
    private bool IsValidProduct(IDeviceInfo device)
    {
        if (!FirmwareVersion.TryParse((string)device.FirmwareVersion.Value ?? String.Empty, true,
                out var version))
        {
            this.Log().Warn("Failed to parse device version: " + device.FirmwareVersion.Value);
            return false;
        }

        Platform? deviceId = null;

        if (device.Platform.HasValue && Enum.IsDefined(typeof(Platform), (int)device.Platform.Value))
        {
            deviceId = (Platform)(int)device.Platform.Value;
        }

        if (!deviceId.HasValue)
        {
            this.Log().Warn("Failed to parse device platform id: " + device.Platform);
            return false;
        }

        this.Log().Info($"Device {deviceId} v{version} is a valid target for firmware update.");

        return true;
    }

    /// <summary>
    /// The folder scan runs on the task pool, and the list is built and assigned on the main
    /// thread. With no file service or no Firmware folder, each device gets only its Browse entry.
    /// </summary>
    public void PopulateDeviceCollection()
    {
        DevicesUpdating = true;

        TaskPoolScheduler.ScheduleAsync(async (sch, ct) =>
        {
            if (_fileService is null)
            {
                MainThreadScheduler.Schedule(() =>
                {
                    // Keeps devices whose status is Bootloader or DeviceFound, that have an id and
                    // that pass IsValidProduct. A null driver service gives an empty list.
                    DeviceCollection =
                        new
                        ObservableCollection<UpdateSelectionModel>(
                            _driverService?.Driver.GetAllInfoForDevices()
                                .Where(x => x.Status is DeviceStatus.Bootloader or DeviceStatus.DeviceFound &&
                                            x.DeviceId.HasValue && IsValidProduct(x))
                                .Select(x => new UpdateSelectionModel(x,
                                    new List<object>
                                    {
                                        new FirmwareUpdateMenuItem((int)x.DeviceId, "Browse...")
                                    })) ?? Array.Empty<UpdateSelectionModel>());

                    DevicesUpdating = false;
                });

                return;
            }

            /* update menu icons to include firmware files */
            var firmwarePath = Path.Combine(Directory.GetCurrentDirectory(), "Firmware");
            // The folder is looked up under the process working directory, not the file service's
            // app folder, so launching from another directory finds no listed files.
            var firmwareFolder = await _fileService.TryGetFolderFromPathAsync(firmwarePath);

            if (firmwareFolder is null)
            {
                MainThreadScheduler.Schedule(() =>
                {
                    DeviceCollection =
                        new
                        ObservableCollection<UpdateSelectionModel>(
                            _driverService?.Driver.GetAllInfoForDevices()
                                .Where(x => x.Status is DeviceStatus.Bootloader or DeviceStatus.DeviceFound &&
                                            x.DeviceId.HasValue && IsValidProduct(x))
                                .Select(x => new UpdateSelectionModel(x,
                                    new List<object>
                                    {
                                        new FirmwareUpdateMenuItem((int)x.DeviceId, "Browse...")
                                    })) ?? Array.Empty<UpdateSelectionModel>());

                    DevicesUpdating = false;
                });

                return;
            }

            // Maps each platform to its .hex files. Two folder names that parse to the same
            // Platform value leave only the list of the one enumerated last.
            var firmwareItems = new Dictionary<Platform, List<IStorageFile>>();

            await foreach (var item in firmwareFolder.GetItemsAsync().WithCancellation(ct))
            {
                if (item is not IStorageFolder folder)
                {
                    continue;
                }

                string folderName = folder.Name;

                // Enum.TryParse ignores case here, so folder names in any letter case match.
                // Numeric names also parse, even to values outside the enum.
                if (!Enum.TryParse(typeof(Platform), folderName, true, out var targetPlatform))
                {
                    continue;
                }

                var folderFiles = new List<IStorageFile>();

                await foreach (var folderItem in folder.GetItemsAsync().WithCancellation(ct))
                {
                    // Only files directly inside the folder are kept, and the extension test
                    // ignores case, so .HEX counts too.
                    if (folderItem is not IStorageFile folderFile ||
                        Path.GetExtension(folderFile.Name).ToLowerInvariant() != ".hex")
                    {
                        continue;
                    }

                    folderFiles.Add(folderFile);
                }

                // Sorted by name text in descending order, not by version. For example, v1.2.hex
                // comes before v1.10.hex because the character 2 sorts after 1.
                firmwareItems[(Platform)targetPlatform] =
                    folderFiles.OrderByDescending(x => x.Name).ToList();
            }

            MainThreadScheduler.Schedule(() =>
            {
                var selectionList = new List<UpdateSelectionModel>();

                // Device info is fetched again on the main thread, so devices that appeared during
                // the folder scan are listed too.
                foreach (var device in _driverService?.Driver.GetAllInfoForDevices()
                                                      .Where(x => x.Status is DeviceStatus.Bootloader
                                                                      or DeviceStatus.DeviceFound &&
                                                                  x.DeviceId.HasValue && IsValidProduct(x)) ??
                                       Array.Empty<IDeviceInfo>())
                {
                    var menuItems = new List<object>
                    {
                        new FirmwareUpdateMenuItem((int)device.DeviceId, "Browse...")
                    };

                    var hasSeparator = false;

                    // IsValidProduct already required a platform value defined in Platform, so
                    // this cast always has a value to convert.
                    var currentPlatform = (Platform)device.Platform;

                    if (firmwareItems.TryGetValue(currentPlatform, out var availableFirmwareItems))
                    {
                        foreach (var firmwareItem in availableFirmwareItems)
                        {
                            var filePath = firmwareItem.TryGetLocalPath();

                            if (String.IsNullOrWhiteSpace(filePath))
                            {
                                continue;
                            }

                            // The separator is added once, before the first file that has a local
                            // path. A device with no usable files shows only Browse.
                            if (!hasSeparator)
                            {
                                menuItems.Add(new FirmwareUpdateMenuSeparator());
                                hasSeparator = true;
                            }

                            // These entries carry their path, so MenuItemSelected uses it directly
                            // instead of opening a picker.
                            menuItems.Add(new FirmwareUpdateMenuItem(currentPlatform, device.DeviceId.Value,
                                Path.GetFileNameWithoutExtension(filePath), filePath));
                        }
                    }

                    selectionList.Add(new UpdateSelectionModel(device, menuItems));
                }

                DeviceCollection = new ObservableCollection<UpdateSelectionModel>(selectionList);

                DevicesUpdating = false;
            });
        });
    }

    /// <summary>
    /// Rebuilds the list only while no update and no rescan is in progress. Updates rescan when
    /// they complete.
    /// </summary>
    private void OnDeviceStatusChanged(DeviceEvent changedDevice)
    {
        if (IsUpdating || DevicesUpdating)
        {
            return;
        }

        // repopulate device menu list
        PopulateDeviceCollection();
    }

    /// <summary>
    /// Recovery needs the driver idle across all tabs: no DFU update, no standard update and no
    /// busy device. The DFU flag is set before the instructions dialog, so other tabs are blocked
    /// while it is open.
    /// </summary>
    private async Task DfuApplyUpdate()
    {
        if (_driverService is null || IsUpdating)
        {
            return;
        }

        if (_driverService.IsDfuUpdating() || _driverService.IsStandardUpdating() ||
            _driverService.AnyDeviceBusy())
        {
            ShowAlert.Handle(new AlertViewModel("USB Driver is Busy",
                "The USB driver is currently busy in another tab. The recovery update process requires the USB driver to be idle in order to begin.")).Subscribe();
            return;
        }

        _driverService.SetDfuUpdating(true);

        IsUpdating = true;
        UpdateInfoOpen = false;

        // Close is the default button. Closing yields None, which clears the DFU flag, rescans and
        // returns without changing the tab.
        var userConfirmation = await ShowAlert.Handle(
                                                   new AlertViewModel("Recovery Update",
                                                       "To place the device into DFU mode:\n\n" +
                                                       "1) Disconnect power from the device.\n" +
                                                       "2) Press and hold ENTER & TURTLE buttons.\n" +
                                                       "3) While holding the buttons, re-apply power to the device.\n\n" +
                                                       "Please make sure no other dfu devices are connected before continuing.")
                                                   {
                                                       CloseText = "Cancel",
                                                       PrimaryText = "OK",
                                                       DefaultButton = FAContentDialogButton.Close
                                                   });

        if (userConfirmation == FAContentDialogResult.None)
        {
            _driverService.SetDfuUpdating(false);

            PopulateDeviceCollection();

            IsUpdating = false;
            IsCancelling = false;

            return;
        }
        
        if (Tab is not null)
        {
            Tab.CanClose = false;
            Tab.Title = "Recovery Update...";
            Tab.Progress = 0;
            Tab.DisplayMode = TabDisplayMode.TitleAndProgress;
            Tab.ShowInfoBadge = false;
        }
        
        // Unlike the standard path, the file always comes from a picker and no device link is
        // involved.
        _updateDisposable = TaskPoolScheduler.ScheduleAsync(async (x, y) =>
        {
            var failedFileRead = false;

            string? filePath = null;
            
            try
            {
                if (_fileService is null)
                {
                    MainThreadScheduler.Schedule(() =>
                        ShowAlert.Handle(new AlertViewModel("File Service Error",
                            "File system access is not supported on this device.")).Subscribe());

                    throw new Exception("File system access is not supported on this device.");
                }

                var fileService = _fileService;

                var filePicker = new FilePickerOpenOptions
                {
                    AllowMultiple = false,
                    SuggestedStartLocation =
                        await fileService.TryGetFolderFromPathAsync(_fileService.AppFolderPath),
                    FileTypeFilter = new FilePickerFileType[]
                    {
                        new FilePickerFileType("Device Firmware")
                        {
                            Patterns = new[] { "*.hex" },
                            AppleUniformTypeIdentifiers = new[] { "public.data" },
                            MimeTypes = new[] { "application/octet-stream" }
                        }
                    },
                    Title = "Select Firmware Update File",
                };

                var files = await fileService.OpenFilePickerAsync(filePicker);

                if (files is null)
                {
                    throw new Exception("No firmware files selected.");
                }

                filePath = files.First().TryGetLocalPath();

                if (String.IsNullOrWhiteSpace(filePath))
                {
                    MainThreadScheduler.Schedule(() =>
                        ShowAlert.Handle(new AlertViewModel("Invalid Path",
                            "We were unable to obtain the local file path for the file specified.")).Subscribe());

                    throw new Exception("Invalid file path.");
                }
            }
            catch (Exception e)
            {
                ((IEnableLogger)this).Log().Error(e);
                // A failed or cancelled pick releases only the DFU flag and restores the idle tab.
                // No result dialog is opened.
                MainThreadScheduler.Schedule(() =>
                {
                    _driverService.SetDfuUpdating(false);

                    if (Tab is not null)
                    {
                        Tab.Title = "Firmware Update";
                        Tab.Progress = 0;
                        Tab.CanClose = true;
                        Tab.DisplayMode = TabDisplayMode.TitleOnly;
                        Tab.Icon = new FASymbolIconSource { Symbol = (FASymbol)FirmwareUpdateGlyph };
                        Tab.ShowInfoBadge = false;
                    }
                    IsCancelling = false;
                    IsUpdating = false;
                });

                return;
            }

            var reader = _driverService.Driver.DfuReader;
            DfuImageSet? hexFile = null;

            var success = true;

            // Same read test as the standard path. No platform or version checks follow in this
            // path.
            if (IUsbDriverService.FirmwareSpecs.Any(firmwareSpec => !reader.ReadFile(filePath, firmwareSpec.Value, ref hexFile) && hexFile is { IsValid: true }) is false ||
                hexFile is not { IsValid: true })
            {
                success = false;
                failedFileRead = true;
            }

            if (success)
            {
                var progress = new Progress<double>(r =>
                {
                    MainThreadScheduler.Schedule(() =>
                    {
                        var max = 100.0;

                        if (r > max)
                        {
                            r = max;
                        }

                        if (Tab is not null)
                        {
                            // don't allow any updated value that is less than the current progress
                            if (r <= Tab.Progress)
                            {
                                return;
                            }

                            Tab.Progress = r;
                            Tab.Title = $"[{r:F0}%] Recovery in progress...";
                        }

                        this.Log().Info($"Recovery Update Progress: {r:F0}%");
                    });
                });

                // All images except ImgBase start in the list; RecoveryBtl may be removed below.
                var imagesToFlash = hexFile.Images.Select(x => x.Spec.Type)
                                           .Where(x => x != DfuImageType.ImgBase)
                                           .ToList();
                
                // The programmer gets no link, and only its DfuRawRead and DfuRawProgram methods
                // are used here.
                var programmer = _driverService.Driver.GetProgrammer(null!);
                var dfuImage = hexFile.Find(DfuImageType.RecoveryBtl);
                // Becomes true whenever the file has a RecoveryBtl image, and the device read
                // below can only turn it off.
                var includeBootloader = false;

                if (dfuImage is not null)
                {
                    includeBootloader = true;

                    // read the recovery bootloader currently on the DFU device
                    foreach (var firmwareSpecList in IUsbDriverService.FirmwareSpecs)
                    {
                        try
                        {
                            // Specs are tried in turn until one reads cleanly. A result that is
                            // null, empty or holds any invalid image is skipped, and read
                            // exceptions are swallowed so the next spec is tried. If none
                            // succeeds, includeBootloader stays true.
                            var readResult = await programmer.DfuRawRead(firmwareSpecList.Value, y)
                                                             .ToTask();

                            if (readResult is null || !readResult.Any() || readResult.Any(image => image.IsValid is false))
                            {
                                continue;
                            }

                            // A clean read without a RecoveryBtl image ends the loop with the
                            // bootloader still included.
                            if (readResult.Any(image => image.Spec.Type == DfuImageType.RecoveryBtl))
                            {
                                this.Log().Info("Found recovery bootloader on device.");

                                var recImage =
                                    readResult.First(image => image.Spec.Type == DfuImageType.RecoveryBtl);
                                var isValid = recImage.IsValid;

                                this.Log()
                                    .Info(
                                        "Checking if the recovery bootloader should be updated...");

                                if (!isValid)
                                {
                                    this.Log()
                                        .Info(
                                            "Recovery bootloader on device is invalid and will be updated.");
                                    break;
                                }

                                var fileRecoveryVersion =
                                    FirmwareVersion.Parse(dfuImage.Header.FirmwareVersion, true);
                                var deviceRecoveryVersion =
                                    FirmwareVersion.Parse(recImage.Header.FirmwareVersion, true);

                                // Same strict comparison as the standard path: only a newer file
                                // version keeps the bootloader, while an equal or older one drops
                                // it.
                                if (fileRecoveryVersion > deviceRecoveryVersion)
                                {
                                    this.Log()
                                        .Info(
                                            $"Firmware file recovery bootloader version is larger than the device current recovery bootloader version. File: {fileRecoveryVersion} | Device: {deviceRecoveryVersion}");
                                    this.Log().Info("Including recovery bootloader update.");
                                }
                                else
                                {
                                    this.Log().Info("No recovery bootloader update required.");
                                    includeBootloader = false;
                                }

                                break;
                            }

                            this.Log().Info("No recovery bootloader found on device.");
                            break;
                        }
                        catch (Exception)
                        {
                            // ignore read errors
                        }
                    }
                }

                // Without the bootloader update, RecoveryBtl leaves the flash list. With it, the
                // user must confirm, and Cancel (None) fails the run.
                if (includeBootloader is false &&
                    imagesToFlash.Contains(DfuImageType.RecoveryBtl))
                {
                    imagesToFlash.Remove(DfuImageType.RecoveryBtl);
                }
                else if (includeBootloader &&
                         imagesToFlash.Contains(DfuImageType.RecoveryBtl))
                {
                    var confirmationResult = await ShowAlert.Handle(
                                                                 new AlertViewModel(
                                                                     "Recovery Bootloader Update Required",
                                                                     "The recovery bootloader will be updated. This will overwrite the existing recovery bootloader on the device. The device may become unusable if the recovery bootloader update fails, are you sure you want to continue with the update?")
                                                                 {
                                                                     CloseText = "Cancel",
                                                                     PrimaryText = "Continue"
                                                                 })
                                                             .ObserveOn(MainThreadScheduler);

                    if (confirmationResult == FAContentDialogResult.None)
                    {
                        success = false;
                    }
                }

                // A cancellation requested during the read or the dialog skips programming.
                if (success && y.IsCancellationRequested is false)
                {
                    try
                    {
                        // As in the standard path, a true result or an exception counts as
                        // failure.
                        var programmerResult = await programmer
                                                     .DfuRawProgram(hexFile, imagesToFlash, progress, y)
                                                     .ToTask();

                        if (programmerResult)
                        {
                            success = false;
                        }
                    }
                    catch (Exception e)
                    {
                        this.Log().Error(e);
                        success = false;
                    }
                }
            }

            var finalResult = success && y.IsCancellationRequested is false;

            // Mirrors the standard completion handler but clears only the DFU flag, then rescans
            // devices.
            MainThreadScheduler.Schedule(() =>
            {
                if (finalResult is false)
                {
                    if (Tab is not null)
                    {
                        Tab.CanClose = true;
                        Tab.Title = "Recovery Failed";
                        Tab.Progress = 0;
                        Tab.DisplayMode = TabDisplayMode.TitleOnly;
                        Tab.ShowInfoBadge = true;
                        Tab.SetInfoBadge(InfoBadgeKind.CriticalIcon);
                    }

                    UpdateInfoTitle = "Recovery Failed";
                    // failedFileRead is set only after a path was chosen, so filePath is not null
                    // in that message.
                    UpdateInfoMessage = failedFileRead ? $"Something went wrong when trying to read the hex file {Path.GetFileNameWithoutExtension(filePath)}." : "Failed to complete the recovery process, please make sure only one device in DFU mode is connected.";
                }
                else
                {
                    if (Tab is not null)
                    {
                        Tab.CanClose = true;
                        Tab.Title = "Recovery Successful";
                        Tab.Progress = 0;
                        Tab.DisplayMode = TabDisplayMode.TitleOnly;
                        Tab.ShowInfoBadge = true;
                        Tab.SetInfoBadge(InfoBadgeKind.SuccessIcon);
                    }

                    UpdateInfoTitle = "Recovery Successful";
                    UpdateInfoMessage =
                        "Successfully completed the recovery for the DFU device. The device should now no longer be in DFU mode.";
                }

                UpdateSucceeded = finalResult;
                UpdateInfoOpen = true;

                _driverService.SetDfuUpdating(false);

                PopulateDeviceCollection();

                IsCancelling = false;
                IsUpdating = false;
            });
        });
    }

    /// <summary>
    /// Shows the Firmware folder under the working directory in the system file manager and waits
    /// for the launched process to exit. Linux first asks the freedesktop FileManager1 D-Bus
    /// service, and other systems open the parent directory.
    /// </summary>
    private async Task DfuOpenInArchive()
    {
        var firmwarePath = Path.Combine(Directory.GetCurrentDirectory(), "Firmware");
        var firmwareFolder = await _fileService.TryGetFolderFromPathAsync(firmwarePath);

        var folderPath = firmwareFolder.TryGetLocalPath();

        if (OperatingSystem.IsWindows())
        {
            using var fileOpener = new Process();
            fileOpener.StartInfo.FileName = "explorer";
            // /select opens the parent folder with Firmware highlighted; the path is quoted so
            // spaces survive.
            fileOpener.StartInfo.Arguments = $"/select, \"{folderPath}\"";
            fileOpener.Start();

            await fileOpener.WaitForExitAsync();
        }
        else if (OperatingSystem.IsMacOS())
        {
            using var fileOpener = new Process();
            fileOpener.StartInfo.FileName = "open";
            // -R reveals the folder in Finder instead of opening it.
            fileOpener.StartInfo.Arguments = $"-R \"{folderPath}\"";
            fileOpener.StartInfo.UseShellExecute = false;
            fileOpener.Start();

            await fileOpener.WaitForExitAsync();
        }
        else if (OperatingSystem.IsLinux())
        {
            using var fileOpener = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = "dbus-send",
                    Arguments =
                        $"--print-reply --dest=org.freedesktop.FileManager1 /org/freedesktop/FileManager1 org.freedesktop.FileManager1.ShowItems array:string:\"file://{folderPath}\" string:\"\"",
                    UseShellExecute = true
                }
            };

            fileOpener.Start();

            await fileOpener.WaitForExitAsync();

            // A zero exit code means the D-Bus call succeeded, so the fallback is skipped.
            if (fileOpener.ExitCode == 0)
            {
                return;
            }

            using var folderOpener = new Process();
            // Path.GetDirectoryName gives the parent of Firmware, the working directory, which the
            // shell opens with its default handler.
            folderOpener.StartInfo.FileName = Path.GetDirectoryName(folderPath);
            folderOpener.StartInfo.UseShellExecute = true;
            folderOpener.Start();

            await folderOpener.WaitForExitAsync();
        }
        else
        {
            using var folderOpener = new Process();
            folderOpener.StartInfo.FileName = Path.GetDirectoryName(folderPath);
            folderOpener.StartInfo.UseShellExecute = true;
            folderOpener.Start();

            await folderOpener.WaitForExitAsync();
        }
    }

    /// <summary>
    /// Disposing the scheduled work signals its CancellationToken. The running update checks that
    /// token when it computes its final result, so a run that reaches completion reports failure
    /// and clears IsCancelling. If no update has started, _updateDisposable is null and only the
    /// flag is set.
    /// </summary>
    private void DoCancel()
    {
        IsCancelling = true;
        _updateDisposable?.Dispose();
    }
}
