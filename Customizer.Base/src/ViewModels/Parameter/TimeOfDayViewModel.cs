/*
 * Edits a time-of-day parameter as a nullable TimeSpan, storing it as a number of minutes
 * converted through the host's units. On activation, a subscription to InternalValue turns the
 * edited time into minutes, converts it to the default unit, validates and stores it, then asks
 * the host to refresh. OnRefresh goes the other way: it converts the stored scaled value for
 * display and pushes it through SetViewValue as minutes. Along with it, OnRefresh sets the header,
 * comment, enabled state and a fixed 24-hour clock format. The isRefreshing and valueUpdating
 * flags stop each path from re-entering the other.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Generated;
using Customizer.Interfaces;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Customizer.ViewModels.Parameter
{
    public sealed class TimeOfDayViewModel : ParameterViewModelBase
    {
        private readonly Subject<TimeSpan?> SetViewValueSubject = new();

        private bool isRefreshing;

        private bool valueUpdating;

        private bool initialized;

        public IObservable<TimeSpan?> SetViewValue => SetViewValueSubject;

        [Reactive]
        public TimeSpan? InternalValue { get; set; }

        [Reactive]
        public bool IsEnabled { get; set; }

        [Reactive]
        public string Header { get; set; }

        [Reactive]
        public string Comment { get; set; }

        [Reactive]
        public string ClockFormat { get; set; }

        public TimeOfDayViewModel(
            IProductHost host,
            string parameterKey,
            IScheduler mainThreadScheduler = null,
            IScheduler taskPoolScheduler = null)
            : base(host, parameterKey, mainThreadScheduler, taskPoolScheduler)
        {
            CtorInit();
        }

        public TimeOfDayViewModel(
            IProductHost host,
            string eventKey,
            string propertyKey,
            IScheduler mainThreadScheduler = null,
            IScheduler taskPoolScheduler = null)
            : base(host, eventKey, propertyKey, mainThreadScheduler, taskPoolScheduler)
        {
            // Only the parameter-key constructor sets up the edit subscription; this one throws
            // NotSupportedException.
            throw new NotSupportedException();
        }

        private void CtorInit()
        {
            this.WhenActivated(d =>
            {
                // initialized stays false while WhenAnyValue emits its current value on
                // subscription, so activation alone writes nothing.
                initialized = false;
                this.WhenAnyValue(x => x.InternalValue)
                    .Subscribe(x =>
                    {
                        if (isRefreshing || valueUpdating || !initialized)
                        {
                            return;
                        }

                        valueUpdating = true;

                        // IsEvent selects an event property addressed by Key and PropertyKey
                        // instead of a plain parameter; OnRefresh makes the same choice.
                        var p = IsEvent ? Host.GetEventProperty(Key, PropertyKey) : Host.GetParameter(Key);

                        var value = double.NaN;
                        if (x.HasValue)
                        {
                            // For example, 07:30 becomes 450 minutes; a null time stays NaN and
                            // nothing is written.
                            value = x.Value.TotalMinutes;
                        }

                        if (!double.IsNaN(value))
                        {
                            value = Host.ConvertToDefaultUnit(p, value)!.Value;
                            // An OverflowException from validation is swallowed, leaving the
                            // stored value unchanged; the refresh below still runs.
                            try
                            {
                                if (p.ValidateScaled(Host.CurrentData, value,
                                        out var scaledValue))
                                {
                                    p.ValueScaled = scaledValue;
                                }
                            }
                            catch (OverflowException)
                            {
                            }
                        }

                        valueUpdating = false;

                        // Event properties trigger a general refresh, while parameters get a
                        // verify-and-refresh of the changed one.
                        if (IsEvent)
                        {
                            Host.RequestRefresh();
                        }
                        else
                        {
                            Host.VerifyAndRefresh(p);
                        }
                    })
                    .DisposeWith(d);

                initialized = true;
            });
        }

        public override void OnRefresh()
        {
            if (isRefreshing || valueUpdating)
            {
                return;
            }

            isRefreshing = true;

            var p = IsEvent ? Host.GetEventProperty(Key, PropertyKey) : Host.GetParameter(Key);
            Header = Host.GetResource(p.NameKey);

            var c = Host.GetResource(p.CommentKey ?? string.Empty);
            Comment = !string.IsNullOrWhiteSpace(c) ? c : null;
            IsEnabled = p is { IsReadOnly: false, IsEnabled: true };

            var scaledValue = (double)p.ValueScaled;
            // The display value is taken as minutes: 90 becomes 01:30.
            var value = (double)Host.ConvertForDisplay(p, scaledValue)!.Value;

            ClockFormat = "24HourClock";
            SetViewValueSubject.OnNext(TimeSpan.FromMinutes(value));

            isRefreshing = false;
        }
    }
}
