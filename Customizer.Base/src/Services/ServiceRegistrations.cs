/*
 * Maps each view model type to a factory for its view in a Splat resolver. Each factory is
 * registered under IViewFor of its view model, which is the service type ReactiveUI's view locator
 * asks for when a router or a view model host has to show a view model. Register has to run before
 * the first such lookup, because a view model type with no entry here leaves the locator with no
 * view to show. Each factory builds a new view at every resolve, so two tabs showing the same kind
 * of page never share one view instance.
 */
using Customizer.ViewModels;
using Customizer.ViewModels.Account;
using Customizer.ViewModels.Control;
using Customizer.ViewModels.Control.ActionItem;
using Customizer.ViewModels.Home;
using Customizer.ViewModels.Parameter;
using Customizer.ViewModels.Simulator;
using Customizer.Views;
using Customizer.Views.Account;
using Customizer.Views.Control;
using Customizer.Views.Control.ActionItem;
using Customizer.Views.Home;
using Customizer.Views.Parameter;
using Customizer.Views.Simulator;
using ReactiveUI;
using Splat;

namespace Customizer.Services;

/// <summary>
/// Registers the view of each view model, for the routers and view model hosts to find.
/// </summary>
public static class ServiceRegistrations
{
    /// <summary>
    /// False until Register has run through every registration; nothing in this class sets it back
    /// to false.
    /// </summary>
    public static bool Registered { get; private set; }

    /// <summary>
    /// Nothing guards against a second call, which registers every factory again for the same
    /// service types. Each entry is keyed only by the view model type.
    /// </summary>
    public static void Register(IMutableDependencyResolver resolver)
    {
        // Shell
        resolver.Register(() => new MainView(), typeof(IViewFor<MainViewModel>));
        resolver.Register(() => new HomeView(), typeof(IViewFor<HomeViewModel>));
        resolver.Register(() => new SettingsView(), typeof(IViewFor<SettingsViewModel>));
        resolver.Register(() => new SimulatorView(), typeof(IViewFor<SimulatorViewModel>));
        resolver.Register(() => new LoginView(), typeof(IViewFor<LoginViewModel>));

        // Home pages
        resolver.Register(() => new StartView(), typeof(IViewFor<StartViewModel>));
        resolver.Register(() => new CreateConfigView(), typeof(IViewFor<CreateConfigViewModel>));
        resolver.Register(() => new ImportConfigView(), typeof(IViewFor<ImportConfigViewModel>));
        resolver.Register(() => new ExportConfigView(), typeof(IViewFor<ExportConfigViewModel>));
        resolver.Register(() => new EditConfigView(), typeof(IViewFor<EditConfigViewModel>));
        // EditConfigViewModel builds a new view model of this type each time its selected menu
        // changes.
        resolver.Register(() => new EditControlsView(), typeof(IViewFor<EditControlsViewModel>));
        resolver.Register(() => new FirmwareUpdateView(), typeof(IViewFor<FirmwareUpdateViewModel>));

        // Parameter editors
        resolver.Register(() => new ActionEditView(), typeof(IViewFor<ActionEditViewModel>));
        resolver.Register(() => new CheckboxListView(), typeof(IViewFor<CheckboxListViewModel>));
        resolver.Register(() => new DropdownInputView(), typeof(IViewFor<DropdownInputViewModel>));
        resolver.Register(() => new DropdownView(), typeof(IViewFor<DropdownViewModel>));
        resolver.Register(() => new EngineDropdownView(), typeof(IViewFor<EngineDropdownViewModel>));
        resolver.Register(() => new EntryView(), typeof(IViewFor<EntryViewModel>));
        resolver.Register(() => new EventView(), typeof(IViewFor<EventViewModel>));
        resolver.Register(() => new JsonEditView(), typeof(IViewFor<JsonEditViewModel>));
        resolver.Register(() => new NumericUpDownCheckboxView(), typeof(IViewFor<NumericUpDownCheckboxViewModel>));
        resolver.Register(() => new NumericUpDownView(), typeof(IViewFor<NumericUpDownViewModel>));
        resolver.Register(() => new PinControlView(), typeof(IViewFor<PinControlViewModel>));
        resolver.Register(() => new TableView(), typeof(IViewFor<TableViewModel>));
        resolver.Register(() => new TimeOfDayView(), typeof(IViewFor<TimeOfDayViewModel>));
        resolver.Register(() => new ToggleView(), typeof(IViewFor<ToggleViewModel>));
        resolver.Register(() => new TransducerUpDownView(), typeof(IViewFor<TransducerUpDownViewModel>));
        resolver.Register(() => new UnitDropdownView(), typeof(IViewFor<UnitDropdownViewModel>));

        // Event conditions and actions
        resolver.Register(() => new JsonEditOrBlockView(), typeof(IViewFor<JsonEditOrBlockViewModel>));
        // The OR and AND blocks of a condition are separate view model types, so each needs its
        // own entry here.
        resolver.Register(() => new JsonEditAndBlockView(), typeof(IViewFor<JsonEditAndBlockViewModel>));
        resolver.Register(() => new ActionEditSectionView(), typeof(IViewFor<ActionEditSectionViewModel>));
        resolver.Register(() => new ActionEditItemView(), typeof(IViewFor<ActionEditItemViewModel>));
        // PinRequestViewModel is also the input of the RequestPin interaction that every view
        // model inherits from ViewModelBase.
        resolver.Register(() => new PinRequestView(), typeof(IViewFor<PinRequestViewModel>));
        resolver.Register(() => new DatabaseWriteView(), typeof(IViewFor<DatabaseWriteViewModel>));
        resolver.Register(() => new DatabaseWriteRefView(), typeof(IViewFor<DatabaseWriteRefViewModel>));
        resolver.Register(() => new FaultView(), typeof(IViewFor<FaultViewModel>));
        resolver.Register(() => new UiBannerView(), typeof(IViewFor<UiBannerViewModel>));
        resolver.Register(() => new SystemResponseView(), typeof(IViewFor<SystemResponseViewModel>));

        // Simulator
        resolver.Register(() => new EngineView(), typeof(IViewFor<EngineViewModel>));
        resolver.Register(() => new ThrottleChartView(), typeof(IViewFor<ThrottleChartViewModel>));
        resolver.Register(() => new TierFourView(), typeof(IViewFor<TierFourViewModel>));
        resolver.Register(() => new TransducersView(), typeof(IViewFor<TransducersViewModel>));

        // Set last, so it becomes true only when none of the registrations above has thrown.
        Registered = true;
    }
}
