/*
 * Shows a time-of-day parameter as a settings expander holding a time picker, and keeps the picker
 * and its view model in step in both directions while the view is active. Picker changes are moved
 * onto the view model's main-thread scheduler and written to InternalValue. Values pushed through
 * SetViewValue are written back to the picker. All bindings and subscriptions are set up before
 * OnRefresh is called on activation.
 */
using System;
using System.IO;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Styling;
using Customizer.ViewModels.Parameter;
using FluentAvalonia.UI.Controls;
using ReactiveUI;
using Splat;

namespace Customizer.Views.Parameter;

public class TimeOfDayView : ViewBase<TimeOfDayViewModel>
{
    internal FASettingsExpander Root;
    internal TimePicker Input;

    public TimeOfDayView()
    {
        InitializeComponent();

        this.WhenActivated(d =>
        {
            // Activation stops with an exception when no view model is set, because every binding
            // and subscription that follows needs it.
            if (ViewModel == null)
            {
                this.Log().Error("View model is null");
                throw new InvalidDataException("View model is null");
            }

            this.OneWayBind(ViewModel, vm => vm.Header, view => view.Root.Header)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.Comment, view => view.Root.Description)
                .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.IsEnabled, view => view.Input.IsEnabled)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.ClockFormat, view => view.Input.ClockIdentifier)
                .DisposeWith(d);

            Observable.FromEventPattern(Input, nameof(Input.SelectedTimeChanged))
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Select(x => x.EventArgs as TimePickerSelectedValueChangedEventArgs)
                .Subscribe(x =>
                {
                    // A failed cast yields null and is ignored, as is a view model that has been
                    // cleared in the meantime.
                    if (x == null) return;
                    if (ViewModel == null) return;
                    ViewModel.InternalValue = x.NewTime;
                })
                .DisposeWith(d);

            ViewModel.SetViewValue
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe(x => { Input.SelectedTime = x; })
                .DisposeWith(d);

            Disposable
                .Create(() => { })
                .DisposeWith(d);

            ViewModel.OnRefresh();
        });
    }

    protected override void OnInitialized()
    {
        // Event parameters switch to the NestedSettingsExpander theme when the application defines
        // that resource; otherwise the expander keeps its default theme.
        if (ViewModel.IsEvent && Application.Current!.TryGetResource("NestedSettingsExpander", out var item)) Root!.Theme = item as ControlTheme;
        base.OnInitialized();
    }

    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml) { AvaloniaXamlLoader.Load(this); }
        Root = this.FindNameScope()?.Find<FASettingsExpander>("Root");
        Input = this.FindNameScope()?.Find<TimePicker>("Input");
    }
}
