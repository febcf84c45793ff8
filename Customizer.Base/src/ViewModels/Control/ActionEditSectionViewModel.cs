/*
 * A view model for one named section of an action editor. It lists the action types offered for
 * adding and the action items loaded from saved JSON. The constructor narrows the display's action
 * types to those present in the current product version's value map, and keeps a parallel array of
 * their numeric keys. On first activation, items are built on a task-pool thread and added to
 * Items on the main thread. Items can then be added through AddItemCommand, which works from a
 * list index, and removed through RemoveActionItem. GenerateResult joins each item's JSON into one
 * property fragment.
 */
using Avalonia.Collections;
using FluentAvalonia.UI.Controls;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ReactiveUI.Validation.Abstractions;
using ReactiveUI.Validation.Extensions;
using Splat;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
using Unit = System.Reactive.Unit;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text.Json;
using System.Threading;
using System.Windows.Input;
using Generated;
using Customizer.Interfaces;
using Customizer.ViewModels.Control.ActionItem;
using Customizer.ViewModels.Parameter;

namespace Customizer.ViewModels.Control
{
    public sealed class ActionEditSectionViewModel : ViewModelBase
    {
        /// <summary>
        /// Kept parallel to ActionTypes: position i holds the numeric key whose name sits at
        /// ActionTypes[i]. This lets an index from the type list be turned back into a key.
        /// </summary>
        private int[] _actionTypeValues = Array.Empty<int>();
        private readonly ActionEditViewModel _parent;
        private readonly string _sectionKey;

        /// <summary>
        /// Set only when loading completes without error, so a failed load is retried on the next
        /// activation. A successful load is never repeated.
        /// </summary>
        private bool _loaded;

        [Reactive] public string Header { get; private set; }

        [Reactive] public string? Comment { get; private set; }

        [Reactive] public ObservableCollection<string> ActionTypes { get; private set; }

        [Reactive] public ObservableCollection<ActionEditItemViewModel> Items { get; private set; }

        [Reactive] public bool IsLoading { get; private set; }

        [Reactive] public EventType EventType { get; private set; }

        public ReactiveCommand<int, Unit> AddItemCommand { get; private set; }

        public IProductHost Host { get; }

        public ActionEditSectionViewModel(IProductHost host,
            ActionEditViewModel parent,
            int sectionIndex,
            object[] sectionData, 
            DisplayTypeActionEdit displayData)
            : base("ActionEditSectionViewModel")
        {
            IsLoading = true;

            Host = host;
            _parent = parent;

            EventType = _parent.EventType;

            // Loading logic
            IsLoading = true;

            // Arguments
            var section = displayData.Sections[sectionIndex];
            _sectionKey = section.Key;

            // Constructor logic
            Header = Host.GetResource(section.NameKey);

            var comm = Host.GetResource(section.CommentKey ?? string.Empty);
            // A comment that is blank or only whitespace is stored as null.
            Comment = !string.IsNullOrWhiteSpace(comm) ? comm : null;

            // Maps each type key string to its numeric value for the product's current version.
            // The reverse lookups below depend on these values being castable to int.
            var actionTypeMap = Host.Product.Versions[Host.Product.CurrentVersion].ValueMap()[displayData.ActionTypeMap];
            var actionTypeKey = displayData.ActionTypeKey;


            // Keeps only the display action types whose key appears as a value in the map. For
            // example, if the map is {"ACTION_FAULT":4} and the display types are keyed 4 and 7,
            // only type 4 is listed, and _actionTypeValues becomes [4].
            var actionTypes = displayData.ActionTypes.Where(x => actionTypeMap.Any(i => (int)i.Value == x.Key));

            ActionTypes = new ObservableCollection<string>();

            List<int> ints = new List<int>();
            foreach (var at in actionTypes)
            {
                ActionTypes.Add(Host.GetResource(at.Value.NameKey));
                ints.Add(at.Key);
            }

            _actionTypeValues = ints.ToArray();



            Items = new ObservableCollection<ActionEditItemViewModel>();


            // Activation logic
            this.WhenActivated(d =>
            {
                if (_loaded)
                {
                    IsLoading = false;
                }
                else
                {
                    IsLoading = true;
                    // Clearing here drops partial items left from an earlier failed load before
                    // loading again.
                    Items.Clear();

                    // Loaded on activation so it happens on the main thread

                    InitActionItems(actionTypeKey, actionTypeMap, sectionData, displayData)
                    .ObserveOn(MainThreadScheduler)
                    .Subscribe(x =>
                    {
                        Items.Add(x);
                    }, ex =>
                    {
                        // On error, loading stops but _loaded stays false. Items that were already
                        // added remain until the next activation clears them.
                        this.Log().Error(ex, $"Section {Header}, failed to load action items");
                        IsLoading = false;
                    }, () =>
                    {
                        IsLoading = false;
                        _loaded = true;
                    })
                    .DisposeWith(d);
                }

                // Command Constructors
                AddItemCommand = ReactiveCommand.Create<int>(x =>
                {
                    // An index of -1 means no type is selected, so nothing is added. The command
                    // can only execute while IsLoading is false.
                    if (x == -1)
                    {
                        return;
                    }

                    // Using the example above, index 0 gives 4, and the reverse lookup in the map
                    // then finds "ACTION_FAULT".
                    var newItemTypeVal = _actionTypeValues[x];
                    var actionType = displayData.ActionTypes[newItemTypeVal];
                    var typeKey = actionTypeMap.First(a => (int)a.Value == newItemTypeVal).Key;

                    var newItem = new ActionEditItemViewModel(Host, this, typeKey, actionType, newItemTypeVal);
                    Items.Add(newItem);
                }, this.WhenAnyValue(x => x.IsLoading, loading => !loading)).DisposeWith(d);
            });
        }

        private IObservable<ActionEditItemViewModel> InitActionItems(string actionTypeKey, Dictionary<string, object> actionTypeMap, object[] sectionData, DisplayTypeActionEdit displayData)
        {
            // A replay subject with a buffer of one, which the background work feeds as items are
            // built.
            var ret = new ReplaySubject<ActionEditItemViewModel>(1);

            Observable.Start(() =>
            {
                try
                {
                    // If sectionData is null, the comparison with a null length is false, so the
                    // loop is skipped and the sequence completes with no items.
                    for (int i = 0; i < sectionData?.Length; i++)
                    {
                        var sData = (JsonElement)sectionData[i];

                        if (sData.ValueKind != JsonValueKind.Object)
                        {
                            this.Log().Warn($"Section {Header}, Item Index {i}, is not a valid JSON object and will be ignored: {sData.ToString()}");
                            // Each step waits 100 ms, including skipped entries, which spaces out
                            // the items sent to the main thread.
                            Thread.Sleep(100);
                            continue;
                        }

                        if (!sData.TryGetProperty(actionTypeKey, out var itemData))
                        {
                            this.Log().Warn($"Section {Header}, Item Index {i}, is missing \"{actionTypeKey}\" and will be ignored: {sData.ToString()}");
                            Thread.Sleep(100);
                            continue;
                        }

                        // Throws if the value is not a 32-bit number. The dictionary lookup and
                        // First also throw when the value is unknown. All of these end in the
                        // catch block, which turns them into OnError and ends the whole load.
                        var typeVal = itemData!.GetInt32();

                        var actionType = displayData.ActionTypes[typeVal];
                        var typeKey = actionTypeMap.First(x => (int)x.Value == typeVal).Key;

                        ret.OnNext(new ActionEditItemViewModel(Host, this, typeKey, actionType, sData, typeVal));
                        Thread.Sleep(100);
                    }

                    ret.OnCompleted();
                }
                catch (Exception ex)
                {
                    ret.OnError(ex);
                }
            }, TaskPoolScheduler);
            
            return ret;
        }

        public void RemoveActionItem(ActionEditItemViewModel item)
        {
            // Scheduled on the main thread so that the bound collection only changes there.
            MainThreadScheduler.Schedule(() =>
            {
                Items.Remove(item);
            });
        }

        /// <summary>
        /// Builds a property fragment, not a full object, and skips blank item results. For
        /// example, with key "onStart" and item results "{a}", "" and "{b}", the output is
        /// "onStart":[{a},{b}]. With no items, the output is "onStart":[].
        /// </summary>
        public string GenerateResult()
        {
            var itemsStarted = false;
            var ret = $"\"{_sectionKey}\":[";
            foreach (var i in Items)
            {
                var itemString = i.GenerateResult();

                if (!string.IsNullOrWhiteSpace(itemString))
                {
                    if (itemsStarted)
                    {
                        ret += ",";
                    }

                    ret += itemString;
                    itemsStarted = true;
                }
            }
            ret += "]";

            return ret;
        }
    }
}
