/*
 * Connects a numeric up-down input, its header and description, and an optional unit label to a
 * view model while the view is active. The view model's header, comment, range, step, decimal
 * places and enabled state flow into the controls one way. Edits made by the user go to the view
 * model's InternalValue. Values the view model sends through SetViewValue are written into the
 * input. After everything is wired up, the view model is asked to refresh.
 */
using Avalonia.Controls;
using Avalonia.ReactiveUI;
using Customizer.ViewModels.Parameter;
using FluentAvalonia.UI.Controls;
using ReactiveUI;
using Splat;
using System;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive;
using System.Linq.Expressions;
using System.IO;
using System.Linq;

namespace Customizer.Views.Parameter
{
    public partial class TransducerUpDownView : ViewBase<TransducerUpDownViewModel>
    {
        public TransducerUpDownView()
        {
            
            InitializeComponent();
            // Everything registered with d is disposed when the view deactivates, so bindings and
            // subscriptions are rebuilt on each activation.
            this.WhenActivated(d =>
            {
                // Every binding below needs the view model, so a view activated without one fails
                // immediately instead of staying blank.
                if (ViewModel == null)
                {
                    this.Log().Error($"View model is null");
                    throw new InvalidDataException("View model is null");
                }

                this.OneWayBind(ViewModel, vm => vm.Header, view => view.Root.Header).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.Comment, view => view.Root.Description).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.Minimum, view => view.Input.Minimum).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.Maximum, view => view.Input.Maximum).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.Increment, view => view.Input.Increment).DisposeWith(d);
                // Decimal places become a standard numeric format string, for example 2 becomes
                // "N2".
                this.OneWayBind(ViewModel, vm => vm.DecimalPlaces, view => view.Input.FormatString, x => $"N{x}").DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.IsEnabled, view => view.Input.IsEnabled).DisposeWith(d);

                this.OneWayBind(ViewModel, vm => vm.UnitString, view => view.UnitBlock.Text).DisposeWith(d);
                ViewModel.WhenAnyValue(x => x.UnitString)
                    .Subscribe(x =>
                    {
                        if (string.IsNullOrWhiteSpace(x))
                        {
                            // Collapsing the column to zero width as well as hiding the block
                            // keeps an empty unit from taking up layout space.
                            UnitWrapGrid.ColumnDefinitions[1].Width = new GridLength(0, GridUnitType.Pixel);
                            UnitBlock.IsVisible = false;
                        }
                        else
                        {
                            UnitWrapGrid.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Auto);
                            UnitBlock.IsVisible = true;
                        }
                    })
                    .DisposeWith(d);

                // Events are marshalled onto the view model's main-thread scheduler before they
                // change InternalValue.
                Observable.FromEventPattern(Input, "ValueChanged")
                    .ObserveOn(ViewModel.MainThreadScheduler)
                    .Select(x => x.EventArgs as NumericUpDownValueChangedEventArgs)
                    .Subscribe(x =>
                    {
                        if (x is null || ViewModel is null) return;
                        ViewModel.InternalValue = x.NewValue;
                    })
                    .DisposeWith(d);

                ViewModel.SetViewValue
                    .ObserveOn(ViewModel.MainThreadScheduler)
                    .Subscribe(x =>
                    {
                        Input.Value = x;
                    })
                    .DisposeWith(d);

                Disposable
                    .Create(() => { })
                    .DisposeWith(d);

                // Called last, after every subscription exists, so values it pushes can reach the
                // view.
                ViewModel.OnRefresh();
            });
        }
    }
}
