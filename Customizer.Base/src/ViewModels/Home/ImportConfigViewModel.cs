/*
 * Lists connected devices that can be read and, when the user picks one, reads that device's
 * stored configuration into a fresh product model on the task pool, then routes to the editor with
 * that model. Selecting a device marks it busy, sets IsImporting and schedules one async job. The
 * job checks the device's product, platform and firmware version, prepares the device and reads
 * parameter ids in comma-joined batches. It then hands its result back to the main-thread
 * scheduler, which updates the tab and clears the busy flag and IsImporting. Device list refreshes
 * that arrive during a read are parked in _updateCollection and applied after the job ends, and
 * cancelling disposes the job handle, which the read loop sees through its cancellation token.
 */
#region

using Avalonia.Threading;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using Unit = System.Reactive.Unit;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using customizerDriversLib.Entry;
using customizerDriversLib.Entry.Commands;
using customizerDriversLib.Protocol.Responses.Errors;
using BeldaVan;
using customizerDriversLib.Entry.Commands.Ascii;
using FluentAvalonia.UI.Controls;
using Customizer.Helpers;
using Customizer.Interfaces;
using Customizer.ViewModels.Control;
using Generated;

#endregion

namespace Customizer.ViewModels.Home;

/// <summary>
/// View model routed under the name "Read"; its tab shows the idle, reading, failed and successful
/// states through its title, progress, display mode and info badge.
/// </summary>
public sealed class ImportConfigViewModel : RoutingViewModelBase
{
    #region Fields

    /// <summary>
    /// Resolved once from the Splat locator and may be null; ProductSelected returns early in that
    /// case, while UpdateDeviceList assumes it is present.
    /// </summary>
    private readonly IUsbDriverService? _driverService;
    /// <summary>
    /// Handle for the running read job; disposing it cancels the job's token, which is how
    /// CancelImport stops the bundle loop. Before any read it holds the CompositeDisposable created
    /// on activation.
    /// </summary>
    private IDisposable? _importDisposable;
    /// <summary>
    /// Set when a device list refresh arrived during a read; the main-thread completion block
    /// checks it, resets it and applies _updateCollection.
    /// </summary>
    private bool updateDevices;
    /// <summary>
    /// Copy of the latest filtered device list, captured while IsImporting was true; it is only
    /// read by the completion block when updateDevices is set.
    /// </summary>
    private List<ImportSelectionModel>? _updateCollection;

    #endregion

    /// <summary>
    /// routerContract goes to the base and is later reused as Contract when routing to the editor.
    /// </summary>
    public ImportConfigViewModel(string routerContract, IScheduler? mainThreadScheduler = null, IScheduler? taskPoolScheduler = null)
        : base("Read", routerContract, mainThreadScheduler, taskPoolScheduler)
    {
        _driverService = Locator.Current.GetService<IUsbDriverService>();

        // The tab is put into its idle look only when a tab exists and no read is running; the
        // completion block rewrites these same tab fields after a read.
        if (Tab != null && !IsImporting)
        {
            Tab.Title = "Read Configuration";
            Tab.Progress = 0.0;
            Tab.CanClose = true;
            Tab.DisplayMode = TabDisplayMode.TitleOnly;
            Tab.Icon = new FASymbolIconSource { Symbol = FASymbol.Read };
            Tab.ShowInfoBadge = false;
        }

        // Commands and subscriptions are rebuilt on each activation, and the event subscription
        // and the initial import handle are tied to that activation's disposables.
        this.WhenActivated(disposables =>
        {
            // Leaving the page is blocked while a read runs; the device busy flag is cleared only
            // by the read's completion block.
            BackCommand = ReactiveCommand.CreateFromObservable(() => HostScreen.Router.NavigateBack.Execute(),
                this.WhenAnyValue(x => x.IsImporting, importing => !importing))!;

            // Cancel can fire only once per read: CancelImport sets IsCancelling, which disables
            // it until the completion block resets the flag.
            CancelCommand = ReactiveCommand.Create(CancelImport,
                this.WhenAnyValue(x => x.IsImporting, x => x.IsCancelling, (importing, cancelling) => importing && !cancelling));

            // UI Updated check for devices.
            SubscribeToUiUpdatedEvents<DeviceEvent>(EventAggregatorHelper.UiUpdatedEventName, UpdateDeviceList)
                .DisposeWith(disposables);

            // Initial Device Discovery
            UpdateDeviceList(default!);

            // Setup Disposable for Import
            _importDisposable = new CompositeDisposable()
                .DisposeWith(disposables);
        });
    }

    /// <summary>
    /// Rebuilds the selectable device list from the driver; the event argument is never read, so
    /// the first call passes default. It keeps devices whose status is Ready or InUse, that report
    /// a DeviceId and a Product, and whose Product number is defined in ProductId. During a read
    /// the list is set aside instead of replacing DeviceCollection, so the list the user picked
    /// from stays in place until the read ends.
    /// </summary>
    private void UpdateDeviceList(DeviceEvent deviceEvent)
    {
        DevicesUpdating = true;
        
        // The Where/Select chain is lazy; the ImportSelectionModel instances are created only when
        // it is copied into _updateCollection or into the new ObservableCollection below.
        var updateCollection = _driverService!.Driver.GetAllInfoForDevices()
            .Where(x => x.Status is DeviceStatus.Ready or DeviceStatus.InUse && x.DeviceId != null && x.Product != null && Enum.IsDefined(typeof(ProductId), (int)x.Product))
            .Select(x => new ImportSelectionModel(x));

        if (IsImporting)
        {
            // Copies the filtered models into a List now, so the completion block later sees the
            // devices as they were at this refresh.
            _updateCollection = [ ..updateCollection ];
            updateDevices = true;
            DevicesUpdating = false;
            return;
        }

        // Setting DeviceCollection to a new instance is reported by the [Reactive] property as one
        // change to bound views.
        DeviceCollection = new ObservableCollection<ImportSelectionModel>(updateCollection);
        DevicesUpdating = false;
    }

    /// <summary>
    /// True from the moment ProductSelected accepts a device until the main-thread completion
    /// block; it disables Back, enables Cancel, blocks new selections and diverts device list
    /// refreshes.
    /// </summary>
    [Reactive]
    public bool IsImporting { get; private set; }
    
    [Reactive]
    public ObservableCollection<ImportSelectionModel> DeviceCollection { get; private set; }

    /// <summary>
    /// True while UpdateDeviceList builds the list; if it is set when a read finishes, the
    /// completion block does not apply the parked list.
    /// </summary>
    [Reactive]
    public bool DevicesUpdating { get; private set; }

    /// <summary>
    /// Title and message of the failure panel; both are written only when a read ends without
    /// importing.
    /// </summary>
    [Reactive]
    public string ImportInfoTitle { get; private set; }

    [Reactive]
    public string ImportInfoMessage { get; private set; }

    /// <summary>
    /// Holds configImported from the most recent read.
    /// </summary>
    [Reactive]
    public bool ImportSucceeded { get; private set; }

    /// <summary>
    /// Opened when a read fails and closed when a new read starts.
    /// </summary>
    [Reactive]
    public bool ImportInfoOpen { get; private set; }

    
    public ReactiveCommand<Unit, IRoutableViewModel> BackCommand { get; private set; } = default!;
    
    public ReactiveCommand<Unit, Unit> CancelCommand { get; private set; } = default!;

    /// <summary>
    /// Private flag read only by CancelCommand's can-execute; the completion block resets it to
    /// false.
    /// </summary>
    [Reactive]
    private bool IsCancelling { get; set; }


    /// <summary>
    /// Starts a read only if the driver service exists, no read is running here, the device has an
    /// id, no recovery update runs elsewhere and no other tab holds the device; the last two cases
    /// show an alert first. On acceptance it claims the device, sets IsImporting, hides the info
    /// panel and switches the tab to title-and-progress before scheduling the background job.
    /// </summary>
    public void ProductSelected(ImportSelectionModel selectionModel)
    {
        if (_driverService == null)
            return;

        if (IsImporting)
            return;

        if (!selectionModel.Device.DeviceId.HasValue)
            return;
        
        if (_driverService.IsDfuUpdating())
        {
            // The interaction only runs once subscribed, so Subscribe is needed for the alert to
            // appear.
            ShowAlert.Handle(new AlertViewModel("Recovery in Progress",
                    "A recovery update is currently in progress in another tab. Please wait for the recovery update to complete."))
                .Subscribe();
            return;
        }
        if (_driverService.IsDeviceBusy(selectionModel.Device.DeviceId.Value))
        {
            ShowAlert.Handle(new AlertViewModel("Device Busy",
                    $"The device:\n{selectionModel.Header}\nis currently occupied by another tab."))
                .Subscribe();
            return;
        }
        
        // The device is claimed before the job is scheduled, so another tab that checks
        // IsDeviceBusy is refused; the completion block releases it.
        _driverService.SetDeviceBusy((int)selectionModel.Device.DeviceId.Value, true);
        IsImporting = true;
        ImportInfoOpen = false;

        if (Tab != null)
        {
            Tab.CanClose = false;
            Tab.Title = $"Reading {selectionModel.Header}...";
            Tab.Progress = 0.0;
            Tab.DisplayMode = TabDisplayMode.TitleAndProgress;
            Tab.ShowInfoBadge = false;
        }
        
        // ScheduleAsync runs the job on the task pool and passes a token (y) tied to the returned
        // handle, so CancelImport disposing _importDisposable makes y report cancellation. The job
        // ends by scheduling its UI work back on the main thread.
        _importDisposable = Scheduler.ScheduleAsync(TaskPoolScheduler, async (x, y) =>
        {
            var error = string.Empty;
            Product? product = null;
            ProductId? targetProductId = null;
            Platform? targetPlatformId = null;
            FirmwareVersion? targetVersion = null;
            // success starts true, and each failed check below sets it false and overwrites error,
            // so the last failure's message is the one reported; for example, missing product and
            // platform ids give the platform message.
            var success = true;

            try
            {

            // The Product number is checked against ProductId again before the cast; a null or
            // undefined value leaves targetProductId null.
            if (selectionModel.Device.Product != null && Enum.IsDefined(typeof(ProductId), (int)selectionModel.Device.Product))
            {
                targetProductId = (ProductId)selectionModel.Device.Product;
            }
            
            if (targetProductId == null)
            {
                success = false;
                error = "Failed to determine the target product id.";
            }
            
            // Same rule for the platform: a null or undefined Platform value leaves
            // targetPlatformId null.
            if (selectionModel.Device.Platform != null && Enum.IsDefined(typeof(Platform), (int)selectionModel.Device.Platform))
            {
                targetPlatformId = (Platform)selectionModel.Device.Platform;
            }

            if (targetPlatformId == null)
            {
                success = false;
                error = "Failed to determine the target platform id.";
            }
            
            if (success)
            {
                // A supported device needs a product entry that matches both the product id and
                // the platform; a product id known only under another platform is rejected.
                var prods = Factory.GetProducts().ToList();

                if (prods.Any(prod => prod.Id == targetProductId && prod.Platform == targetPlatformId))
                {
                    var prod = prods.First(prod => prod.Id == targetProductId && prod.Platform == targetPlatformId);

                    // The device's version string is parsed, with a missing string treated as
                    // empty, and must equal one of the product's AvailableVersions; a parse
                    // failure and an unlisted version both give the unsupported-firmware message.
                    if (FirmwareVersion.TryParse(selectionModel.Device.FirmwareVersion.Value ?? string.Empty, true, out var parsedVersion)
                        && prod.AvailableVersions.Any(ver => ver == parsedVersion))
                    {
                        targetVersion = parsedVersion;
                    }
                    else
                    {
                        success = false;
                        error = "The device firmware version is not supported. " +
                                "Please check for updates in the application, as there may be an update available that adds support for it.";
                    }
                }
                else
                {
                    success = false;
                    error = "The target device is not supported.";
                }
            }
            
            // Find the Original Product
            product = null;
              
            if (success)
            {
                // Builds a fresh model for the matched platform and product, pins it to the
                // device's version and loads defaults, so any value skipped during the read keeps
                // its default.
                product = Factory.CreateProductInstance(targetPlatformId.Value, targetProductId.Value);
              
                if (!product.TrySetCurrentVersion(targetVersion))
                {
                    success = false;
                    product = null;
                    error = $"Could not initialize a new product instance with the target version: {targetVersion}.";
                }
                else
                {
                    product.LoadDefaults();
                }
            }
            
            if (success && product != null)
            {
                // EnterCborAsciiCmd is sent before any read; any error other than NoError stops
                // the import, and the result text is logged only when there was no error.
                var enterCborCmd = new EnterCborAsciiCmd();
                var enterCborResponse = await _driverService.Driver.ExecuteCommand(selectionModel.Device.DeviceId.Value, 8646,
                    8646, enterCborCmd);
                    
                if (enterCborResponse.Error != ResponseError.NoError)
                {
                    success = false;
                    error = $"Could not properly initialize the target device for reading the configuration. Error: {enterCborResponse.Error.ToString()}.";
                }
                
                this.Log().Info($"enter (DIAG:CBOR) response: cmd={enterCborResponse.CmdId}, error={enterCborResponse.Error}, result={(enterCborResponse.Error == ResponseError.NoError ? enterCborResponse.Result.ToString() : "n/a")}");
            }
            
            // Set Config Save Pending
            if (success && product != null)
            {
                // If the model has a CONFIG_ACTIVE parameter, a command setting it with v 1 is
                // sent; its response is not checked, and the command with v 0 after the job
                // reverses it.
                if (product.TryGetParameterByKey("CONFIG_ACTIVE", out var parameter))
                {
                    var paramId = parameter.Id;
                    var setActiveData = $"{{\"id\":{paramId},\"v\":1,\"t\":65535,\"p\":3}}";
                    var setPendingCmd = CmdFactory.FromJson($"{{\"cmd\":16,\"data\":[{setActiveData}]}}");
                    await _driverService.Driver.ExecuteCommand(selectionModel.Device.DeviceId.Value, 8646, 8646, setPendingCmd);
                }
            }

            // Config Read Operation
            if (success && product != null)
            {
                // View Model Wide Jobs
                var maxBundles = 10;

                // Only non-runtime parameters of the pinned version are read. GetParameterBatches
                // groups their ids, with maxBundles as its first argument, and each group becomes
                // one comma-separated string per device request.
                var parameters = product.Versions[product.CurrentVersion!].Parameters.Where(parameter => !parameter.IsRuntime).ToList();
                var paramBatches = IUsbDriverService.GetParameterBatches(maxBundles, parameters);
                var paramList = paramBatches.Select(idList => string.Join(",", idList)).ToList();


                var totalBundles = paramList.Count;
                var currentBundle = 0;

                // paramList can grow during the loop, so totalBundles is refreshed after each
                // split; the loop ends on cancellation, on the first unrecoverable failure or
                // after the last entry.
                while ((currentBundle < totalBundles) && !y.IsCancellationRequested && success)
                {
                    var currParamData = paramList[currentBundle];
                    var cmd = CmdFactory.FromJson($"{{\"cmd\": 0, \"ids\": [{currParamData}]}}");
                    var response = await _driverService.Driver.ExecuteCommand(selectionModel.Device.DeviceId.Value, 8646,
                        8646, cmd);

                    if (response.Error != ResponseError.NoError)
                    {
                        this.Log().Info($"Import IDs ({currParamData}): cmd={response.CmdId}, error={response.Error}, result={(response.Error == ResponseError.NoError ? response.Result.ToString() : "n/a")}");

                        // If we failed we should attempt to split the search and continue.
                        var splitIds = currParamData.Split(",", StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

                        // A failed entry holding several ids is replaced in place by its single
                        // ids and retried without advancing currentBundle. For example, entry
                        // "4,9,12" at index 2 becomes entries "4", "9" and "12" at indexes 2 to 4,
                        // and totalBundles grows by 2. Only a failed single-id request ends the
                        // read.
                        if (splitIds.Length > 1)
                        {
                            paramList.RemoveAt(currentBundle);
                            paramList.InsertRange(currentBundle, splitIds);
                            totalBundles = paramList.Count;
                            continue;
                        }
                        
                        // We can't continue after a failed device read.
                        success = false;
                        error = $"Failed to read setting id: {splitIds[0]}. Error: {response.Error}.";
                    }
                    else
                    {
                        // Device to Middleware Transfer
                        var jsonResponse = System.Text.Json.JsonDocument.Parse(response.Result);
                        // If the parsed result has no "data" property, the bundle counts as read
                        // with no values; otherwise each element must carry "id" and "data", and
                        // the id is looked up in the pinned version's parameters.
                        var root = jsonResponse.RootElement;

                        if (root.TryGetProperty("data", out var data))
                        {
                            var dataArr = data.EnumerateArray();

                            foreach (var item in dataArr)
                            {
                                var idProp = item.GetProperty("id");
                                var id = idProp.GetInt32();
                                var dataProp = item.GetProperty("data");

                                var parameter = product.Versions[product.CurrentVersion!].Parameters.First(param => param.Id == id);

                                // Int data must fit a uint and Float data a double. A value of the
                                // wrong kind, or one that fails ValidateRaw, is logged and
                                // skipped, so the parameter keeps its default and the import goes
                                // on.
                                if (parameter.Type is ParameterType.Int or ParameterType.Float)
                                {
                                    if (parameter.Type == ParameterType.Int)
                                    {
                                        if (!dataProp.TryGetUInt32(out var val))
                                        {
                                            this.Log().Warn($"Failed reading setting id {id}. Expected a uint value.");
                                            continue;
                                        }
                                        
                                        if (parameter.ValidateRaw(product.Versions[product.CurrentVersion!], val, out double newValue))
                                        {
                                            parameter.ValueScaled = newValue;
                                        }
                                        else
                                        {
                                            this.Log().Warn($"Failed reading setting id {id}. Validation failed when trying to ensure the value is valid.");
                                        }
                                    }
                                    else if (parameter.Type == ParameterType.Float)
                                    {
                                        if (!dataProp.TryGetDouble(out var val))
                                        {
                                            this.Log().Warn($"Failed reading setting id {id}. Expected a float value.");
                                            continue;
                                        }
                                        
                                        if (parameter.ValidateRaw(product.Versions[product.CurrentVersion!], val, out double newValue))
                                        {
                                            parameter.ValueScaled = newValue;
                                        }
                                        else
                                        {
                                            this.Log().Warn($"Failed reading setting id {id}. Validation failed when trying to ensure the value is valid.");
                                        }
                                    }
                                    
                                    continue;
                                }

                                // We're going to operate as a string value or need to parse it into CBOR or string.
                                var rawStrValue = string.Empty;
                                var rawValue = string.Empty;

                                // Every non-numeric parameter must come back as a JSON string; any
                                // other kind is logged and skipped.
                                if (dataProp.ValueKind == System.Text.Json.JsonValueKind.String)
                                {
                                    rawStrValue = dataProp.GetString() ?? string.Empty;
                                }
                                else
                                {
                                    this.Log().Warn($"Failed reading setting id {id}. Expected a string value.");
                                    continue;
                                }
                                
                                this.Log().Info($"Import ID ({id}): {rawStrValue}");
                                
                                // CBOR values arrive as hex, so the byte count is half the string
                                // length and must not exceed MaxSize; for example, a 10-character
                                // string is 5 bytes and is skipped when MaxSize is 4. Non-empty
                                // hex is converted to JSON, while an empty string stays empty and
                                // still goes through validation.
                                if (parameter.IsCbor)
                                {
                                    // Each CBOR data string character is two characters in the string of hex characters.
                                    var paramMaxSize = parameter.MaxSize;

                                    if ((rawStrValue.Length / 2) > paramMaxSize)
                                    {
                                        this.Log().Warn($"Failed reading setting id {id}. Value exceeds the maximum size for this setting.");
                                        continue;
                                    }
                                    
                                    if (!string.IsNullOrWhiteSpace(rawStrValue))
                                    {
                                        try
                                        {
                                            rawValue = rawStrValue.ConvertCborToJson();
                                        }
                                        catch (Exception ex)
                                        {
                                            this.Log().Warn($"Failed reading setting id {id}. An exception occurred when trying to parse the CBOR data. Exception Message: {ex.Message}");
                                            continue;
                                        }
                                    }
                                }
                                else
                                {
                                    rawValue = rawStrValue;
                                }
                                
                                // A value that fails validation is logged and skipped, so the
                                // event step below only sees validated payloads.
                                if (parameter.ValidateRaw(product.Versions[product.CurrentVersion!], rawValue, out var eventPayload))
                                {
                                    parameter.ValueScaled = eventPayload;
                                }
                                else
                                {
                                    this.Log().Warn($"Failed reading setting id {id}. Validation failed when trying to ensure the value is valid.");
                                    continue;
                                }
                                
                                // The validated payload is loaded into the event whose Key equals
                                // the parameter's Key, and each property is checked again. String
                                // properties pass through ValidateActionEdit and then
                                // ValidateConditionalExpression, and a property that then fails
                                // ValidateRawDynamic falls back to its default. The re-serialized
                                // event then replaces the payload stored just above.
                                if (parameter.Type == ParameterType.Event)
                                {
                                    // Setup the object encoding.
                                    var @event = product.Versions[product.CurrentVersion!].Events.First(ev => ev.Key == parameter.Key);
                                    
                                    // Parse into Payload Dictionary.
                                    @event.SetJsonValue(eventPayload);
                                    
                                    // Update Default Values
                                    foreach (var prop in @event.Properties)
                                    {
                                        dynamic? propValue = prop.ValueRaw;

                                        if (prop.Type == ParameterType.String)
                                        {
                                            propValue = prop.ValidateActionEdit(product, product.CurrentVersion!, (string)propValue!);
                                            propValue = prop.ValidateConditionalExpression(product.Versions[product.CurrentVersion!], (string)propValue!);
                                        }

                                        if (prop.ValidateRawDynamic(product.Versions[product.CurrentVersion!], propValue, out dynamic? newValue))
                                        {
                                            prop.ValueScaled = newValue;
                                        }
                                        else
                                        {
                                            prop.SetDefault();    
                                        }
                                    }
                                    
                                    // Parse into string encoded object for File Persistence.
                                    var newEventPayload = @event.GetJsonValue();
                                    parameter.ValueScaled = newEventPayload;
                                }
                            }
                        }
                    }

                    var progressBundle = currentBundle;
                    // Progress is the share of entries finished before this one, because
                    // currentBundle is incremented afterwards; with 4 entries the tab shows 0, 25,
                    // 50 and 75 percent. A split that grows totalBundles can make the value drop,
                    // and the clamp caps it at 100.
                    var progressDouble = (progressBundle / (double)totalBundles) * 100;

                    if (progressDouble > 100)
                    {
                        progressDouble = 100;
                    }

                    // Captures this pass's progressDouble and is posted to the main-thread
                    // scheduler, so the tab's progress and title are set on the main thread rather
                    // than on the task pool.
                    void UpdateImportProgress()
                    {
                        if (Tab != null)
                        {
                            Tab.Progress = progressDouble;
                            Tab.Title = $"[{progressDouble:F1}%] Reading {selectionModel.Header}";
                        }
                    }

                    Scheduler.Schedule(MainThreadScheduler, UpdateImportProgress);
                    
                    // We always increment this no matter the device response.
                    currentBundle++;
                }
            }
            
            }
            catch (Exception ex)
            {
                // Any exception from the steps above, such as a device command or JSON parsing,
                // becomes an ordinary failure carrying its message, so the clean-up and completion
                // steps below still run.
                success = false;
                error = $"An unexpected error occurred while reading the configuration: {ex.Message}";
                this.Log().Warn($"Import failed with an exception. Exception Message: {ex.Message}");
            }

            // A read counts as imported only when it was not cancelled and no step failed; a
            // cancellation that arrives after the last bundle still counts as a failure. The
            // cancellation text is appended after any existing error.
            var configImported = !(y.IsCancellationRequested) && success;

            if (y.IsCancellationRequested)
            {
                if (!string.IsNullOrWhiteSpace(error))
                {
                    error = $"{error} The operation was cancelled.";
                }
                else
                {
                    error = "The operation was cancelled.";
                }
            }

            // The clear command is sent whenever a product model exists, which is only after its
            // version was pinned, including after failure or cancellation; an exception here only
            // logs a warning, so the completion block is still scheduled.
            if (product != null && product.TryGetParameterByKey("CONFIG_ACTIVE", out var configActiveParameter))
            {
                var paramId = configActiveParameter.Id;
                // v=0 to make sure the config is not pending
                var setActiveData = $"{{\"id\":{paramId},\"v\":0,\"t\":0,\"p\":3}}";
                var setClearPendingCmd = CmdFactory.FromJson($"{{\"cmd\":16,\"data\":[{setActiveData}]}}");
                try
                {
                    await _driverService.Driver.ExecuteCommand(selectionModel.Device.DeviceId.Value, 8646, 8646, setClearPendingCmd);
                }
                catch (Exception ex)
                {
                    this.Log().Warn($"Failed to clear the pending configuration state. Exception Message: {ex.Message}");
                }
            }
            
            
            // Return us back on the main thread to process the results of the job in the UI.
            Scheduler.Schedule(MainThreadScheduler, () =>
            {
                // Prepare UI
                if (!configImported)
                {
                    // On failure the tab can be closed again, gets an attention badge, and the
                    // message joins the device header with the error text when there is any.
                    if (Tab != null)
                    {
                        Tab.CanClose = true;
                        Tab.Title = "Read Failed";
                        Tab.Progress = 0.0;
                        Tab.DisplayMode = TabDisplayMode.TitleOnly;
                        Tab.ShowInfoBadge = true;
                        Tab.SetInfoBadge(InfoBadgeKind.Attention);
                    }

                    ImportInfoTitle = "Read Failed";
                    ImportInfoMessage = $"Failed to read the configuration from device: {selectionModel.Header}." +
                                        $"{(string.IsNullOrWhiteSpace(error) ? "" : $" {error}")}";
                }
                else
                {
                    // On success the tab stays non-closable and shows the product id and version
                    // while the route moves to the editor.
                    if (Tab != null)
                    {
                        Tab.CanClose = false;
                        Tab.Title = "Read Successful";
                        Tab.Description = $"{product.Id} | v{targetVersion}";
                        Tab.Progress = 0.0;
                        Tab.DisplayMode = TabDisplayMode.TitleAndDescription;
                        Tab.ShowInfoBadge = true;
                        Tab.SetInfoBadge(InfoBadgeKind.Success);
                    }
                }

                // These resets happen in both outcomes: the info panel opens only on failure, the
                // device is released, and IsCancelling and IsImporting are cleared so the commands
                // and device selection work again.
                ImportSucceeded = configImported;
                ImportInfoOpen = !configImported;
                _driverService.SetDeviceBusy((int)selectionModel.Device.DeviceId, false);
                IsCancelling = false;
                IsImporting = false;

                // Process update to the device list score if we skipped the master device update because we were importing.
                if (updateDevices)
                {
                    // The flag is cleared either way, but the parked list is applied only if no
                    // refresh is running at that moment.
                    updateDevices = false;
                    
                    if (!DevicesUpdating)
                    {
                        DeviceCollection = new ObservableCollection<ImportSelectionModel>(_updateCollection);
                    }
                }
                
                // Editor
                if (configImported)
                {
                            // The editor receives the populated product model and the same router
                            // contract this view model was created with.
                            HostScreen.Router
                                .Navigate!.Execute(new EditConfigViewModel(product, Contract))!.Log(this,
                                    $"Route to Edit for id: {Contract}")
                                .Subscribe();
                }
            });
        });
    }

    /// <summary>
    /// Sets IsCancelling first so CancelCommand is disabled at once, then disposes the job handle.
    /// The job checks its token only at the loop condition and afterwards, so a device request
    /// already in flight is not interrupted and the clean-up and completion steps still follow.
    /// </summary>
    private void CancelImport()
    {
        IsCancelling = true;
        _importDisposable?.Dispose();
    }
}
