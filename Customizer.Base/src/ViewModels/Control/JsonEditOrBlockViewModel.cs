/*
 * Represents one OR block of a JSON condition editor as a list of AND rows that are built in the
 * background and added on the UI thread. On first activation, each stored conjunct becomes a row
 * view model, one every 100 ms on the task pool. Rows are appended on the main thread, and loading
 * ends when the sequence completes. Adding, removing and the separator flag are also applied on
 * the main thread, removing the last row asks the parent to drop the whole block, and
 * GenerateStatement rebuilds the disjunct from the rows in order.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Windows.Input;
using BeldaVan.Models;
using Customizer.Interfaces;
using Customizer.ViewModels.Parameter;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Customizer.ViewModels.Control
{
    public sealed class JsonEditOrBlockViewModel : ViewModelBase
    {
        private JsonEditViewModel _parent;

        /// <summary>
        /// Set only when the row load completes, so a later activation skips reloading and keeps
        /// the existing rows.
        /// </summary>
        private bool _loaded;

        // ReSharper disable once InconsistentNaming
        private AddressData[] AvailableAddresses { get; }

        [Reactive]
        public bool ShowSeparator { get; private set; }

        [Reactive]
        public ObservableCollection<JsonEditAndBlockViewModel> AndItems { get; private set; }

        // ReSharper disable once InconsistentNaming
        private IProductHost Host { get; }

        public ICommand AddAndCommand { get; private set; }

        [Reactive]
        public bool IsLoading { get; private set; }
        
        public JsonEditOrBlockViewModel(IProductHost host, JsonEditViewModel parent, DisjunctStatement statement, AddressData[] availableAddresses, bool showSeparator = true)
            : base(nameof(JsonEditOrBlockViewModel))
        {
            IsLoading = true;
            Host = host;
            AvailableAddresses = availableAddresses;
            _parent = parent;
            IsLoading = true;
            AndItems = new ObservableCollection<JsonEditAndBlockViewModel>();
            ShowSeparator = showSeparator;

            this.WhenActivated(d =>
            {
                if (_loaded)
                {
                    IsLoading = false;
                }
                else
                {
                    IsLoading = true;
                    // Clearing first matters when an earlier load was cut off by deactivation: its
                    // subscription was disposed before completion, so _loaded is still false and
                    // the rows are rebuilt from scratch.
                    AndItems.Clear();
                    InitAndStatements(statement.ConjunctStatements).ObserveOn(MainThreadScheduler)
                        .Subscribe(x => AndItems.Add(x), () =>
                        {
                            IsLoading = false;
                            _loaded = true;
                        }).DisposeWith(d);
                }

                // Recreated on every activation and enabled only while no load is running. The new
                // row compares the first available address with itself, and First throws if there
                // are no addresses.
                AddAndCommand = ReactiveCommand.Create(() =>
                {
                    var key = AvailableAddresses.First().GetJsonValue();
                    var newStatement = new ConjunctStatement(key, ConditionalStatementOperator.Equal, key);
                    AndItems.Add(new JsonEditAndBlockViewModel(Host, this, newStatement, AvailableAddresses));
                }, this.WhenAnyValue(x=>x.IsLoading,(loading)=>!loading))
                    .DisposeWith(d);
            });
        }

        private IObservable<JsonEditAndBlockViewModel> InitAndStatements(System.Collections.Generic.IList<ConjunctStatement> statements)
        {
            // Holds the latest row for a subscriber that attaches after production has started;
            // earlier rows are not replayed.
            var ret = new ReplaySubject<JsonEditAndBlockViewModel>(1);

            Observable.Start(() =>
            {
                try
                {
                    foreach (var statement in statements)
                    {
                        ret.OnNext(new JsonEditAndBlockViewModel(Host, this, statement, AvailableAddresses));
                        Thread.Sleep(100);
                    }

                    ret.OnCompleted();
                    return;
                }
                catch (Exception ex)
                {
                    // A failure while building a row ends the sequence with the error instead of
                    // completing it.
                    ret.OnError(ex);
                }
            }, TaskPoolScheduler);

            return ret;
        }

        public void Update(bool showSeparator)
        {
            Scheduler.Schedule(MainThreadScheduler, () =>
            {
                ShowSeparator = showSeparator;
            });
        }

        public void RemoveAndStatement(JsonEditAndBlockViewModel item)
        {
            // Removing the only row would leave an empty AND list, so the whole OR block is
            // removed from the parent instead.
            if (AndItems.Count <= 1)
            {
                _parent.RemoveOrStatement(this);
            }
            else
            {
                Scheduler.Schedule(MainThreadScheduler, () =>
                {
                    AndItems.Remove(item);
                });
            }
        }

        public DisjunctStatement GenerateStatement()
        {
            var statement = new DisjunctStatement();
            statement.ConjunctStatements.AddRange(AndItems.Select(x=>x.GenerateStatement()));
            return statement;
        }
    }
}
