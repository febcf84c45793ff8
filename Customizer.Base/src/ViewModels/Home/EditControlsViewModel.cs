/*
 * Builds the editing page for one menu item by turning each parameter the item references into a
 * view model that matches how that parameter is displayed. The constructor asks the host for each
 * parameter by its key and reads the parameter's display type. It skips parameters that have no
 * display options and throws on a display type it has no case for. Each control gets the same host
 * and key, and the controls are published through Controls in the same order as model.Parameters.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using BeldaVan;
using Customizer.Interfaces;
using Customizer.Models;
using customizerDriversLib.Entry;
using Generated;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Customizer.ViewModels.Home;

public sealed class EditControlsViewModel : RoutingViewModelBase
{
    /// <summary>
    /// model.Content is passed to the base class. The same host given here is passed on to every
    /// control built below.
    /// </summary>
    public EditControlsViewModel(
        IProductHost host,
        MenuItemModel model,
        string routerContract,
        IScheduler? mainThreadScheduler = null,
        IScheduler? taskPoolScheduler = null
    ) : base(model.Content, routerContract, mainThreadScheduler, taskPoolScheduler)
    {
        // Controls go into a plain list first, and the observable collection is created from it
        // once, at the end.
        List<ParameterViewModelBase> controls = new();

        foreach (var reference in model.Parameters)
        {
            // Every parameter reference in the model is looked up on the host by its key, so each
            // key the model lists has to be known to the host.
            var param = host.GetParameter(reference.Key);

            // A parameter with no DisplayType is left out of the page instead of causing an error,
            // so it gets no control at all.
            if (param.DisplayType is not { } options)
            {
                continue;
            }

            // Each ViewType maps to exactly one control view model. A new display type needs a
            // case here, or it falls through to the default branch.
            switch (options.Type)
            {
                case ViewType.Event:
                    controls.Add(new ViewModels.Parameter.EventViewModel(host, reference.Key));
                    break;
                case ViewType.Entry:
                    controls.Add(new ViewModels.Parameter.EntryViewModel(host, reference.Key));
                    break;
                case ViewType.NumericUpDown:
                    controls.Add(new ViewModels.Parameter.NumericUpDownViewModel(host, reference.Key));
                    break;
                case ViewType.NumericUpDownCheckbox:
                    controls.Add(new ViewModels.Parameter.NumericUpDownCheckboxViewModel(host, reference.Key));
                    break;
                case ViewType.Dropdown:
                    controls.Add(new ViewModels.Parameter.DropdownViewModel(host, reference.Key));
                    break;
                case ViewType.UnitDropdown:
                    controls.Add(new ViewModels.Parameter.UnitDropdownViewModel(host, reference.Key));
                    break;
                case ViewType.PinControl:
                    controls.Add(new ViewModels.Parameter.PinControlViewModel(host, reference.Key));
                    break;
                case ViewType.Toggle:
                    controls.Add(new ViewModels.Parameter.ToggleViewModel(host, reference.Key));
                    break;
                case ViewType.TransducerUpDown:
                    controls.Add(new ViewModels.Parameter.TransducerUpDownViewModel(host, reference.Key));
                    break;
                case ViewType.EngineDropdown:
                    controls.Add(new ViewModels.Parameter.EngineDropdownViewModel(host, reference.Key));
                    break;
                case ViewType.DropdownInput:
                    controls.Add(new ViewModels.Parameter.DropdownInputViewModel(host, reference.Key));
                    break;
                case ViewType.CheckboxList:
                    controls.Add(new ViewModels.Parameter.CheckboxListViewModel(host, reference.Key));
                    break;
                case ViewType.TimeOfDay:
                    controls.Add(new ViewModels.Parameter.TimeOfDayViewModel(host, reference.Key));
                    break;
                // An unmapped display type ends the whole constructor with an exception, so no
                // page is built for the item, not even for its other parameters.
                default:
                    throw new System.NotSupportedException(
                        $"Display type: {param.DisplayType.Type} is not supported and must be implemented.");
            }
        }

        // The collection is typed as object so that it can hold all the different parameter view
        // model types side by side.
        Controls = new ObservableCollection<object>(controls);

        this.WhenActivated(d =>
        {
            var disposable = Disposable.Create(() =>
            {
            });
            disposable.DisposeWith(d);
        });
    }

    [Reactive] public ObservableCollection<object> Controls { get; private set; }
}
