/*
 * Simulates two float switches and one transducer value as SimulatorValueProvider objects and
 * feeds them to the shared ISimulatorService. On activation, each product clears these three keys
 * from the service and re-initializes the providers, and each device-link state clears them and,
 * when a link exists and parameters are shown, adds one message per provider. All work is observed
 * on the main thread scheduler and tied to the activation disposable.
 */
using System;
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

public sealed class TransducersViewModel : ViewModelBase
{
    private const string SwitchFloat1Key = "SWITCH_FLOAT1";
    private const string SwitchFloat2Key = "SWITCH_FLOAT2";
    private const string Transducer1PercentX10Key = "TRANS_1_PERCENT_x10";
    /// <summary>
    /// Last product and link seen; the device-link handler builds messages from _product.
    /// </summary>
    private Product? _product = null;
    private IDeviceLink? _deviceLink = null;
    
    private ISimulatorService SimulatorService { get; }

    [Reactive] public SimulatorValueProvider SwitchFloat1 { get; private set; }
    [Reactive] public SimulatorValueProvider SwitchFloat2 { get; private set; }
    [Reactive] public SimulatorValueProvider Transducer1PercentX10 { get; private set; }

    /// <summary>
    /// True only for the three keys above, so the service reset leaves other view models' messages
    /// alone.
    /// </summary>
    public bool ResetAndRemoveFilter(SimulatorUsbMessage msg)
    {
        return msg.Key switch
        {
            SwitchFloat1Key => true,
            SwitchFloat2Key => true,
            Transducer1PercentX10Key => true,
            _ => false
        };
    }

    public TransducersViewModel(
        IObservable<Product> productObs, 
        IObservable<(IDeviceLink? dl, bool showParameters)> deviceLinkObs)
        : base("Transducers / Floats")
    {
        SwitchFloat1 = new(SwitchFloat1Key, "Float 1");
        SwitchFloat2 = new(SwitchFloat2Key, "Float 2");
        Transducer1PercentX10 = new(Transducer1PercentX10Key, "Transducer 1");
        
        SimulatorService = Locator.Current.GetService<ISimulatorService>()!;
        
        this.WhenActivated(d =>
        {
            productObs
                .ObserveOn(MainThreadScheduler)
                .Subscribe(product =>
                {
                    // Clears before storing the new product; messages return only on the next
                    // device-link emission.
                    SimulatorService.ResetAndRemove(ResetAndRemoveFilter);
                    _product = product; 
                    InitializeParameters(product);
                }).DisposeWith(d);

            deviceLinkObs
                .ObserveOn(MainThreadScheduler)
                .Subscribe(state =>
                {
                    SimulatorService.ResetAndRemove(ResetAndRemoveFilter);
                    _deviceLink = state.dl;
             
                    // Without a link or with showParameters false, nothing is added after the
                    // reset.
                    if (_deviceLink is not null && state.showParameters)
                    {
                        SimulatorService.Add(SwitchFloat1.CreateMessage(TimeSpan.FromMilliseconds(100), _deviceLink, _product!, MainThreadScheduler));
                        SimulatorService.Add(SwitchFloat2.CreateMessage(TimeSpan.FromMilliseconds(100), _deviceLink, _product!, MainThreadScheduler));
                        SimulatorService.Add(Transducer1PercentX10.CreateMessage(TimeSpan.FromMilliseconds(100), _deviceLink, _product!, MainThreadScheduler));
                    }
                }).DisposeWith(d);

            // Value updates are bound to d and end on deactivation.
            SwitchFloat1.RegisterValueUpdate(d);
            SwitchFloat2.RegisterValueUpdate(d);
            Transducer1PercentX10.RegisterValueUpdate(d);
        });
    }

    /// <summary>
    /// Called only from the product subscription, after _product is stored.
    /// </summary>
    private void InitializeParameters(Product product)
    {
        SwitchFloat1.Initialize(product);
        SwitchFloat2.Initialize(product);
        Transducer1PercentX10.Initialize(product);
    }
}
