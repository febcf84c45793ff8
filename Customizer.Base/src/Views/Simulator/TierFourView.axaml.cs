/*
 * Connects a simulator page's sliders, combo boxes and toggle switches to matching parameter
 * objects on the view model, and does so each time the view is activated. Each numeric parameter
 * (soot, ash, SCR tank level, SCR tank temperature, exhaust gas temperature) gets the same set of
 * bindings. Its enabled flag, header, minimum and maximum flow one way to the view, and its value
 * flows both ways. Subscriptions also set the slider step sizes and keep a formatted text readout
 * current. Selection parameters bind their item list and selected index, while the switch
 * parameters turn the switch's IsCheckedChanged event into writes of the view model's OnValue or
 * OffValue. Every binding and subscription is added to the activation disposable, so deactivation
 * tears them all down.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia.Interactivity;
using Avalonia.ReactiveUI;
using Customizer.ViewModels.Simulator;
using ReactiveUI;

namespace Customizer.Views.Simulator
{
    public partial class TierFourView : ViewBase<TierFourViewModel>
    {
        /// <summary>
        /// The constructor only builds the control tree and registers the activation block; no
        /// binding exists until the view is activated.
        /// </summary>
        public TierFourView()
        {
            // Must run before the activation block executes, because every binding below reaches
            // named controls such as SootLevelSlider that are only created here.
            InitializeComponent();

            // ReactiveUI runs this block on each activation and disposes everything added to d on
            // deactivation, so reactivating does not stack duplicate subscriptions. ViewModel is
            // dereferenced directly in the WhenAnyValue and ObserveOn calls below, so it must
            // already be set when activation happens.
            this.WhenActivated(d =>
            {
                // Soot level group: enabled state, header, value, range, step sizes and readout.
                // The ash, SCR tank level, SCR tank temperature and exhaust gas temperature groups
                // repeat this pattern with their own controls.
                this.OneWayBind(ViewModel,
                    vm => vm.SootLevel.Enabled,
                    view => view.SootLevelSlider.IsEnabled)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.SootLevel.Header,
                    view => view.SootLevelExpander.Header)
                    .DisposeWith(d);

                // Bind is two-way, so dragging the slider writes SootLevel.Value, and a change
                // made in the view model moves the slider.
                this.Bind(ViewModel,
                    vm => vm.SootLevel.Value,
                    view => view.SootLevelSlider.Value)
                    .DisposeWith(d);

                // Minimum and Maximum are one-way, so the slider's range is owned by the view
                // model and never written back from the view.
                this.OneWayBind(ViewModel,
                    vm => vm.SootLevel.Minimum,
                    view => view.SootLevelSlider.Minimum)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.SootLevel.Maximum,
                    view => view.SootLevelSlider.Maximum)
                    .DisposeWith(d);

                // WhenAnyValue emits the current Increment at once and again on every change, so
                // the step sizes are correct from the first frame.
                ViewModel.WhenAnyValue(x => x.SootLevel.Increment)
                    .Subscribe(x =>
                    {
                        SootLevelSlider.SmallChange = x;
                        // A large change is ten small steps. For example, an increment of 0.5
                        // gives 0.5 per arrow key and 5 per page key.
                        SootLevelSlider.LargeChange = x * 10;
                    })
                    .DisposeWith(d);

                // The readout is recomputed whenever the value, unit or decimal count changes,
                // since any one of them alters the text.
                ViewModel.WhenAnyValue(
                        x => x.SootLevel.Value,
                        x => x.SootLevel.UnitString,
                        x => x.SootLevel.DecimalPlaces)
                    .Subscribe(x =>
                    {
                        // Item3 picks the fixed-point precision and Item2 is the unit. Value 12.34
                        // with DecimalPlaces 1 and unit "%" shows "12.3 %", and a null or
                        // whitespace unit shows just "12.3". The standard "F" format uses the
                        // current culture, so the decimal separator follows the system locale.
                        SootLevelValueBlock.Text = x.Item1.ToString($"F{x.Item3}") +
                            (!string.IsNullOrWhiteSpace(x.Item2) ? " " + x.Item2 : "");
                    })
                    .DisposeWith(d);

                // Ash level group, wired the same way as soot level.
                this.OneWayBind(ViewModel,
                    vm => vm.AshLevel.Enabled,
                    view => view.AshLevelSlider.IsEnabled)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.AshLevel.Header,
                    view => view.AshLevelExpander.Header)
                    .DisposeWith(d);

                this.Bind(ViewModel,
                    vm => vm.AshLevel.Value,
                    view => view.AshLevelSlider.Value)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.AshLevel.Minimum,
                    view => view.AshLevelSlider.Minimum)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.AshLevel.Maximum,
                    view => view.AshLevelSlider.Maximum)
                    .DisposeWith(d);

                // Same step-size rule as soot: the page step is ten times the increment.
                ViewModel.WhenAnyValue(x => x.AshLevel.Increment)
                    .Subscribe(x =>
                    {
                        AshLevelSlider.SmallChange = x;
                        AshLevelSlider.LargeChange = x * 10;
                    })
                    .DisposeWith(d);

                ViewModel.WhenAnyValue(
                        x => x.AshLevel.Value,
                        x => x.AshLevel.UnitString,
                        x => x.AshLevel.DecimalPlaces)
                    .Subscribe(x =>
                    {
                        AshLevelValueBlock.Text = x.Item1.ToString($"F{x.Item3}") +
                            (!string.IsNullOrWhiteSpace(x.Item2) ? " " + x.Item2 : "");
                    })
                    .DisposeWith(d);

                // SCR tank level group, wired the same way as soot level.
                this.OneWayBind(ViewModel,
                    vm => vm.ScrTankLevel.Enabled,
                    view => view.ScrTankLevelSlider.IsEnabled)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.ScrTankLevel.Header,
                    view => view.ScrTankLevelExpander.Header)
                    .DisposeWith(d);

                this.Bind(ViewModel,
                    vm => vm.ScrTankLevel.Value,
                    view => view.ScrTankLevelSlider.Value)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.ScrTankLevel.Minimum,
                    view => view.ScrTankLevelSlider.Minimum)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.ScrTankLevel.Maximum,
                    view => view.ScrTankLevelSlider.Maximum)
                    .DisposeWith(d);

                ViewModel.WhenAnyValue(x => x.ScrTankLevel.Increment)
                    .Subscribe(x =>
                    {
                        ScrTankLevelSlider.SmallChange = x;
                        ScrTankLevelSlider.LargeChange = x * 10;
                    })
                    .DisposeWith(d);

                ViewModel.WhenAnyValue(
                        x => x.ScrTankLevel.Value,
                        x => x.ScrTankLevel.UnitString,
                        x => x.ScrTankLevel.DecimalPlaces)
                    .Subscribe(x =>
                    {
                        ScrTankLevelValueBlock.Text = x.Item1.ToString($"F{x.Item3}") +
                            (!string.IsNullOrWhiteSpace(x.Item2) ? " " + x.Item2 : "");
                    })
                    .DisposeWith(d);

                // SCR tank temperature group, wired the same way as soot level.
                this.OneWayBind(ViewModel,
                    vm => vm.ScrTankTemp.Enabled,
                    view => view.ScrTankTempSlider.IsEnabled)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.ScrTankTemp.Header,
                    view => view.ScrTankTempExpander.Header)
                    .DisposeWith(d);

                this.Bind(ViewModel,
                    vm => vm.ScrTankTemp.Value,
                    view => view.ScrTankTempSlider.Value)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.ScrTankTemp.Minimum,
                    view => view.ScrTankTempSlider.Minimum)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.ScrTankTemp.Maximum,
                    view => view.ScrTankTempSlider.Maximum)
                    .DisposeWith(d);

                ViewModel.WhenAnyValue(x => x.ScrTankTemp.Increment)
                    .Subscribe(x =>
                    {
                        ScrTankTempSlider.SmallChange = x;
                        ScrTankTempSlider.LargeChange = x * 10;
                    })
                    .DisposeWith(d);

                ViewModel.WhenAnyValue(
                        x => x.ScrTankTemp.Value,
                        x => x.ScrTankTemp.UnitString,
                        x => x.ScrTankTemp.DecimalPlaces)
                    .Subscribe(x =>
                    {
                        ScrTankTempValueBlock.Text = x.Item1.ToString($"F{x.Item3}") +
                            (!string.IsNullOrWhiteSpace(x.Item2) ? " " + x.Item2 : "");
                    })
                    .DisposeWith(d);

                // DPF lamp selector: enabled state, header, item list and selected index. The DPF
                // filter status, forced regen status and active regen status selectors follow the
                // same four-binding pattern.
                this.OneWayBind(ViewModel,
                    vm => vm.DpfLamp.Enabled,
                    view => view.DpfLampComboBox.IsEnabled)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.DpfLamp.Header,
                    view => view.DpfLampExpander.Header)
                    .DisposeWith(d);

                // The item list is bound one-way, and SelectedIndex below is a position in this
                // list. A list that shrinks or is replaced changes what a given index points to.
                this.OneWayBind(ViewModel,
                    vm => vm.DpfLamp.Items,
                    view => view.DpfLampComboBox.ItemsSource)
                    .DisposeWith(d);

                // Two-way, so choosing an entry writes its index to the view model, and setting
                // the index in the view model changes the displayed choice.
                this.Bind(ViewModel,
                    vm => vm.DpfLamp.SelectedIndex,
                    view => view.DpfLampComboBox.SelectedIndex)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.DpfFilterStatus.Enabled,
                    view => view.DpfFilterStatusComboBox.IsEnabled)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.DpfFilterStatus.Header,
                    view => view.DpfFilterStatusExpander.Header)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.DpfFilterStatus.Items,
                    view => view.DpfFilterStatusComboBox.ItemsSource)
                    .DisposeWith(d);

                this.Bind(ViewModel,
                    vm => vm.DpfFilterStatus.SelectedIndex,
                    view => view.DpfFilterStatusComboBox.SelectedIndex)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.ForcedRegenStatus.Enabled,
                    view => view.ForcedRegenStatusComboBox.IsEnabled)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.ForcedRegenStatus.Header,
                    view => view.ForcedRegenStatusExpander.Header)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.ForcedRegenStatus.Items,
                    view => view.ForcedRegenStatusComboBox.ItemsSource)
                    .DisposeWith(d);

                this.Bind(ViewModel,
                    vm => vm.ForcedRegenStatus.SelectedIndex,
                    view => view.ForcedRegenStatusComboBox.SelectedIndex)
                    .DisposeWith(d);

                // The view-model property is named DpfActiveRegenStatus, while its controls are
                // named ActiveRegenStatusComboBox and ActiveRegenStatusExpander; a rename on
                // either side must keep this pairing.
                this.OneWayBind(ViewModel,
                    vm => vm.DpfActiveRegenStatus.Enabled,
                    view => view.ActiveRegenStatusComboBox.IsEnabled)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.DpfActiveRegenStatus.Header,
                    view => view.ActiveRegenStatusExpander.Header)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.DpfActiveRegenStatus.Items,
                    view => view.ActiveRegenStatusComboBox.ItemsSource)
                    .DisposeWith(d);

                this.Bind(ViewModel,
                    vm => vm.DpfActiveRegenStatus.SelectedIndex,
                    view => view.ActiveRegenStatusComboBox.SelectedIndex)
                    .DisposeWith(d);

                // Active regen inhibit switch: enabled state and header, plus PositiveLabel and
                // NegativeLabel shown as the switch's on and off text.
                this.OneWayBind(ViewModel,
                    vm => vm.ActiveRegenInhibitStatus.Enabled,
                    view => view.ActiveRegenInhibitStatusSwitch.IsEnabled)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.ActiveRegenInhibitStatus.Header,
                    view => view.ActiveRegenInhibitStatusExpander.Header)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.ActiveRegenInhibitStatus.PositiveLabel,
                    view => view.ActiveRegenInhibitStatusSwitch.OnContent)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.ActiveRegenInhibitStatus.NegativeLabel,
                    view => view.ActiveRegenInhibitStatusSwitch.OffContent)
                    .DisposeWith(d);

                // The switch state is not bound; instead, its IsCheckedChanged event is observed
                // by name. A misspelt or renamed event therefore fails only at run time, not at
                // compile time. ObserveOn moves the handler onto the view model's
                // MainThreadScheduler before it writes to the view model.
                Observable
                    .FromEventPattern(ActiveRegenInhibitStatusSwitch, "IsCheckedChanged")
                    .ObserveOn(ViewModel.MainThreadScheduler)
                    .Select(x => x.EventArgs as RoutedEventArgs)
                    .Subscribe(x =>
                    {
                        // The "as" cast yields null for event args that are not RoutedEventArgs.
                        // ViewModel can also be cleared between the event firing and the scheduled
                        // handler running, and both cases skip the write.
                        if (x is null || ViewModel is null)
                            return;

                        // IsChecked is a nullable bool, so both false and null (indeterminate) map
                        // to OffValue, and only true maps to OnValue. The view model's own Value
                        // type is written, not the bool itself.
                        ViewModel.ActiveRegenInhibitStatus.Value =
                            ActiveRegenInhibitStatusSwitch.IsChecked == true ?
                                ViewModel.ActiveRegenInhibitStatus.OnValue :
                                ViewModel.ActiveRegenInhibitStatus.OffValue;
                    })
                    .DisposeWith(d);

                // Inhibit-due-to-switch toggle, wired exactly like the active regen inhibit switch
                // above, including the event-driven write of OnValue or OffValue.
                this.OneWayBind(ViewModel,
                    vm => vm.InhibitDueToSwitch.Enabled,
                    view => view.InhibitDueToSwitchSwitch.IsEnabled)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.InhibitDueToSwitch.Header,
                    view => view.InhibitDueToSwitchExpander.Header)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.InhibitDueToSwitch.PositiveLabel,
                    view => view.InhibitDueToSwitchSwitch.OnContent)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.InhibitDueToSwitch.NegativeLabel,
                    view => view.InhibitDueToSwitchSwitch.OffContent)
                    .DisposeWith(d);

                Observable
                    .FromEventPattern(InhibitDueToSwitchSwitch, "IsCheckedChanged")
                    .ObserveOn(ViewModel.MainThreadScheduler)
                    .Select(x => x.EventArgs as RoutedEventArgs)
                    .Subscribe(x =>
                    {
                        // Same guard as above: a missing view model or unexpected event args drop
                        // the event without writing anything.
                        if (x is null || ViewModel is null)
                            return;

                        ViewModel.InhibitDueToSwitch.Value =
                            InhibitDueToSwitchSwitch.IsChecked == true ?
                                ViewModel.InhibitDueToSwitch.OnValue :
                                ViewModel.InhibitDueToSwitch.OffValue;
                    })
                    .DisposeWith(d);

                // Exhaust gas temperature group, the last slider, wired the same way as soot
                // level.
                this.OneWayBind(ViewModel,
                    vm => vm.ExhaustGasTemp.Enabled,
                    view => view.ExhaustGasTempSlider.IsEnabled)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.ExhaustGasTemp.Header,
                    view => view.ExhaustGasTempExpander.Header)
                    .DisposeWith(d);

                this.Bind(ViewModel,
                    vm => vm.ExhaustGasTemp.Value,
                    view => view.ExhaustGasTempSlider.Value)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.ExhaustGasTemp.Minimum,
                    view => view.ExhaustGasTempSlider.Minimum)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.ExhaustGasTemp.Maximum,
                    view => view.ExhaustGasTempSlider.Maximum)
                    .DisposeWith(d);

                ViewModel.WhenAnyValue(x => x.ExhaustGasTemp.Increment)
                    .Subscribe(x =>
                    {
                        ExhaustGasTempSlider.SmallChange = x;
                        ExhaustGasTempSlider.LargeChange = x * 10;
                    })
                    .DisposeWith(d);

                ViewModel.WhenAnyValue(
                        x => x.ExhaustGasTemp.Value,
                        x => x.ExhaustGasTemp.UnitString,
                        x => x.ExhaustGasTemp.DecimalPlaces)
                    .Subscribe(x =>
                    {
                        // Same formatting rule as the other readouts. For example, value 450 with
                        // DecimalPlaces 0 and unit "°C" shows "450 °C".
                        ExhaustGasTempValueBlock.Text = x.Item1.ToString($"F{x.Item3}") +
                            (!string.IsNullOrWhiteSpace(x.Item2) ? " " + x.Item2 : "");
                    })
                    .DisposeWith(d);
            });
        }
    }
}
