/*
 * Shows one numeric parameter of a view model as a settings header with a numeric input and an
 * optional unit label. When the view is activated, it binds the view model's header, comment,
 * range, increment, precision, enabled state and unit text one way onto the controls. Values the
 * user types go back to InternalValue, and values the view model emits on SetViewValue are written
 * into the input. Both directions run on the view model's MainThreadScheduler. Every subscription
 * is tied to the activation disposable, so deactivation removes them all.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Generators;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using Avalonia.Styling;
using Avalonia.Threading;
using Customizer.Extensions;
using Customizer.ViewModels.Parameter;
using FluentAvalonia.Interop;
using ReactiveUI;
using Splat;
using System;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Customizer.Views.Parameter;

public partial class NumericUpDownView : ViewBase<NumericUpDownViewModel>
{
    public NumericUpDownView()
    {
        InitializeComponent();
        this.WhenActivated(d =>
        {
            // A missing view model stops activation here, so none of the bindings below are built
            // against null.
            if (ViewModel == null)
            {
                this.Log().Error("View model is null");
                throw new InvalidDataException("View model is null");
            }

            this.OneWayBind(ViewModel, vm => vm.Header, view => view.Root.Header)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.Comment, view => view.Root.Description)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.Minimum, view => view.Input.Minimum)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.Maximum, view => view.Input.Maximum)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.Increment, view => view.Input.Increment)
                .DisposeWith(d);
            // DecimalPlaces becomes a standard .NET numeric format string, so 2 gives "N2" and the
            // input shows two decimals with group separators.
            this.OneWayBind(ViewModel, vm => vm.DecimalPlaces, view => view.Input.FormatString, x => $"N{x}")
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.IsEnabled, view => view.Input.IsEnabled)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.UnitString, view => view.UnitBlock.Text)
                .DisposeWith(d);
            ViewModel.WhenAnyValue(x => x.UnitString)
                .Subscribe(x =>
                {
                    // A unit that is null, empty or whitespace collapses its column, so the input
                    // keeps the full width.
                    if (string.IsNullOrWhiteSpace(x))
                    {
                        UnitWrapGrid.ColumnDefinitions[1].Width = new GridLength(0.0, GridUnitType.Auto);
                        UnitBlock.IsVisible = false;
                    }
                    else
                    {
                        UnitWrapGrid.ColumnDefinitions[1].Width = new GridLength(1.0, GridUnitType.Auto);
                        UnitBlock.IsVisible = true;
                    }
                }).DisposeWith(d);
            // The event is found by its name, and arguments that are not
            // NumericUpDownValueChangedEventArgs turn into null and are ignored below.
            Observable.FromEventPattern(Input, nameof(NumericUpDown.ValueChanged))
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Select(x => x.EventArgs as NumericUpDownValueChangedEventArgs)
                .Subscribe(x =>
                {
                    if (x == null || ViewModel == null)
                        return;
                    ViewModel.InternalValue = x.NewValue;
                })
                .DisposeWith(d);
            // Setting Input.Value here raises ValueChanged when the value changes, so it is echoed
            // back into InternalValue.
            ViewModel.SetViewValue
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe(x =>
                {
                    Input.Value = x;
                }
                ).DisposeWith(d);
            Disposable.Create(() =>
            {
            }).DisposeWith(d);
            // This runs after every subscription exists, so anything it emits reaches the
            // controls.
            ViewModel.OnRefresh();
        });
    }

    protected override void OnInitialized()
    {
        // Event parameters use the application's "NestedSettingsExpander" theme, and a resource
        // that is not a ControlTheme clears Root.Theme.
        if (ViewModel.IsEvent && Application.Current!.TryGetResource("NestedSettingsExpander", out var exp))
        {
            Root.Theme = exp as ControlTheme;
        }
        base.OnInitialized();
    }
}
