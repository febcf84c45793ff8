/*
 * Simulates twelve "Tier 4" values, each a SimulatorValueProvider bound to a fixed key string, and
 * feeds them to the shared ISimulatorService. While the view model is active it listens to two
 * streams on the main thread scheduler. Each product clears this model's entries from the service
 * and re-initializes every provider. Each device-link state clears them again and, when a link
 * exists and parameters are shown, adds one message per provider built from the last product and
 * link seen. The exhaust high temp lamp value is also set from the active regen status value.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Customizer.Extensions;
using Customizer.Interfaces;
using Customizer.Models;
using Customizer.Services;
using customizerDriversLib.Entry.DeviceConnect;
using Generated;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Customizer.ViewModels.Simulator;

public sealed class TierFourViewModel : ViewModelBase
{
    /// <summary>
    /// These keys serve both as provider keys and as the match set in ResetAndRemoveFilter, so a
    /// key added in one place must be added in the other.
    /// </summary>
    private const string SootLevelKey = "db_3719_SOOT_PERCENT";
    private const string AshLevelKey = "db_3720_ASH_PERCENT";
    private const string ScrTankLevelKey = "SCR_FUILD_LEVELx10";
    private const string ScrTankTempKey = "db_AT1T1I_SCR_TANK_TEMP_SPN65110";
    private const string DpfLampKey = "db_DPFC1_LAMP_COMMAND_SPN3697";
    private const string DpfActiveRegenStatusKey = "REGEN_ACTIVE_SPN_3700";
    private const string DpfFilterStatusKey = "db_DPFC1_FILTER_STATUS_SPN3701";
    private const string ForcedRegenStatusKey = "FORCED_REGEN_ACTIVE_SPN_4175";
    private const string ActiveRegenInhibitStatusKey = "db_DPFC1_INHIBIT_STATUS_SPN3702";
    private const string InhibitDueToSwitchKey = "db_DPFC1_INHIBIT_DUE_TO_SWITCH_SPN3703";
    private const string ExhaustGasTempKey = "db_0173_EXHAUST_GAS_TEMP";
    private const string ExhaustHighTempLampKey = "EXHAUST_HIGH_TEMP_LAMP_SPN_3698";
    /// <summary>
    /// The last product and link received; the device-link handler reads _product, so the two
    /// subscriptions share these fields.
    /// </summary>
    private Product? _product = null;
    private IDeviceLink? _deviceLink = null;
    
    private ISimulatorService SimulatorService { get; }

    [Reactive] public SimulatorValueProvider SootLevel { get; private set; }
    [Reactive] public SimulatorValueProvider AshLevel { get; private set; }
    [Reactive] public SimulatorValueProvider ScrTankLevel { get; private set; }
    [Reactive] public SimulatorValueProvider ScrTankTemp { get; private set; }
    [Reactive] public SimulatorValueProvider DpfLamp { get; private set; }
    [Reactive] public SimulatorValueProvider DpfActiveRegenStatus { get; private set; }
    [Reactive] public SimulatorValueProvider DpfFilterStatus { get; private set; }
    [Reactive] public SimulatorValueProvider ForcedRegenStatus { get; private set; }
    [Reactive] public SimulatorValueProvider ActiveRegenInhibitStatus { get; private set; }
    [Reactive] public SimulatorValueProvider InhibitDueToSwitch { get; private set; }
    [Reactive] public SimulatorValueProvider ExhaustGasTemp { get; private set; }
    [Reactive] public SimulatorValueProvider ExhaustHighTempLamp { get; private set; }

    /// <summary>
    /// Selects the messages owned by this view model: true for exactly the twelve keys declared
    /// above, false for any other key. The service is given this method so a reset touches only
    /// these entries.
    /// </summary>
    public bool ResetAndRemoveFilter(SimulatorUsbMessage msg)
    {
        return msg.Key switch
        {
            SootLevelKey => true,
            AshLevelKey => true,
            ScrTankLevelKey => true,
            ScrTankTempKey => true,
            DpfLampKey => true,
            DpfActiveRegenStatusKey => true,
            DpfFilterStatusKey => true,
            ForcedRegenStatusKey => true,
            ActiveRegenInhibitStatusKey => true,
            ExhaustHighTempLampKey => true,
            InhibitDueToSwitchKey => true,
            ExhaustGasTempKey => true,
            _ => false
        };
    }

    /// <summary>
    /// Providers are created eagerly so bindings see non-null objects before activation; all
    /// subscriptions live only between activation and deactivation through the disposable d.
    /// </summary>
    public TierFourViewModel(
        IObservable<Product> productObs, 
        IObservable<(IDeviceLink? dl, bool showParameters)> deviceLinkObs)
        : base("Tier 4")
    {
        SootLevel = new(SootLevelKey, "Soot Level");
        AshLevel = new(AshLevelKey, "Ash Level");
        ScrTankLevel = new(ScrTankLevelKey, "SCR Tank Level");
        ScrTankTemp = new(ScrTankTempKey, "SCR Tank Temp");
        DpfLamp = new(DpfLampKey, "DPF Lamp");
        DpfActiveRegenStatus = new(DpfActiveRegenStatusKey, "DPF Active Regen Status");
        DpfFilterStatus = new(DpfFilterStatusKey, "DPF Filter Status");
        ForcedRegenStatus = new(ForcedRegenStatusKey, "Forced Regen Status");
        ActiveRegenInhibitStatus = new(ActiveRegenInhibitStatusKey, "Active Regen Inhibit Status");
        InhibitDueToSwitch = new(InhibitDueToSwitchKey, "Inhibit Due To Switch");
        ExhaustGasTemp = new (ExhaustGasTempKey, "Exhaust Gas Temp");
        ExhaustHighTempLamp = new (ExhaustHighTempLampKey, "Exhaust High Temp Lamp");
        
        // Resolved from the Splat locator; the null-forgiving operator assumes a registration
        // exists.
        SimulatorService = Locator.Current.GetService<ISimulatorService>()!;
        
        this.WhenActivated(d =>
        {
            productObs
                .ObserveOn(MainThreadScheduler)
                .Subscribe(product =>
                {
                    // The old entries are removed before the product changes, and nothing is
                    // re-added here; new messages appear only when deviceLinkObs emits again.
                    SimulatorService.ResetAndRemove(ResetAndRemoveFilter);
                    _product = product; 
                    InitializeParameters(product);
                }).DisposeWith(d);

            deviceLinkObs
                .ObserveOn(MainThreadScheduler)
                .Subscribe(state =>
                {
                    // Every device-link state starts from a clean slate, so repeated emissions
                    // never stack duplicate messages for the same key.
                    SimulatorService.ResetAndRemove(ResetAndRemoveFilter);
                    _deviceLink = state.dl;
             
                    // A null link or showParameters false leaves nothing added after the reset.
                    // Each message is built with the same 100 ms TimeSpan and the most recently
                    // received product.
                    if (_deviceLink is not null && state.showParameters)
                    {
                        SimulatorService.Add(SootLevel.CreateMessage(TimeSpan.FromMilliseconds(100), _deviceLink, _product!, MainThreadScheduler));
                        SimulatorService.Add(AshLevel.CreateMessage(TimeSpan.FromMilliseconds(100), _deviceLink, _product!, MainThreadScheduler));
                        SimulatorService.Add(ScrTankLevel.CreateMessage(TimeSpan.FromMilliseconds(100), _deviceLink, _product!, MainThreadScheduler));
                        SimulatorService.Add(ScrTankTemp.CreateMessage(TimeSpan.FromMilliseconds(100), _deviceLink, _product!, MainThreadScheduler));
                        SimulatorService.Add(DpfLamp.CreateMessage(TimeSpan.FromMilliseconds(100), _deviceLink, _product!, MainThreadScheduler));
                        SimulatorService.Add(DpfActiveRegenStatus.CreateMessage(TimeSpan.FromMilliseconds(100), _deviceLink, _product!, MainThreadScheduler));
                        SimulatorService.Add(DpfFilterStatus.CreateMessage(TimeSpan.FromMilliseconds(100), _deviceLink, _product!, MainThreadScheduler));
                        SimulatorService.Add(ForcedRegenStatus.CreateMessage(TimeSpan.FromMilliseconds(100), _deviceLink, _product!, MainThreadScheduler));
                        SimulatorService.Add(ActiveRegenInhibitStatus.CreateMessage(TimeSpan.FromMilliseconds(100), _deviceLink, _product!, MainThreadScheduler));
                        SimulatorService.Add(InhibitDueToSwitch.CreateMessage(TimeSpan.FromMilliseconds(100), _deviceLink, _product!, MainThreadScheduler));
                        SimulatorService.Add(ExhaustGasTemp.CreateMessage(TimeSpan.FromMilliseconds(100), _deviceLink, _product!, MainThreadScheduler));
                        SimulatorService.Add(ExhaustHighTempLamp.CreateMessage(TimeSpan.FromMilliseconds(100), _deviceLink, _product!, MainThreadScheduler));
                    }
                }).DisposeWith(d);
            
            // Binds each provider's value updates to this activation's disposable so they stop on
            // deactivation.
            SootLevel.RegisterValueUpdate(d);
            AshLevel.RegisterValueUpdate(d);
            ScrTankLevel.RegisterValueUpdate(d);
            ScrTankTemp.RegisterValueUpdate(d);
            DpfLamp.RegisterValueUpdate(d);
            DpfActiveRegenStatus.RegisterValueUpdate(d);
            DpfFilterStatus.RegisterValueUpdate(d);
            ForcedRegenStatus.RegisterValueUpdate(d);
            ActiveRegenInhibitStatus.RegisterValueUpdate(d);
            InhibitDueToSwitch.RegisterValueUpdate(d);
            ExhaustGasTemp.RegisterValueUpdate(d);
            ExhaustHighTempLamp.RegisterValueUpdate(d);
            
            // Mirrors the active regen status into the exhaust high temp lamp whenever its value
            // changes.
            DpfActiveRegenStatus.WhenAnyValue(x => x.Value)
                .Subscribe((x) =>
                {
                    // Index 1 is read below, so at least two scaled values are required; with
                    // fewer the lamp is left as is.
                    if (!DpfActiveRegenStatus.ItemScaledValues.Any() || DpfActiveRegenStatus.ItemScaledValues.Count < 2)
                        return;
                    var dtValue = DpfActiveRegenStatus.ItemScaledValues[1];
                    // Lamp is 1 when the value is within 1 of the second scaled value, else 0.
                    // Example: scaled value 1 and Value 1.4 gives |1 − 1.4| = 0.4 < 1, so 1; Value
                    // 0 gives 1, not below 1, so 0.
                    ExhaustHighTempLamp.Value = Math.Abs(dtValue - x) < 1 ? 1 : 0;
                })
                .DisposeWith(d);
        });
    }

    /// <summary>
    /// Re-initializes all twelve providers from the given product; called only from the product
    /// subscription, after the reset and after _product is stored.
    /// </summary>
    private void InitializeParameters(Product product)
    {
        SootLevel.Initialize(product);
        AshLevel.Initialize(product);
        ScrTankLevel.Initialize(product);
        ScrTankTemp.Initialize(product);
        DpfLamp.Initialize(product);
        DpfActiveRegenStatus.Initialize(product);
        DpfFilterStatus.Initialize(product);
        ForcedRegenStatus.Initialize(product);
        ActiveRegenInhibitStatus.Initialize(product);
        InhibitDueToSwitch.Initialize(product);
        ExhaustGasTemp.Initialize(product);
        ExhaustHighTempLamp.Initialize(product);
    }
}
