/*
 * Binds a database-write action view to its view model each time it is activated. The view model
 * receives the search dialog and info controls and fills the variable list. A search autocomplete
 * box is then given a fresh string collection and a word-by-word filter. A user's pick in the box
 * closes the dialog with that name, and the dialog's result is copied into the selected variable.
 */
using System;
using Avalonia.Controls;
using Avalonia.ReactiveUI;
using Avalonia.Markup.Xaml;
using Customizer.Controls.Widgets;
using ReactiveUI;
using Customizer.ViewModels.Control.ActionItem;
using System.Reactive;
using System.Linq;
using System.Reactive.Linq;
using Customizer.Controls.Utils;
using Models.Stream.Options;

namespace Customizer.Views.Control.ActionItem;

public partial class DatabaseWriteView : ViewBase<DatabaseWriteViewModel>
{
    public DatabaseWriteView()
    {
        this.WhenActivated(d =>
        {
            this.ViewModel!.Initialize(VariableSearchDialog, VariableInfo, CompareValInfo);

            // initialize Dialog Result
            this.ViewModel!.WhenAnyValue(t => t.VariableSearchDialog!.Result)!.Subscribe(varName => ViewModel!.SelectedVariable = varName);

            // re-initialize the dialog if need be
            this.ViewModel.InitializeDialogAction = (dialog) => this.VariableSearchDialog = dialog;

            // initialize the variable name search list
            this.ViewModel!.PopulateBoxWithVariables(VariableBox);
            // initialize the search autocompletebox
            // apply items and converters
            SearchBox!.ItemsSource = this.ViewModel.VariableBox =
                                         new System.Collections.ObjectModel.ObservableCollection<string>();
            SearchBox.ValueMemberBinding = null;

            // selecting items
            EventHandler<SelectionChangedEventArgs> selectionHandler = (s, e) =>
            {
				// Only user-made selections whose text actually changed close the dialog, passing
				// the new text as its result.
				if (e is UserSelectedTextBoxSelectionChangedEventArgs args && args.OldSelectedText != args.NewSelectedText)
					VariableSearchDialog.ClosingCommand.Execute(args.NewSelectedText);
            };
            // Kept as a named delegate so the closing command can detach this exact handler.
            SearchBox.SelectionChanged += selectionHandler;

            // Filters
            SearchBox.TextFilter = (search, s) =>
            {
                if (s is null)
                    return false;

                // Every space-separated word must occur, ignoring case: "foo bar" matches
                // "BarFooBaz" but not "FooBaz"; a double space gives an empty word, which always
                // matches.
                var split = search.Split(' ');
                foreach (var word in split)
                    if (!s.Contains(word, StringComparison.OrdinalIgnoreCase))
                        return false;

                return true;
            };

            // hook up the search event listeners
            this.ViewModel!.WhenAnyValue(v => v.SearchInput).Throttle(TimeSpan.FromSeconds(0.3))
                .Skip(1).SubscribeAsync(async x => await this.ViewModel!.RunNameSearch());

            // on close
            this.VariableSearchDialog!.OnClosingCommand = ReactiveCommand.Create(() =>
            {
                    // After the dialog closes, later selections no longer run its closing command.
                    SearchBox.SelectionChanged -= selectionHandler;
            });
        });

        // The activation block is only registered here, so it runs after this load has created the
        // named controls.
        AvaloniaXamlLoader.Load(this);
    }
}
