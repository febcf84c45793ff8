/*
 * Drives a dropdown for one parameter, or for one property of an event, held by the host.
 * OnRefresh reads the parameter and builds the display Items from a named value map. It also
 * builds a parallel _values array of raw values, then pushes the selected index through
 * SetViewValue. When the view changes ViewInputValue, the subscription set up on activation maps
 * that index back through _values, validates the raw value, stores its scaled form and asks the
 * host to refresh. The isRefreshing, valueUpdating and initialized flags keep these two directions
 * from feeding each other.
 */
using Generated;
using Customizer.Interfaces;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Reactive.Disposables;
using System.Reactive.Subjects;

namespace Customizer.ViewModels.Parameter
{
    public sealed class DropdownViewModel : ParameterViewModelBase
    {
        /// <summary>
        /// Carries the index to select in the view. Only OnRefresh feeds it, and it carries -1 when
        /// the current raw value is not in _values.
        /// </summary>
        private readonly Subject<int?> _setViewValueSubject;
        /// <summary>
        /// Raw value for the entry of Items at the same index, so both are replaced together in
        /// OnRefresh.
        /// </summary>
        private int[] _values;
        private bool isRefreshing;
        private bool valueUpdating;
        private bool initialized;

        public IObservable<int?> SetViewValue => _setViewValueSubject;

        [Reactive]
        public int ViewInputValue { get; set; }

        [Reactive]
        public string Header { get; private set; }

        [Reactive]
        public string Comment { get; private set; }

        [Reactive]
        public ObservableCollection<string> Items { get; private set; }

        [Reactive]
        public bool IsEnabled { get; private set; }

        [Reactive]
        public bool ShowIndicator { get; private set; }

        [Reactive]
        public string IndicatorMessage { get; private set; }

        [Reactive]
        public IndicatorIconType IndicatorIconType { get; private set; }

        public DropdownViewModel(IProductHost host, string eventKey, string eventPropertyKey) : base(host, eventKey, eventPropertyKey)
        {
            _setViewValueSubject = new();
            Items = new();
            _values = Array.Empty<int>();

            CtorInit();
        }

        public DropdownViewModel(IProductHost host, string key) : base(host, key)
        {
            _setViewValueSubject = new();
            Items = new();
            _values = Array.Empty<int>();

            CtorInit();
        }

        private void CtorInit()
        {
            this.WhenActivated(d =>
            {
                // WhenAnyValue emits the current ViewInputValue as soon as it is subscribed.
                // Keeping initialized false until Subscribe returns drops that first emission, so
                // activation alone does not write the parameter.
                initialized = false;
                this.WhenAnyValue(x => x.ViewInputValue).Subscribe(x =>
                {
                    if (isRefreshing || valueUpdating || !initialized) return;
                    valueUpdating = true;

                    // The view index is turned back into the raw value it stands for, e.g. index 1
                    // with _values [0, 5] gives 5.
                    uint value = (uint)_values[x];
                    var parameter = IsEvent ? Host.GetEventProperty(Key, PropertyKey) : Host.GetParameter(Key);
                    if (parameter.ValidateRaw(Host.CurrentData, value, out double newScaled))
                    {
                        parameter.ValueScaled = newScaled;
                    }

                    // Cleared before the host call so that a refresh it leads to is not skipped by
                    // the valueUpdating guard in OnRefresh.
                    valueUpdating = false;
                    if (IsEvent)
                    {
                        Host.RequestRefresh();
                    }
                    else
                    {
                        Host.VerifyAndRefresh(parameter);
                    }
                }).DisposeWith(d);
                initialized = true;
            });
        }

        public override void OnRefresh()
        {
            // Skips a refresh started while one is running or while a view edit is being written,
            // so the view and the parameter don't update each other in a loop.
            if (isRefreshing || valueUpdating) return;
            isRefreshing = true;

            var parameter = IsEvent ? Host.GetEventProperty(Key, PropertyKey) : Host.GetParameter(Key);
            var displayType = (DisplayTypeDropdown)parameter.DisplayType;

            Header = Host.GetResource(parameter.NameKey);
            var comment = Host.GetResource(parameter.CommentKey ?? string.Empty);
            Comment = string.IsNullOrWhiteSpace(comment) ? null : comment;
            IsEnabled = parameter != null && !parameter.IsReadOnly && parameter.IsEnabled;

            var items = new List<string>();
            var values = new List<int>();
            // Each value map entry becomes one item, with its key resolved as a resource for the
            // text and its value converted to int. E.g. entries A→0 and B→5 give Items [text of A,
            // text of B] and _values [0, 5].
            foreach (var item in Host.CurrentData.ValueMap()[displayType.ValueMap])
            {
                items.Add(Host.GetResource(item.Key));
                values.Add(Convert.ToInt32(item.Value));
            }
            Items = new(items);
            _values = values.ToArray();

            // Only the first ShowIndicatorValidator counts. With none, ShowIndicator is false and
            // the previous message and icon stay as they were.
            var indicator = parameter.Validators?.OfType<ShowIndicatorValidator>().FirstOrDefault()?.Args;
            ShowIndicator = indicator?.ShouldShowIndicator == true;
            if (indicator != null)
            {
                IndicatorMessage = Host.GetResource(indicator.IndicatorMessageKey);
                IndicatorIconType = ShowIndicatorValidatorArgs.GetIndicatorIconType(indicator.IndicatorTypeString);
            }

            uint value = Convert.ToUInt32(parameter.ValueRaw);
            // With _values [0, 5], a raw value of 5 gives index 1, and a raw value missing from
            // the map gives -1.
            int index = Array.IndexOf(_values, (int)value);

            // isRefreshing is still set here, so a ViewInputValue change caused by this push is
            // ignored by the activation subscription.
            _setViewValueSubject.OnNext(index);
            isRefreshing = false;
        }
    }
}
