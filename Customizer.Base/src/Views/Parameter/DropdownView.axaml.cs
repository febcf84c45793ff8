/*
 * Avalonia view that shows a dropdown parameter and keeps its combo box in step with a
 * DropdownViewModel. While the view is active, it binds the header, description, enabled state and
 * items one way from the view model. Selection changes go back as ViewInputValue, values from
 * SetViewValue set the selection, and indicator state drives an icon panel and its tooltip. On
 * initialization, event parameters swap the root's theme.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Styling;
using Customizer.ViewModels.Parameter;
using ReactiveUI;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Customizer.Views.Parameter;

public partial class DropdownView : ViewBase<DropdownViewModel>
{
    public DropdownView()
    {
        InitializeComponent();

        // Every subscription is tied to d, so all are disposed when the view deactivates and
        // recreated on the next activation.
        this.WhenActivated(d =>
        {
            this.OneWayBind(ViewModel, vm => vm.Header, view => view.Root.Header).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.Comment, view => view.Root.Description).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.IsEnabled, view => view.ComboBox.IsEnabled).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.Items, view => view.ComboBox.ItemsSource).DisposeWith(d);

            Observable.FromEventPattern(ComboBox, "SelectionChanged")
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Select(x => x.EventArgs as SelectionChangedEventArgs)
                .Subscribe(x =>
                {
                    // The guard skips events with no SelectionChangedEventArgs and events after
                    // the view model is detached.
                    if (x == null || ViewModel == null) return;
                    ViewModel.ViewInputValue = ComboBox.SelectedIndex;
                })
                .DisposeWith(d);

            ViewModel.SetViewValue
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe(x => ComboBox.SelectedIndex = x ?? 0)
                .DisposeWith(d);

            ViewModel.WhenAnyValue(x => x.ShowIndicator)
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe(x => IndicatorPanel.IsVisible = x)
                .DisposeWith(d);
            ViewModel.WhenAnyValue(x => x.IndicatorMessage)
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe(x => ToolTip.SetTip(IndicatorPanel, x))
                .DisposeWith(d);
            ViewModel.WhenAnyValue(x => x.IndicatorIconType)
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe(x =>
                {
                    // Only the element matching the current type is shown; any other value hides
                    // all three.
                    InfoIndicatorElement.IsVisible = x == Generated.IndicatorIconType.Info;
                    WarnIndicatorElement.IsVisible = x == Generated.IndicatorIconType.Warn;
                    ErrorIndicatorElement.IsVisible = x == Generated.IndicatorIconType.Error;
                })
                .DisposeWith(d);

            // Called last, so any values the refresh pushes reach subscriptions that already
            // exist.
            ViewModel.OnRefresh();
        });
    }

    protected override void OnInitialized()
    {
        if (ViewModel.IsEvent)
        {
            if (Application.Current.TryGetResource("NestedSettingsExpander", out object template))
            {
                // A resource that is not a ControlTheme makes the cast yield null, which leaves
                // Theme null.
                Root.Theme = template as ControlTheme;
            }
        }
        base.OnInitialized();
    }
}
