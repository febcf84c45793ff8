/*
 * Holds the open tabs of a home screen, starting with one tab that takes over any file path left
 * in App.OpenWithFile. Activation wires up three things: a flag that is true while more than one
 * tab exists, a command that appends and selects a new tab, and a main-thread subscription that
 * opens a tab for each .ccf path from App.OpenTabForFile. RemoveTab lets the tab refuse to close,
 * moves the selection if needed, then disposes and removes the tab.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Customizer.Models;
using FluentAvalonia.UI.Controls;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Enumerable = System.Linq.Enumerable;

namespace Customizer.ViewModels;

public sealed class HomeViewModel : RoutingViewModelBase
{
    [Reactive] public TabItemModel SelectedItem { get; set; }

    public ReactiveCommand<Unit, Unit> AddTabCommand { get; private set; }
    public ObservableCollection<TabItemModel> TabItems { get; private set; }
    private ObservableAsPropertyHelper<bool> _canCloseTabs;
    public bool CanCloseTabs => _canCloseTabs.Value;

    public HomeViewModel() : base("Home")
    {
        if (!string.IsNullOrEmpty(App.OpenWithFile))
        {
            TabItems = new ObservableCollection<TabItemModel> { new("Home", App.OpenWithFile) { Icon = new FASymbolIconSource { Symbol = FASymbol.Home } } };
            // Clearing the static path means a later HomeViewModel starts with a plain tab instead
            // of reopening the same file.
            App.OpenWithFile = string.Empty;
        }
        else
        {
            TabItems = new ObservableCollection<TabItemModel> { new("Home") { Icon = new FASymbolIconSource { Symbol = FASymbol.Home } } };
        }

        SelectedItem = TabItems.Last();

        this.WhenActivated(d =>
        {
            // Recomputed on each Count change: two tabs give true, one tab gives false.
            _canCloseTabs = this.WhenAnyValue(x => x.TabItems.Count)
                .Select(x => x > 1)
                .ToProperty(this, nameof(CanCloseTabs), initialValue: true)
                .DisposeWith(d);

            AddTabCommand = ReactiveCommand.Create(() =>
            {
                var model = new TabItemModel("Home")
                {
                    Icon = new FASymbolIconSource { Symbol = FASymbol.Home }
                };

                TabItems.Add(model);
                SelectedItem = model;

            }, null, null).DisposeWith(d);

            App.OpenTabForFile
                .ObserveOn(MainThreadScheduler)
                .Subscribe(openingFilePath =>
                {
                    // check if the opening file is a saved file
                    if (openingFilePath.EndsWith(".ccf", StringComparison.OrdinalIgnoreCase))
                    {
                        // Reached only when the path ends in .ccf, ignoring case, so "a.CCF" opens
                        // a tab while other paths are dropped.
                        var model = new TabItemModel("Home", openingFilePath)
                        {
                            Icon = new FASymbolIconSource { Symbol = FASymbol.Home }
                        };

                        TabItems.Add(model);
                        SelectedItem = model;
                    }
                })
                .DisposeWith(d);

        });
    }

    public async void RemoveTab(TabItemModel item)
    {
        // allow the TabContent to handle the close event.
        var result = await item.BeforeClose(this);
        if (!result) return;

        if (SelectedItem?.Equals(item) == true)
        {
            // Picks the last remaining tab; if item is the only tab, next is null and nothing
            // stays selected.
            var next = TabItems.LastOrDefault(x => !x.Equals(item));
            SelectedItem = next;
        }

        item.Dispose();
        TabItems.Remove(item);
    }
}
