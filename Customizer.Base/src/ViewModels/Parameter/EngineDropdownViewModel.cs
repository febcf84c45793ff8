/*
 * Works like the generic dropdown, but its choices are the product's engines. OnRefresh lists the
 * engines sorted by their resolved names and keeps their ids in _values at matching indexes, then
 * pushes the index of the current raw value. A selection from the view is mapped back to an engine
 * id, validated and stored. Engine data is reloaded only when the scaled value actually changed,
 * and the host then verifies and refreshes.
 */
using Generated;
using Customizer.Interfaces;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Linq;
using BeldaVan;

namespace Customizer.ViewModels.Parameter
{
    public sealed class EngineDropdownViewModel : ParameterViewModelBase
    {
        private readonly Subject<int?> _setViewValueSubject;
        /// <summary>
        /// Engine id for the entry of Items at the same index.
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

        public EngineDropdownViewModel(IProductHost host, string key) : base(host, key)
        {
            _setViewValueSubject = new();
            Items = new();
            _values = Array.Empty<int>();

            this.WhenActivated(d =>
            {
                // Drops the value WhenAnyValue emits at once on subscribe, so activation alone
                // does not select an engine or reload engine data.
                initialized = false;
                this.WhenAnyValue(x => x.ViewInputValue).Subscribe(x =>
                {
                    if (isRefreshing || valueUpdating || !initialized) return;
                    valueUpdating = true;

                    uint value = Convert.ToUInt32(_values[x]);
                    var parameter = Host.GetParameter(Key);
                    if (parameter.ValidateRaw(Host.CurrentData, value, out double newScaled))
                    {
                        // Compared before assigning so that LoadEngineData runs only on a real
                        // change, not when the same engine is picked again.
                        var changed = parameter.ValueScaled != newScaled;
                        parameter.ValueScaled = newScaled;
                        if (changed)
                        {
                            Host.Product.LoadEngineData();
                        }
                    }

                    // Cleared before VerifyAndRefresh so a refresh it leads to passes the
                    // valueUpdating guard in OnRefresh.
                    valueUpdating = false;
                    Host.VerifyAndRefresh(parameter);
                }).DisposeWith(d);
                initialized = true;
            });
        }

        public override void OnRefresh()
        {
            // Stops re-entry while refreshing or while a selection is being written back.
            if (isRefreshing || valueUpdating) return;
            isRefreshing = true;

            var parameter = Host.GetParameter(Key);
            Header = Host.GetResource(parameter.NameKey);
            var comment = Host.GetResource(parameter.CommentKey ?? string.Empty);
            Comment = string.IsNullOrWhiteSpace(comment) ? null : comment;
            IsEnabled = parameter != null && !parameter.IsReadOnly && parameter.IsEnabled;

            var items = new List<string>();
            var values = new List<int>();
            // Pairs each engine with its resolved name and sorts by the lowercased name. E.g.
            // names "beta" and "Alpha" with ids 7 and 3 give Items [Alpha, beta] and _values [3,
            // 7].
            foreach(var engine in Host.Product.GetEngines().Select(x => (x, Host.GetResource(x.NameKey))).OrderBy(x => x.Item2.ToLower()))
            {
                items.Add(engine.Item2);
                values.Add(engine.x.Id);
            }
            Items = new(items);
            _values = values.ToArray();


            uint value = (uint)parameter.ValueRaw;
            // With _values [3, 7], a raw value of 7 selects index 1, and an id not among the
            // engines gives -1.
            int index = Array.IndexOf(_values, (int)value);

            // isRefreshing is still set, so a ViewInputValue change caused by this push is
            // ignored.
            _setViewValueSubject.OnNext(index);
            isRefreshing = false;
        }
    }
}
