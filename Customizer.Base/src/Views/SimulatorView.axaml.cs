/*
 * Drives the simulator screen: it shows sign-in and license info bars from the account service's
 * observables, binds the view model to the header, navigation list and content hosts, and switches
 * the split-view pane between overlay and inline layouts as the width changes. InitializeComponent
 * fills the named control fields and must run before anything touches them. All subscriptions are
 * created inside WhenActivated and disposed with the activation, so each activation sets them up
 * again. Resize, load and pane-state changes all go through AdjustPaneLayout and
 * UpdateContentGridState, which share the split view's display mode and the view model's
 * IsPaneOpen.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using Avalonia.Threading;
using Customizer.Models;
using Customizer.Services;
using Customizer.ViewModels;
using FluentAvalonia.UI.Controls;
using Licensing;
using ReactiveUI;
using Splat;

namespace Customizer.Views;

public class SimulatorView: ViewBase<SimulatorViewModel>
{
    /// <summary>
    /// Resolved from the Splat locator; the null-forgiving operator only silences the warning, so a
    /// missing registration fails later, at activation.
    /// </summary>
    private readonly AccountService _accountService;
    /// <summary>
    /// Widths strictly below this use the overlay pane: 899.9 gives CompactOverlay, while 900 gives
    /// CompactInline.
    /// </summary>
    private const double PaneWidthThreshold = 900.0;

    public SimulatorView()
    {
        // Must come first, because the named controls, including ToggleStartStopButton used on the
        // next lines, are null until it runs.
        InitializeComponent();
        _accountService = Locator.Current.GetService<AccountService>()!;
        // Matches the unchecked state; the IsChecked subscription below keeps the icon and label
        // in step afterwards.
        ToggleStartStopButton.IconSource = StartSymbol;
        ToggleStartStopButton.Label = "Start";
        
        this.WhenActivated(d =>
        {
            // Closing the expiring bar records UserNotifiedOfGracePeriod, which the combined
            // subscription below reads so that later license updates do not reopen the bar.
            Observable.FromEventPattern(LicenseExpiringBar, "CloseButtonClick")
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe(x => { ViewModel.UserNotifiedOfGracePeriod = true; })
                .DisposeWith(d);
            
            // CombineLatest emits nothing until both sources have emitted, then emits on every
            // change of either, so all three bars are re-evaluated together.
            _accountService.IsLoggedIn!
                .CombineLatest(_accountService.SimulatorLicenseState,
                    (loggedIn, state) => (LoggedIn: loggedIn, State: state))
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe(val =>
                {
                    SignInBar.IsOpen = !val.LoggedIn;
                    // Worked case: logged out gives only the sign-in bar; logged in with Inactive
                    // opens the missing bar; logged in with Expiring, not yet dismissed, opens
                    // only the expiring bar.
                    LicenseMissingBar.IsOpen = val.LoggedIn && val.State is LicenseState.NotFound or LicenseState.Inactive;
                    // Updated on every emission, even while the bar is closed.
                    LicenseMissingBarLicenseState.Text = val.State.ToString();
                    LicenseExpiringBar.IsOpen = val is { LoggedIn: true, State: LicenseState.Expiring } &&
                                                !ViewModel.UserNotifiedOfGracePeriod;
                })
                .DisposeWith(d);

            Observable.FromEventPattern(LicenseMissingBarAction, "Click")
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe(x =>
                {
                    // Disabling blocks repeated clicks while a refresh is in flight; the button is
                    // re-enabled only after the refresh, the time fetch and the status update have
                    // all completed.
                    LicenseMissingBarAction.IsEnabled = false;
                    _accountService.SetIsLicenseValidating(true);

                    Scheduler.ScheduleAsync(ViewModel.MainThreadScheduler, async (s, ct) =>
                    {
                        // RefreshActiveLicense is started on the thread pool; the network time is
                        // fetched afterwards, and statuses are then evaluated against that time
                        // rather than the local clock.
                        await Task.Run(async () => await Task.FromResult(await _accountService.RefreshActiveLicense()));
                        var networkTime = await Licensing.Helpers.GetNetworkUTCEpochTime();
                        _accountService.RefreshLicenseStatuses(networkTime);
                        LicenseMissingBarAction.IsEnabled = true;
                    });
                })
                .DisposeWith(d);
            
            // Both contact buttons run BrowserCommand with the same fixed contact page address as
            // the command parameter.
            this.BindCommand(ViewModel, vm => vm.BrowserCommand, view => view.LicenseExpiringBarContact,
                    Observable.Return("https://www.vendor.example/contact/"))
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.BrowserCommand, view => view.LicenseMissingBarContact,
                    Observable.Return("https://www.vendor.example/contact/"))
                .DisposeWith(d);

            // The list and its selection are tied to the view model, and SelectedMenu drives the
            // page choice and scrolling below.
            this.OneWayBind(ViewModel, vm => vm.NavigationItems, view => view.TestListBox.ItemsSource)
                .DisposeWith(d);
            this.Bind(ViewModel, vm => vm.SelectedMenu, view => view.TestListBox.SelectedItem)
                .DisposeWith(d);
            this.Bind(ViewModel, vm => vm.IsPaneOpen, view => view.TestSplitView.IsPaneOpen)
                .DisposeWith(d);
            // Each host receives its own sub view model and shows the matching view.
            this.OneWayBind(ViewModel, vm => vm.EngineViewModel, view => view.EngineViewHost.ViewModel)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.TierFourViewModel, view => view.TierFourViewHost.ViewModel)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.ThrottleChartViewModel, view => view.ThrottleChartViewHost.ViewModel)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.TransducersViewModel, view => view.TransducersViewHost.ViewModel)
                .DisposeWith(d);

            this.WhenAnyValue(x => x.ViewModel!.SelectedMenu)
                .Select(x => x as SimulatorMenuItemModel)
                .Subscribe(x =>
                {
                    // Picks the transitioner page per menu type, e.g. Throttle gives 2; a null
                    // selection or any other type gives -1.
                    TransitionHandler.SelectedIndex = x?.Type switch
                    {
                        SimulatorMenuType.Engine => 0,
                        SimulatorMenuType.Tier4 => 1,
                        SimulatorMenuType.Throttle => 2,
                        SimulatorMenuType.Transducers => 3,
                        _ => -1
                    };
                })
                .DisposeWith(d);
            
            // When the header grid collapses to one column the state text aligns left; with two or
            // more columns it aligns right.
            this.WhenAnyValue(x => x.HeaderUniformGrid.Columns)
                .Subscribe(columns => { DeviceStateTextBlock.HorizontalAlignment = columns > 1 ? HorizontalAlignment.Right : HorizontalAlignment.Left; })
                .DisposeWith(d);
            
            this.WhenAnyValue(x => x.ToggleStartStopButton.IsChecked)
                .Subscribe(isChecked =>
                {
                    // Null and false both show the Start icon and label.
                    if (isChecked is true)
                    {
                        ToggleStartStopButton.IconSource = StopSymbol;
                        ToggleStartStopButton.Label = "Stop";
                    }
                    else
                    {
                        ToggleStartStopButton.IconSource = StartSymbol;
                        ToggleStartStopButton.Label = "Start";
                    }
                })
                .DisposeWith(d);
            
            this.OneWayBind(ViewModel, vm => vm.DeviceCollection, view => view.DeviceComboBox.ItemsSource)
                .DisposeWith(d);
            this.Bind(ViewModel, vm => vm.SelectedDevice, view => view.DeviceComboBox.SelectedItem)
                .DisposeWith(d);
            // The checked state is bound both ways and also passed as the command parameter, so
            // the command receives the state after the click.
            this.Bind(ViewModel, vm => vm.ToggleSimulationIsChecked, view => view.ToggleStartStopButton.IsChecked)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.ToggleSimulatingCommand, view => view.ToggleStartStopButton,
                    vm => vm.ToggleSimulationIsChecked)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.CanSelectDevice, view => view.DeviceComboBox.IsEnabled)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.TogglePaneCommand, view => view.TestToggleButton)
                .DisposeWith(d);
            
            // A PanelStateString of Idle is shown as "State: Idle".
            this.OneWayBind(ViewModel, vm => vm.PanelStateString, view => view.DeviceStateTextBlock.Text, stateString => $"State: {stateString}")
                .DisposeWith(d);
            
            
            this.WhenAnyValue(x => x.ViewModel!.SelectedMenu)
                .Select(x => x as SimulatorMenuItemModel)
                .Subscribe(x =>
                {
                    if (x == null)
                    {
                        return;
                    }
                    
                    // Scrolls the navigation list first; the content reset below is posted so it
                    // runs after the new page's pending work.
                    ScrollListToItem(x);
                    
                    // this ensures long items result in the scroll bar starting at the top again
                    Dispatcher.UIThread.Post(() =>
                    {
                        ContentScrollView.ScrollToHome();
                    }, DispatcherPriority.Background);
                })
                .DisposeWith(d);
            
            // Listen for changes to IsPaneOpen
            this.WhenAnyValue(x => x.ViewModel!.IsPaneOpen)
                .Subscribe(paneIsOpen =>
                {
                    // Runs before the early return so that closing the pane also re-enables and
                    // undims the content.
                    UpdateContentGridState();
                    if (!paneIsOpen) return;
                    if (ViewModel.SelectedMenu is SimulatorMenuItemModel item)
                    {
                        ScrollListToItem(item);
                    }
                })
                .DisposeWith(d);

            Observable.FromEventPattern(PaneContentBorder, "PointerPressed")
                .Subscribe(_ =>
                {
                    // Only in overlay mode, where the pane covers the content; pressing it there
                    // closes the pane, while inline mode ignores presses.
                    if (TestSplitView.DisplayMode == SplitViewDisplayMode.CompactOverlay && ViewModel.IsPaneOpen)
                    {
                        ViewModel.IsPaneOpen = false;
                    }
                })
                .DisposeWith(d);
            
            
            Observable.FromEventPattern(this, "SizeChanged")
                .Select(x => x.EventArgs as SizeChangedEventArgs)
                .Subscribe(x =>
                {
                    if(x != null)
                    {
                        // Arguments that are not SizeChangedEventArgs are skipped.
                        AdjustPaneLayout(x.NewSize.Width);
                    }
                })
                .DisposeWith(d);
        });
    }

    /// <summary>
    /// Static, so every instance shares the same two icon sources.
    /// </summary>
    private static FASymbolIconSource StopSymbol = new FASymbolIconSource{ Symbol = FASymbol.Stop };
    private static FASymbolIconSource StartSymbol = new FASymbolIconSource{ Symbol = FASymbol.Play };

    /// <summary>
    /// https://github.com/AvaloniaUI/Avalonia/issues/12095
    /// </summary>
    protected override void OnLoaded(RoutedEventArgs e)
    {
        base.OnLoaded(e);
        // Applies the layout for the width at load, then forces the pane open; at 700 wide
        // AdjustPaneLayout switches to overlay and closes the pane, and the next lines reopen it.
        AdjustPaneLayout(Bounds.Width);
        if (!ViewModel.IsPaneOpen)
        {
            ViewModel.IsPaneOpen = true;
        }
        // Direct cast, so a SelectedMenu of another type throws here; null passes through to the
        // check below.
        var item = (SimulatorMenuItemModel)ViewModel.SelectedMenu;
        if (item != null)
        {
            ScrollListToItem(item);
        }
    }
    
    private void ScrollListToItem(SimulatorMenuItemModel item)
    {
        if (item == null)
        {
            return;
        }
        
        // Get ListBoxItem from container
        var listBoxItem = TestListBox.ContainerFromItem(item);
        if (listBoxItem != null)
        {
            // Bring it into view
            Dispatcher.UIThread.Post(() =>
            {
                // Posted at Background priority so the container can finish layout before it is
                // brought into view.
                listBoxItem.BringIntoView();
            }, DispatcherPriority.Background);
        }
    }

    private void UpdateContentGridState()
    {
        // The content is disabled and dimmed to 0.6 opacity only while an open pane overlays it;
        // in every other case it is fully enabled and opaque.
        if (TestSplitView.DisplayMode == SplitViewDisplayMode.CompactOverlay && ViewModel.IsPaneOpen)
        {
            TestContentGrid.IsEnabled = false;
            TestContentGrid.Opacity = 0.6;
        }
        else
        {
            TestContentGrid.IsEnabled = true;
            TestContentGrid.Opacity = 1.0;
        }
    }
    
    private void AdjustPaneLayout(double width)
    {
        if (width < PaneWidthThreshold)
        {
            // Changes happen only when the mode actually switches, so resizing within one range
            // keeps the user's open or closed choice: 1200 to 1100 does nothing, 1100 to 800
            // switches to overlay and closes the pane, and 800 to 1000 switches to inline and
            // opens it.
            if (TestSplitView.DisplayMode != SplitViewDisplayMode.CompactOverlay)
            {
                TestSplitView.DisplayMode = SplitViewDisplayMode.CompactOverlay;
                TestOverlayTogglePadding.Width = 0;
                PaneContentBorder.Padding = new Thickness(10);
                ViewModel.IsPaneOpen = false;
            }
        }
        else
        {
            if (TestSplitView.DisplayMode != SplitViewDisplayMode.CompactInline)
            {
                TestSplitView.DisplayMode = SplitViewDisplayMode.CompactInline;
                TestOverlayTogglePadding.Width = 0;
                PaneContentBorder.Padding = new Thickness(10);
                ViewModel.IsPaneOpen = true;
            }
        }

        // Runs on every call, mode change or not, so the content state always matches the current
        // mode and pane.
        UpdateContentGridState();
    }

    /// <summary>
    /// Loads the markup unless loadXaml is false, then looks up each named control; a missing name
    /// scope or name leaves that field null.
    /// </summary>
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }

        EngineSimulator = this.FindNameScope()?.Find<ViewBase<SimulatorViewModel>>("EngineSimulator");
        RootHeaderPanel = this.FindNameScope()?.Find<Grid>("RootHeaderPanel");
        HeaderUniformGrid = this.FindNameScope()?.Find<UniformGrid>("HeaderUniformGrid");
        ToggleStartStopButton = this.FindNameScope()?.Find<FACommandBarToggleButton>("ToggleStartStopButton");
        DeviceComboBox = this.FindNameScope()?.Find<ComboBox>("DeviceComboBox");
        DeviceStateTextBlock = this.FindNameScope()?.Find<TextBlock>("DeviceStateTextBlock");
        SignInBar = this.FindNameScope()?.Find<FAInfoBar>("SignInBar");
        LicenseMissingBar = this.FindNameScope()?.Find<FAInfoBar>("LicenseMissingBar");
        LicenseMissingBarContact = this.FindNameScope()?.Find<Button>("LicenseMissingBarContact");
        LicenseMissingBarLicenseState = this.FindNameScope()?.Find<TextBlock>("LicenseMissingBarLicenseState");
        LicenseMissingBarAction = this.FindNameScope()?.Find<Button>("LicenseMissingBarAction");
        LicenseExpiringBar = this.FindNameScope()?.Find<FAInfoBar>("LicenseExpiringBar");
        LicenseExpiringBarContact = this.FindNameScope()?.Find<Button>("LicenseExpiringBarContact");
        TestToggleButton = this.FindNameScope()?.Find<Button>("TestToggleButton");
        TestSplitView = this.FindNameScope()?.Find<SplitView>("TestSplitView");
        TestListBox = this.FindNameScope()?.Find<ListBox>("TestListBox");
        PaneContentBorder = this.FindNameScope()?.Find<Border>("PaneContentBorder");
        TestContentGrid = this.FindNameScope()?.Find<Grid>("TestContentGrid");
        TestOverlayTogglePadding = this.FindNameScope()?.Find<Rectangle>("TestOverlayTogglePadding");
        ContentScrollView = this.FindNameScope()?.Find<ScrollViewer>("ContentScrollView");
        TransitionHandler = this.FindNameScope()?.Find<Customizer.Components.Transitions.Transitioner>("TransitionHandler");
        EngineViewHost = this.FindNameScope()?.Find<Customizer.Components.ViewModelViewHost>("EngineViewHost");
        TierFourViewHost = this.FindNameScope()?.Find<Customizer.Components.ViewModelViewHost>("TierFourViewHost");
        ThrottleChartViewHost = this.FindNameScope()?.Find<Customizer.Components.ViewModelViewHost>("ThrottleChartViewHost");
        TransducersViewHost = this.FindNameScope()?.Find<Customizer.Components.ViewModelViewHost>("TransducersViewHost");
    }

    /// <summary>
    /// Filled only by InitializeComponent; each stays null until it runs or when the name is absent
    /// from the markup.
    /// </summary>
    internal ViewBase<SimulatorViewModel>? EngineSimulator;
    internal Grid? RootHeaderPanel;
    internal UniformGrid? HeaderUniformGrid;
    internal FACommandBarToggleButton? ToggleStartStopButton;
    internal ComboBox? DeviceComboBox;
    internal TextBlock? DeviceStateTextBlock;
    internal FAInfoBar? SignInBar;
    internal FAInfoBar? LicenseMissingBar;
    internal Button? LicenseMissingBarContact;
    internal TextBlock? LicenseMissingBarLicenseState;
    internal Button? LicenseMissingBarAction;
    internal FAInfoBar? LicenseExpiringBar;
    internal Button? LicenseExpiringBarContact;
    internal Button? TestToggleButton;
    internal SplitView? TestSplitView;
    internal ListBox? TestListBox;
    internal Border? PaneContentBorder;
    internal Grid? TestContentGrid;
    internal Rectangle? TestOverlayTogglePadding;
    internal ScrollViewer? ContentScrollView;
    internal Customizer.Components.Transitions.Transitioner? TransitionHandler;
    internal Customizer.Components.ViewModelViewHost? EngineViewHost;
    internal Customizer.Components.ViewModelViewHost? TierFourViewHost;
    internal Customizer.Components.ViewModelViewHost? ThrottleChartViewHost;
    internal Customizer.Components.ViewModelViewHost? TransducersViewHost;
}
