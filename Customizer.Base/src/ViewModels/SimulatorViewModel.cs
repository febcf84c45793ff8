/*
 * Hosts the simulator screen: it lists attached USB devices, builds a product model for the chosen
 * one, and lets the user switch live simulation on and off. Choosing a device runs
 * SetupSelectedDevice off the main thread and publishes the resulting Product through a replaying
 * subject. Starting simulation marks the device busy, opens a link and publishes it through a
 * second replaying subject. The four child view models share both subjects. While a link is live,
 * a panel-state polling message registered with the simulator service reads one parameter every
 * 100 ms and writes it to the shared data store, which this class mirrors back into its own
 * properties.
 */
using Avalonia;
using Customizer.Interfaces;
using Customizer.Models;
using Customizer.Services;
using Customizer.ViewModels.Control;
using Customizer.ViewModels.Home;
using Customizer.ViewModels.Simulator;
using Customizer.Views.Simulator;
using BeldaVan;
using customizerDriversLib.Entry;
using customizerDriversLib.Entry.Commands;
using customizerDriversLib.Entry.DeviceConnect;
using FluentAvalonia.UI.Controls;
using Generated;
using LiveChartsCore;
using LiveChartsCore.Measure;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Painting;
using LiveChartsCore.SkiaSharpView.Painting.Effects;
using Microsoft.CSharp.RuntimeBinder;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Reactive;
using Unit = System.Reactive.Unit;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text.Json;
using System.Threading.Tasks;

using Avalonia.Media;
using static System.Net.WebRequestMethods;
using DynamicData;
using Avalonia.Platform;
using System.Threading;
using SkiaSharp;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Svg.Skia;

namespace Customizer.ViewModels
{
    public sealed class SimulatorViewModel : ViewModelBase
    {
        /// <summary>
        /// Serves as the polling message's key in the simulator service and as the parameter name
        /// looked up in the Product, so both must stay in step.
        /// </summary>
        const string PanelStateKey = "AUTO_START_STATE_MACHINE";

        /// <summary>
        /// Built without a buffer size, so the subject replays every past value to child view
        /// models that subscribe after emissions have started. A null value means there is no
        /// loaded product.
        /// </summary>
        private readonly ReplaySubject<Product> _productSubject = new();
        public IObservable<Product> ProductObservable => _productSubject;

        /// <summary>
        /// Each value pairs a link with a simulating flag. (null, false) is published on stop, and
        /// a non-null link with true on start.
        /// </summary>
        private readonly ReplaySubject<(IDeviceLink Link, bool simulating)> _deviceSubject = new();
        public IObservable<(IDeviceLink Link, bool simulating)> DeviceObservable => _deviceSubject;

        private Product _product;
        private IDeviceLink _deviceLink;

        IUsbDriverService _usbService;

        [Reactive] public ObservableCollection<SimulatorMenuItemModel> NavigationItems { get; private set; } = new();

        [Reactive] public ObservableCollection<ImportSelectionModel> DeviceCollection { get; private set; } = new();

        [Reactive] public object SelectedMenu { get; set; }

        [Reactive] public bool IsPaneOpen { get; set; }

        [Reactive] public ImportSelectionModel SelectedDevice { get; set;}

        [Reactive] public bool IsSimulating { get; set; }

        [Reactive] public bool ToggleSimulationIsChecked { get; set; }

        // Toggled whenever a device is selected and loaded.
        [Reactive] public bool DeviceReadyToSimulate { get; private set; }

        // Toggled whenever things are busy in the background.
        // Usually touches some property that is bound to our view.
        [Reactive] public bool IsLoading { get; private set; }

        /// <summary>
        /// Copied from SimulatorService.DataStore in the activation block, so it changes only when
        /// the polling message writes the store.
        /// </summary>
        [Reactive] public double PanelStateValue { get; private set; }

        [Reactive] public string PanelStateString { get; private set; } = "Unknown";

        [Reactive] public bool IsLoggedIn { get; private set; }

        [Reactive] public LicenseState CurrentLicenseState { get; private set; } = LicenseState.Inactive;

        public bool UserNotifiedOfGracePeriod { get; set; } = false;

        /// <summary>
        /// This is computed, so it raises no notification of its own. The busy stream and the
        /// device-load path raise it by hand through RaisePropertyChanged.
        /// </summary>
        public bool CanSelectDevice => !IsSimulating && DeviceCollection.Count > 0 && !IsLoading;

        [Reactive] public EngineViewModel EngineViewModel { get; private set; }

        [Reactive] public TierFourViewModel TierFourViewModel { get; private set; }

        [Reactive] public ThrottleChartViewModel ThrottleChartViewModel { get; private set; }

        [Reactive] public TransducersViewModel TransducersViewModel { get; private set; }

        public ReactiveCommand<Unit, Unit> TogglePaneCommand { get; private set; }

        public ReactiveCommand<bool, Unit> ToggleSimulatingCommand { get; private set; }

        public ReactiveCommand<string, bool> BrowserCommand { get; private set; }

        [Reactive] public bool IsTogglingState { get; private set; }

        /// <summary>
        /// Resolves services and icons and builds the menu right away, but every subscription and
        /// both commands exist only while the view is activated. The activation disposables tear
        /// them down on deactivation.
        /// </summary>
        public SimulatorViewModel(): base("Simulator")
        {
            _symbolFontFamily = new FontFamily("avares://FluentAvalonia/Fonts#Symbols");

            _usbService = Locator.Current.GetService<IUsbDriverService>();

            SimulatorService = Locator.Current.GetService<ISimulatorService>();

            _accountService = Locator.Current.GetService<AccountService>();

            _whiteT4IconSource = GetIconSourceForAsset("avares://Customizer.Base/Assets/T4Icon_White.svg");

            _blackT4IconSource = GetIconSourceForAsset("avares://Customizer.Base/Assets/T4Icon_Black.svg");

            _whiteAutostartIcon = GetIconSourceForAsset("avares://Customizer.Base/Assets/AutoStart_White.svg");

            _blackAutostartIcon = GetIconSourceForAsset("avares://Customizer.Base/Assets/AutoStart_Black.svg");

            // All four children get the same two observables, so a device or product change
            // reaches all of them at once.
            EngineViewModel = new EngineViewModel(ProductObservable, DeviceObservable);

            TierFourViewModel = new TierFourViewModel(ProductObservable, DeviceObservable);

            ThrottleChartViewModel = new ThrottleChartViewModel(ProductObservable, DeviceObservable);

            TransducersViewModel = new TransducersViewModel(ProductObservable, DeviceObservable);

            NavigationItems = new ObservableCollection<SimulatorMenuItemModel>
            {
                new(SimulatorMenuType.Engine, "Engine")
                {
                    Icon = new FAFontIcon
                    {
                        Glyph = "\uEC4A",
                        FontFamily = _symbolFontFamily,
                        FontSize = 18,
                    },
                },
                new(SimulatorMenuType.Tier4, "Tier 4")
                {
                    Icon = new FAIconSourceElement { IconSource = Application.Current.ActualThemeVariant == Avalonia.Styling.ThemeVariant.Dark ? _whiteT4IconSource : _blackT4IconSource },
                },
                new(SimulatorMenuType.Throttle, "Throttle Chart")
                {
                    Icon = new FAFontIcon
                    {
                        Glyph = "\uE9D2",
                        FontFamily = _symbolFontFamily,
                        FontSize = 18,
                    },
                },
                new(SimulatorMenuType.Transducers, "Transducers / Floats")
                {
                    Icon = new FAIconSourceElement { IconSource = Application.Current.ActualThemeVariant == Avalonia.Styling.ThemeVariant.Dark ? _whiteAutostartIcon : _blackAutostartIcon },
                },
            };

            // Starts the view on the Engine entry, because it is first in the list.
            SelectedMenu = NavigationItems.FirstOrDefault();

            this.WhenActivated(disposables =>
            {
                // Fires on every theme change. Only the two SVG-based entries are swapped between
                // their white and black icons; the font-glyph entries keep their icons.
                Application.Current.GetObservable(Application.ActualThemeVariantProperty)
                .Subscribe(x =>
                {
                    // First cannot fail here, because both entry types are added in the
                    // constructor.
                    NavigationItems.First(a => a.Type == SimulatorMenuType.Tier4).Icon = new FAIconSourceElement
                    { IconSource = Application.Current.ActualThemeVariant == Avalonia.Styling.ThemeVariant.Dark ? _whiteT4IconSource : _blackT4IconSource };
                    NavigationItems.First(b => b.Type == SimulatorMenuType.Transducers).Icon = new FAIconSourceElement
                    { IconSource = Application.Current.ActualThemeVariant == Avalonia.Styling.ThemeVariant.Dark ? _whiteAutostartIcon : _blackAutostartIcon };
                })
                .DisposeWith(disposables);

                // Copies login and license state into properties that canSelectDevice reads. A
                // logged-out user, or an Inactive, Failed or NotFound license, also forces any
                // running simulation to stop.
                _accountService.AccountData.WhenAnyValue(a => a.IsLoggedIn, a => a.LicenseActivationState,
                        (loggedIn, state) => (loggedIn, state))
                    .Subscribe(val =>
                    {
                        IsLoggedIn = val.loggedIn;

                        CurrentLicenseState = val.state;

                        if (!IsLoggedIn || CurrentLicenseState == LicenseState.Inactive || CurrentLicenseState == LicenseState.Failed || CurrentLicenseState == LicenseState.NotFound)
                        {
                            IsSimulating = false;
                        }
                    })
                    .DisposeWith(disposables);

                // While simulating, only a disconnect-type event for the selected device gets past
                // this check. Every other event returns early, so the device list is not rebuilt
                // mid-simulation.
                _usbService.DriverEvent
                    .Subscribe(deviceEvent =>
                    {
                        if (IsSimulating)
                        {
                            // Stop simulating when the device disconnects.
                            if (deviceEvent.Event.ConnectionStatus is customizerDriversLib.Protocol.Responses.Connections.ConnectionStatusType.Detached
                                or customizerDriversLib.Protocol.Responses.Connections.ConnectionStatusType.CommsLost
                                or customizerDriversLib.Protocol.Responses.Connections.ConnectionStatusType.Terminate
                                && SelectedDevice?.Device.DeviceId == deviceEvent.Info.DeviceId)
                            {
                                // SelectedDevice is cleared before IsSimulating. The stop branch
                                // therefore relies on BusyDeviceId, not SelectedDevice, to release
                                // the busy flag.
                                SelectedDevice = null;
                                IsSimulating = false;
                            }
                            else
                            {
                                return;
                            }
                        }

                        // Keeps only Ready or InUse devices that have a DeviceId and a Product
                        // code known to the ProductId enum. This is why DeviceId.Value can be used
                        // without a check elsewhere.
                        var deviceList = _usbService.Driver.GetAllInfoForDevices()
                            .Where(x => x.Status is DeviceStatus.Ready or DeviceStatus.InUse
                                && x.DeviceId is not null
                                && x.Product is not null
                                && Enum.IsDefined(typeof(ProductId), x.Product.Value))
                            .Select(x => new ImportSelectionModel(x));

                        // The whole collection is replaced, not edited, so the [Reactive] property
                        // raises a change for bindings.
                        DeviceCollection = new ObservableCollection<ImportSelectionModel>(deviceList);
                    })
                    .DisposeWith(disposables);

                _usbService.BusyObservable
                    .Subscribe(_ =>
                    {
                        // The busy state feeds CanSelectDevice indirectly, so the UI is told to
                        // re-read it.
                        this.RaisePropertyChanged(nameof(CanSelectDevice));
                    })
                    .DisposeWith(disposables);

                var deviceSelected = this.WhenAnyValue(x => x.SelectedDevice);

                deviceSelected.Subscribe(selectedDevice =>
                {
                    // Any selection change first drops readiness and publishes a null product.
                    // Children and the polling message then stop using the previous product before
                    // the new one loads.
                    DeviceReadyToSimulate = false;

                    _productSubject.OnNext(null);                   

                    if (selectedDevice is not null)
                    {
                        // A device marked busy by another tab is refused with an alert. It stays
                        // selected but is never loaded, so DeviceReadyToSimulate remains false.
                        if (_usbService.IsDeviceBusy(selectedDevice.Device.DeviceId.Value))
                        {
                            ShowAlert.Handle(new AlertViewModel("Device Busy", $"The device:\n{selectedDevice.Header}\nis currently occupied by another tab."))
                                .Subscribe();
                        }
                        else
                        {
                            // Update the loading bool so the ViewModel can show a loading alert.
                            // Need to disable device selection, so update the WhenAny...SelectableDevice property for the UI too.
                            IsLoading = true;
                            this.RaisePropertyChanged(nameof(CanSelectDevice));

                            // Product setup runs on the task-pool scheduler. Publishing the result
                            // is sent back to the main-thread scheduler, because subscribers touch
                            // UI-bound state.
                            Scheduler.ScheduleAsync(TaskPoolScheduler, async (s, ct) =>
                            {
                                // We'll return a valid product if it was set up successfully.
                                var deviceSetupResult = await SetupSelectedDevice(selectedDevice);

                                // Observable subscriptions might have side-effects, so just do this in
                                // this main thread scheduler.
                                Scheduler.Schedule(MainThreadScheduler, () =>
                                {
                                    if (deviceSetupResult is not null)
                                    {
                                        DeviceReadyToSimulate = true;
                                        _productSubject.OnNext(deviceSetupResult);
                                    }
                                    else
                                    {
                                        DeviceReadyToSimulate = false;
                                        // Clearing the selection re-enters this handler with null,
                                        // which publishes one more null product and skips loading.
                                        SelectedDevice = null;
                                    }

                                    // Loading process is done -- even if we fail.
                                    IsLoading = false;

                                    // Loading process is done. Finally see the device again.
                                    // Only update this property once we are done, since we don't
                                    // want to trigger multiple loads simultaneously.
                                    this.RaisePropertyChanged(nameof(CanSelectDevice));
                                });
                            });
                        }
                    }
                })
                .DisposeWith(disposables);

                // Reacts to every change of IsSimulating, whether it comes from the toggle
                // command, the license check or a disconnect. Setting IsSimulating to false inside
                // this handler re-enters it through the stop branch.
                this.WhenAnyValue(
                    x => x.IsSimulating)
                    .Subscribe(simulating =>
                    {
                        // Mirroring into the toggle's bound property unchecks the control whenever
                        // a start is refused or a stop is forced.
                        ToggleSimulationIsChecked = simulating;

                        if (simulating)
                        {
                            if (SelectedDevice is null)
                            {
                                IsSimulating = false;
                                return;
                            }

                            if (_usbService.IsDeviceBusy(SelectedDevice.Device.DeviceId.Value))
                            {
                                ShowAlert.Handle(new AlertViewModel("Device Busy", $"The device:\n{SelectedDevice.Header}\nis currently occupied by another tab."))
                                    .Subscribe();
                                // Resetting here re-enters the handler. Because BusyDeviceId is
                                // not yet set, the stop branch only publishes (null, false).
                                IsSimulating = false;
                                return;
                            }

                            // The id is saved so the stop branch can release this exact device,
                            // even after SelectedDevice has been cleared.
                            BusyDeviceId = SelectedDevice.Device.DeviceId.Value;
                            _usbService.SetDeviceBusy(BusyDeviceId.Value, true);
                            var link = _usbService.Driver.GetLink(BusyDeviceId.Value, 8646, 8646);

                            // Publishing the link also makes the DeviceObservable handler register
                            // the panel-state polling message.
                            _deviceSubject.OnNext((link, true));

                            // IsTogglingState is held true for one second after each start or
                            // stop. Through canSelectDevice, this keeps the toggle command
                            // disabled for that time.
                            Scheduler.ScheduleAsync(MainThreadScheduler, async (s, ct) =>
                            {
                                await Task.Delay(1000);
                                IsTogglingState = false;
                            });
                        }
                        else
                        {
                            _deviceSubject.OnNext((null, false));

                            if (BusyDeviceId.HasValue)
                            {
                                _usbService.SetDeviceBusy(BusyDeviceId.Value, false);
                                BusyDeviceId = null;
                            }

                            Scheduler.ScheduleAsync(MainThreadScheduler, async (s, ct) =>
                            {
                                await Task.Delay(1000);
                                IsTogglingState = false;
                            });
                        }
                    })
                    .DisposeWith(disposables);

                var togglePane = TogglePaneCommand = ReactiveCommand.Create(() => { IsPaneOpen = !IsPaneOpen; });
                togglePane.DisposeWith(disposables);

                // This is the toggle command's can-execute condition: a selected, fully loaded
                // device, no toggle in its one-second cooldown, a logged-in user, and a license
                // not in Inactive, Failed or NotFound.
                var canSelectDevice = this.WhenAnyValue(
                        x => x.SelectedDevice,
                        x => x.DeviceReadyToSimulate,
                        x => x.IsTogglingState,
                        x => x.IsLoggedIn,
                        x => x.CurrentLicenseState,
                        (device, readyToSimulate, isToggling, isLoggedIn, state) =>
                        {
                            return device is not null && readyToSimulate && !isToggling
                                && isLoggedIn && (state != LicenseState.Inactive && state != LicenseState.Failed && state != LicenseState.NotFound);
                        });

                // Sets IsTogglingState before changing IsSimulating. The IsSimulating handler then
                // clears it after its one-second delay.
                var toggleStateScalar = ToggleSimulatingCommand = ReactiveCommand.Create<bool>(simulating =>
                {
                    IsTogglingState = true;

                    if (simulating)
                    {
                        if (SelectedDevice is null)
                        {
                            IsSimulating = false;
                            return;
                        }

                        IsSimulating = true;
                    }
                    else
                    {
                        IsSimulating = false;
                    }
                }, canSelectDevice);
                toggleStateScalar.DisposeWith(disposables);

                // Just pause while we poll, or if we reset the product
                ProductObservable
                    .Subscribe(product =>
                    {
                        // Drops the polling message whenever the product changes. Only the
                        // DeviceObservable handler adds it back, so polling resumes on the next
                        // device emission.
                        SimulatorService.ResetAndRemove(msg => msg.Key == PanelStateKey);

                        _product = product;
                    })
                    .DisposeWith(disposables);

                // Just pause while we poll, or if we reset the device
                DeviceObservable
                    .Subscribe(state =>
                    {
                        SimulatorService.ResetAndRemove(msg => msg.Key == PanelStateKey);

                        _deviceLink = state.Item1;

                        // The message is added only for a live link while simulating. A stop
                        // publishes (null, false), which removes the message and leaves it
                        // removed.
                        if (_deviceLink is not null && state.Item2)
                        {
                            SimulatorService.Add(PanelStateMessage());
                        }
                    })
                    .DisposeWith(disposables);

                // The polling message writes to the shared data store, and these two subscriptions
                // copy those values onto properties this view binds to.
                SimulatorService.DataStore.WhenAnyValue(x => x.PanelStateString)
                    .Subscribe(x => { PanelStateString = x; })
                    .DisposeWith(disposables);

                SimulatorService.DataStore.WhenAnyValue(x => x.PanelStateValue)
                    .Subscribe(x => { PanelStateValue = x; })
                    .DisposeWith(disposables);
            });
        }

        /// <summary>
        /// Builds the repeating poll. The first callback reads the panel-state parameter from the
        /// device. The second runs on reset, clearing the displayed state and restoring the
        /// parameter's original value. Every normal exit path of the first callback sets
        /// ShouldUpdate.
        /// </summary>
        private SimulatorUsbMessage PanelStateMessage()
        {
            // The callback is scheduled every 100 ms.
            return new SimulatorUsbMessage(PanelStateKey, TimeSpan.FromMilliseconds(100), msg =>
            {
                if (_deviceLink is not null && _product is not null && !msg.IsResetting)
                {
                    var parameter = _product.GetParameter(PanelStateKey);

                    // The doubled braces are literal braces in the interpolated string. For a
                    // parameter Id of 42 this produces {"cmd": 0, "ids": [42]}.
                    var cmd = CmdFactory.FromJson($"{{\"cmd\": 0, \"ids\": [{parameter.Id}]}}");

                    // The device exchange is queued on the main-thread scheduler, so the outer
                    // callback returns at once.
                    Scheduler.ScheduleAsync(MainThreadScheduler, async (s, ct) =>
                    {
                        // A reset can begin between queueing and running, so the flag is checked
                        // again before the device is used.
                        if (msg.IsResetting)
                        {
                            msg.ShouldUpdate = true;
                            return;
                        }                            

                        var result = await _deviceLink!.ExecuteCommand(cmd);

                        if (result.Error is not customizerDriversLib.Protocol.Responses.Errors.ResponseError.NoError)
                        {
                            msg.ShouldUpdate = true;
                            return;
                        }

                        // Expects a root object whose "data" array holds entries that each carry
                        // an "id" and a "data" value.
                        var document = JsonDocument.Parse(result.Result);
                        var root = document.RootElement;
                        if (!root.TryGetProperty("data", out var data))
                        {
                            msg.ShouldUpdate = true;
                            return;
                        }                            

                        var entries = data.EnumerateArray();
                        foreach (var entry in entries)
                        {
                            var id = entry.GetProperty("id").GetInt32();
                            var entryData = entry.GetProperty("data");
                            // Only an entry matching this parameter's Id whose data reads as an
                            // unsigned 32-bit integer is used.
                            if (id == parameter.Id && entryData.TryGetUInt32(out var rawValue))
                            {
                                if (msg.IsResetting)
                                {
                                    msg.ShouldUpdate = true;
                                    return;
                                }

                                // The raw reading is validated against the definitions of the
                                // product's current firmware version. A rejected value leaves the
                                // store unchanged.
                                if (parameter.ValidateRaw(_product.Versions[_product.CurrentVersion], rawValue, out var res))
                                {
                                    // Just as a precaution. Don't overwrite a battled state with the same value 
                                    // and blow up the state machine.
                                    if (parameter.ValueScaled != res)
                                    {
                                        parameter.ValueScaled = res;
                                    }

                                    SimulatorService.DataStore.PanelStateValue = parameter.ValueScaled;

                                    if (parameter.DisplayType is DisplayTypeDropdown dropdown)
                                    {
                                        // For dropdown parameters, the raw value is looked up in
                                        // the version's value map. For example, if ValueRaw is 3
                                        // and an entry's value converts to 3, that entry's key is
                                        // resolved to localized text in the store's Language.
                                        var valueMap = _product.Versions[_product.CurrentVersion].ValueMap();
                                        var ddMap = valueMap[dropdown.ValueMap];

                                        var hasValue = ddMap.Any(kvp => System.Convert.ToInt32(kvp.Value) == (int)parameter.ValueRaw);
                                        if (hasValue)
                                        {
                                            var key = ddMap.First(kvp => System.Convert.ToInt32(kvp.Value) == (int)parameter.ValueRaw).Key;

                                            SimulatorService.DataStore.PanelStateString = _product.GetResource(SimulatorService.DataStore.Language, key);
                                        }
                                        else
                                        {
                                            // If no map entry matches, the scaled number is shown
                                            // as text instead, for example "3".
                                            SimulatorService.DataStore.PanelStateString = $"{SimulatorService.DataStore.PanelStateValue}";
                                        }
                                    }
                                    else
                                    {
                                        SimulatorService.DataStore.PanelStateString = $"{SimulatorService.DataStore.PanelStateValue}";
                                    }

                                    // Stops at the first matching entry. ShouldUpdate is still set
                                    // below.
                                    break;
                                }
                            }
                        }

                        msg.ShouldUpdate = true;
                    });
                }
                else
                {
                    msg.ShouldUpdate = true;
                }

            }, msg =>
            {
                // The reset callback shows a neutral state first, so the display is cleared even
                // when there is no product to restore.
                SimulatorService.DataStore.PanelStateValue = 0;
                SimulatorService.DataStore.PanelStateString = "Unknown";

                if (_product is null)
                {
                    return;
                }

                var parameter = _product.GetParameter(msg.Key);

                // Puts back the parameter's original value, when one is recorded, so polling does
                // not leave the product holding a device reading.
                if (parameter.TryGetOriginalValue(out var value) && value is not null)
                {
                    parameter.ValueScaled = value;
                }
            });
        }

        /// <summary>
        /// Builds a Product for the selected device, or returns null when it cannot. The device's
        /// product code and platform must both be defined enum values and match a factory product.
        /// The reported firmware must parse and appear in that product's available versions. The
        /// product must also accept that version. The work is synchronous; the caller runs it on
        /// the task-pool scheduler.
        /// </summary>
        private async Task<Product?> SetupSelectedDevice(ImportSelectionModel selectionModel)
        {
            Product? ret = null;

            ProductId? targetProductId = null;
            Platform? targetPlatformId = null;
            FirmwareVersion? targetFirmwareVersion = null;

            if (selectionModel.Device.Product is not null)
            {
                if (Enum.IsDefined(typeof(ProductId), selectionModel.Device.Product.Value))
                {
                    targetProductId = (ProductId)selectionModel.Device.Product.Value;
                }
            }

            // We can't create our Product without these, so just definitively say if the device is valid or not, and move on.
            if (targetProductId is null)
            {
                return await Task.FromResult(ret);
            }

            if (selectionModel.Device.Platform is not null)
            {
                if (Enum.IsDefined(typeof(Platform), selectionModel.Device.Platform.Value))
                {
                    targetPlatformId = (Platform)selectionModel.Device.Platform.Value;
                }
            }

            if (targetPlatformId is null)
            {
                return await Task.FromResult(ret);
            }

            // A product counts as a match only when both its Id and its Platform agree with the
            // device.
            var products = BeldaVan.Factory.GetProducts().ToList();

            if (products.Any(prod => prod.Id == targetProductId &&  prod.Platform == targetPlatformId))
            {
                var match = products.First(prod => prod.Id == targetProductId && prod.Platform == targetPlatformId);

                // If we can get a matching firmware version from the device info, do it. Otherwise fail.
                if (FirmwareVersion.TryParse(selectionModel.Device.FirmwareVersion.Value ?? string.Empty, true, out var parsedVersion)
                    && match.AvailableVersions.Any(ver => ver == parsedVersion))
                {
                    targetFirmwareVersion = parsedVersion;
                }
                else
                {
                    return await Task.FromResult(ret);
                }
            }
            else
            {
                return await Task.FromResult(ret);
            }

            ret = BeldaVan.Factory.CreateProductInstance(targetPlatformId.Value, targetProductId.Value);

            // On a false return, the new instance is discarded and null is returned, so a product
            // with no current version is never published.
            if (!ret.TrySetCurrentVersion(targetFirmwareVersion))
            {
                ret = null;
                return await Task.FromResult(ret);
            }

            // Defaults are loaded only after the version is set, so they come from that version's
            // definitions.
            ret.LoadDefaults();

            return await Task.FromResult(ret);
        }

        /// <summary>
        /// The four icon sources are loaded once in the constructor and reused on each theme
        /// switch, instead of being reloaded.
        /// </summary>
        private FontFamily _symbolFontFamily;
        private FAIconSource _whiteT4IconSource;
        private FAIconSource _blackT4IconSource;
        private FAIconSource _whiteAutostartIcon;
        private FAIconSource _blackAutostartIcon;

        /// <summary>
        /// Picks the loader by the URI's ending, ignoring case. "AutoStart_White.svg" is read from
        /// the application's assets as an SVG image icon; any other ending becomes a bitmap icon
        /// loaded from the URI.
        /// </summary>
        private FAIconSource GetIconSourceForAsset(string uri)
        {
            var isSvg = uri.EndsWith("svg", StringComparison.OrdinalIgnoreCase);
            var finalUri = new Uri(uri);

            if (isSvg)
            {
                var svgIcon = SvgSource.LoadFromStream(AssetLoader.Open(finalUri));
                return new FAImageIconSource
                {
                    Source = new SvgImage
                    {
                        Source = svgIcon
                    }
                };
            }
            else
            {
                return new FABitmapIconSource
                {
                    UriSource = finalUri
                };
            }
        }

        /// <summary>
        /// Holds a value only while simulation keeps a device marked busy. The stop branch clears
        /// it after releasing the device.
        /// </summary>
        private int? BusyDeviceId = null;

        /// <summary>
        /// Set from the service locator in the constructor, and used for polling and for the shared
        /// data store.
        /// </summary>
        ISimulatorService? SimulatorService = null;

        AccountService _accountService;       
    }
}
