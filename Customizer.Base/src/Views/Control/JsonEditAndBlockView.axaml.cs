using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Customizer.Models;
using Customizer.ViewModels.Control;
using Generated;
using ReactiveUI;

namespace Customizer.Views.Control;

/// <summary>
/// One AND statement of an event condition: variable, operator and the value or parameter it is compared with.
/// </summary>
public partial class JsonEditAndBlockView : ViewBase<JsonEditAndBlockViewModel>
{
    private bool _isSettingValue;

    public JsonEditAndBlockView()
    {
        InitializeComponent();
        SearchBox.AsyncPopulator = (text, _) => Task.FromResult(Search(text ?? string.Empty).Cast<object>());

        this.WhenActivated(d =>
        {
            ViewModel!.WhenAnyValue(x => x.CompareValueType, x => x.CompareValueViewType)
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe(_ => UpdateValueInputs())
                .DisposeWith(d);

            ViewModel.SetViewValue
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe(ShowValue)
                .DisposeWith(d);

            ShowValue(ViewModel.CompareValueNumber);

            // As DatabaseWriteView does: the search box takes the focus once the dialog has opened.
            Observable.FromEventPattern(VariableSearchDialog, "Opened").ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe(async _ =>
                {
                    for (var i = 0; i < 20 && !SearchBox.Focus(); i++)
                        await Task.Delay(10);
                })
                .DisposeWith(d);

            ValueInput.ValueChanged += ValueInputOnValueChanged;
            ValueDropdown.SelectionChanged += ValueDropdownOnSelectionChanged;
            Disposable.Create(() =>
            {
                ValueInput.ValueChanged -= ValueInputOnValueChanged;
                ValueDropdown.SelectionChanged -= ValueDropdownOnSelectionChanged;
            }).DisposeWith(d);
        });
    }

    /// <summary>
    /// Every compare value view type but the transducer's (and none, a plain number) picks from a list.
    /// </summary>
    private bool IsDropdown => ViewModel?.CompareValueViewType is { } viewType && viewType != ViewType.TransducerUpDown;

    /// <summary>
    /// The first compare value type is a value, the others a parameter.
    /// </summary>
    private bool IsValue => ViewModel?.CompareValueTypes is not { Count: > 0 } types
                            || ViewModel.CompareValueType?.Value == types[0].Value;

    private void UpdateValueInputs()
    {
        ValueInput.IsVisible = IsValue && !IsDropdown;
        ValueDropdown.IsVisible = IsValue && IsDropdown;
        UnitText.IsVisible = IsValue && !IsDropdown;
        CompareParameterBox.IsVisible = !IsValue;
        ShowValue(ViewModel?.CompareValueNumber);
    }

    private void ShowValue(decimal? value)
    {
        _isSettingValue = true;
        ValueInput.Value = value;
        ValueDropdown.SelectedIndex = value is null || ViewModel?.CompareValueDropdownValues is not { } values
            ? -1
            : Array.IndexOf(values, decimal.ToInt32(value.Value));
        _isSettingValue = false;
    }

    private void ValueInputOnValueChanged(object? sender, NumericUpDownValueChangedEventArgs e)
    {
        if (!_isSettingValue)
            ViewModel?.ValidateAndSetViewValue(e.NewValue);
    }

    private void ValueDropdownOnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (_isSettingValue || ValueDropdown.SelectedIndex < 0 || ViewModel?.CompareValueDropdownValues is not { } values)
            return;

        ViewModel.ValidateAndSetViewValue(values.ElementAtOrDefault(ValueDropdown.SelectedIndex));
    }

    private IEnumerable<AddressDataSearchModel> Search(string text) =>
        (ViewModel?.SearchItems ?? [])
        .Where(x => x.SearchTerms.Any(term => term.Contains(text, StringComparison.OrdinalIgnoreCase)))
        .OrderBy(x => x.Title)
        .ThenBy(x => x.SubTitle);

    // The search dialog starts at the row's variable; Ok takes the chosen item, else the first that matches the text.
    private async void VariableSearchButton_OnClick(object? sender, RoutedEventArgs e)
    {
        SearchBox.SelectedItem = ViewModel!.SearchItems[ViewModel.VariableIndex];
        if (await VariableSearchDialog.ShowAsync(true) as string == "Ok" &&
            (SearchBox.SelectedItem ?? Search(SearchBox.Text ?? string.Empty).FirstOrDefault()) is AddressDataSearchModel selected)
            ViewModel.VariableIndex = selected.TargetIndex;
    }

    // The command is created with the view model, so the click takes the current one.
    private void RemoveButton_OnClick(object? sender, RoutedEventArgs e)
    {
        if (ViewModel?.RemoveCommand is { } command && command.CanExecute(null))
            command.Execute(null);
    }
}
