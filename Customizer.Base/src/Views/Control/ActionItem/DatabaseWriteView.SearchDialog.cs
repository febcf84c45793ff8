using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Customizer.Models;
using Customizer.ViewModels.Control.ActionItem;
using DynamicData;
using DynamicData.Binding;
using FluentAvalonia.UI.Controls;
using FluentAvalonia.UI.Media.Animation;
using ReactiveUI;
using Splat;

namespace Customizer.Views.Control.ActionItem;

public partial class DatabaseWriteView : ViewBase<DatabaseWriteViewModel>
{
    private async void TryShiftFocusToTaskDialog(EventArgs args)
    {
        int count = 0;
        while (count < 20)
        {
            if (SearchBox.Focus())
            {
                break;
            }

            await Task.Delay(10);
            count++;
        }
    }

    private async void RequestShowDialog(RoutedEventArgs args)
    {
        if (ViewModel == null) return;

        // Preselect the item matching the current database index
        SearchBox.SelectedItem =
            ViewModel.SearchItems.First(x => x.TargetIndex == ViewModel.DatabaseIndex);

        // Hide parent TaskDialog border while the search dialog is shown
        var dialog = this.FindAncestorOfType<FATaskDialog>();
        var parentBorder = dialog?.FindDescendantOfType<Border>();
        if (parentBorder != null) parentBorder.IsVisible = false;

        // show variable selection dialog
        var response = await VariableSearchDialog.ShowAsync(true) as string;

        // Apply the selection only when the dialog was confirmed with 'Ok'
        if (response != null && response == "Ok" && ViewModel != null)
        {
            ApplySearch();

            if (SearchBox.SelectedItem != null)
            {
                var selected = (SearchBox.SelectedItem as AddressDataSearchModel)!;
                ViewModel.DatabaseIndex = selected.TargetIndex;

                this.Log().Info($"Selected variable: {selected.Title} {selected.TargetIndex}");
            }
            else 
            {
                this.Log().Warn("Selected variable was not applied due to invalid search result");
            }
        }
        
        // Restore TaskDialog border
        if (parentBorder != null) parentBorder.IsVisible = true;
    }

    private async Task<IEnumerable<object>> AsyncPopulator(string? searchText, CancellationToken cancellationToken)
    {
        List<AddressDataSearchModel>? source = ViewModel?.SearchItems;

        // Useful when parent dialog above is closing
        if (searchText == null || source == null || cancellationToken.IsCancellationRequested || ViewModel == null)
            return await Task.FromResult(Enumerable.Empty<object>());

        var searchResults = source
            .Where(x => x.SearchTerms.Any(term => term.Contains(searchText, StringComparison.OrdinalIgnoreCase)))
            .OrderBy(x => x.Title)
            .ThenBy(x => x.SubTitle);

        return await Task.FromResult(searchResults);
    }

    private void ApplySearch()
    {
        // Ignore if SearchBox already has a selection
        if (SearchBox.SelectedItem != null)
        {
            return;
        }

        var txt = SearchBox.Text;
        if (string.IsNullOrWhiteSpace(txt)) return;

        // Get first filtered item matching current search text
        var model = SearchBox.ItemsSource?
            .OfType<AddressDataSearchModel>()
            .FirstOrDefault(x => x?.SearchTerms.Any(term => term.Contains(txt, StringComparison.OrdinalIgnoreCase)) == true);

        // Select any that match search text
        if (model != null)
        {
            SearchBox.SelectedItem = model;
        }
    }

#if false // Avalonia's name generator writes InitializeComponent and the fields
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }
        MainGrid = this.FindNameScope()?.Find<Grid>("MainGrid");
        VariableInfo = this.FindNameScope()?.Find<FAInfoBadge>("VariableInfo");
        VariableTitle = this.FindNameScope()?.Find<TextBlock>("VariableTitle");
        VariableBoxWrapper = this.FindNameScope()?.Find<Grid>("VariableBoxWrapper");
        VariableBox = this.FindNameScope()?.Find<ComboBox>("VariableBox");
        VariableSearchButton = this.FindNameScope()?.Find<Button>("VariableSearchButton");
        InnerGrid = this.FindNameScope()?.Find<Grid>("InnerGrid");
        CompareValInfo = this.FindNameScope()?.Find<FAInfoBadge>("CompareValInfo");
        CompareValTitle = this.FindNameScope()?.Find<TextBlock>("CompareValTitle");
        CompareValueNumberGrid = this.FindNameScope()?.Find<Grid>("CompareValueNumberGrid");
        CompareValueNumberInput = this.FindNameScope()?.Find<NumericUpDown>("CompareValueNumberInput");
        CompareValueDropdownInput = this.FindNameScope()?.Find<ComboBox>("CompareValueDropdownInput");
        CompareValueNumberUnitBlock = this.FindNameScope()?.Find<TextBlock>("CompareValueNumberUnitBlock");
        TtlInfo = this.FindNameScope()?.Find<FAInfoBadge>("TtlInfo");
        TtlTitle = this.FindNameScope()?.Find<TextBlock>("TtlTitle");
        TtlInput = this.FindNameScope()?.Find<NumericUpDown>("TtlInput");
        PriorityInfo = this.FindNameScope()?.Find<FAInfoBadge>("PriorityInfo");
        PriorityTitle = this.FindNameScope()?.Find<TextBlock>("PriorityTitle");
        PriorityBox = this.FindNameScope()?.Find<ComboBox>("PriorityBox");
        VariableSearchDialog = this.FindNameScope()?.Find<FATaskDialog>("VariableSearchDialog");
        SearchBox = this.FindNameScope()?.Find<AutoCompleteBox>("SearchBox");
    }
#endif
}
