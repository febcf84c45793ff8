/*
 * Shows a numeric parameter as four decimal digits and writes edits back to the host. OnRefresh
 * splits the scaled value into digits and pushes them through SetViewValue. On activation, a
 * subscription to ViewInputValue validates each edit, stores it and asks the host to verify and
 * refresh. The isRefreshing and valueUpdating flags keep the two paths from feeding each other.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Generated;
using Customizer.Interfaces;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Customizer.ViewModels.Parameter
{
    public sealed class PinControlViewModel : ParameterViewModelBase
    {
        private readonly Subject<(int thousands, int hundreds, int tens, int ones)> _setViewValueSubject = new();

        private bool isRefreshing;

        private bool valueUpdating;

        private bool initialized;

        public IObservable<(int thousands, int hundreds, int tens, int ones)> SetViewValue => _setViewValueSubject;

        [Reactive]
        public decimal? ViewInputValue { get; set; }

        [Reactive]
        public string Header { get; private set; }

        [Reactive]
        public string Comment { get; private set; }

        [Reactive]
        public bool IsEnabled { get; private set; }

        public PinControlViewModel(IProductHost host, string key) : base(host, key)
        {
            this.WhenActivated(d =>
            {
                // WhenAnyValue emits the current value as soon as it is subscribed; with
                // initialized still false, that first emission is ignored, so activation alone
                // writes nothing.
                initialized = false;
                this.WhenAnyValue(x => x.ViewInputValue)
                    .Subscribe(x =>
                    {
                        if (isRefreshing || valueUpdating || !initialized)
                        {
                            return;
                        }

                        valueUpdating = true;

                        // A null input stays NaN and skips the write, but the host is still asked
                        // to verify and refresh.
                        var value = double.NaN;
                        if (x.HasValue)
                        {
                            value = (double)x.Value;
                        }

                        var p = Host.GetParameter(Key);

                        if (!double.IsNaN(value) && p.ValidateScaled(Host.CurrentData, value, out var scaledValue))
                        {
                            p.ValueScaled = scaledValue;
                        }

                        // Cleared before VerifyAndRefresh so that an OnRefresh reached through it
                        // is not skipped.
                        valueUpdating = false;

                        Host.VerifyAndRefresh(p);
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

            var p = Host.GetParameter(Key);
            Header = Host.GetResource(p.NameKey);
            
            var c = Host.GetResource(p.CommentKey ?? string.Empty);
            Comment = !string.IsNullOrWhiteSpace(c) ? c : null;
            IsEnabled = !(p is not { IsReadOnly: false, IsEnabled: true });
            // Convert.ToInt32 rounds ties to even and throws beyond the int range. Only the lowest
            // four digits survive: 12345 gives 2, 3, 4, 5.
            var value = Convert.ToInt32((double)p.ValueScaled);
            var thousands = value / 1000 % 10;
            var hundreds = value / 100 % 10;
            var tens = value / 10 % 10;
            var ones = value % 10;
            _setViewValueSubject.OnNext((thousands, hundreds, tens, ones));

            isRefreshing = false;
        }
    }
}
