/*
 * Shows one of three editors, chosen by the view model's event type: a numeric compare-value
 * input, an input-signal combo box, or a clickable expander that opens a task dialog listing OR
 * items. On activation the view wires bindings and event observables, and all of them are disposed
 * with the activation scope. User edits flow into the view model through the ValueChanged and
 * SelectionChanged events, while SetViewCompareValue and SetViewInputSignalValue push values back
 * into the controls. OnRefresh runs after all subscriptions exist, and again before each dialog
 * opens. Confirming the dialog with "Ok" turns the view model's generated expression into text
 * stored in InternalValue.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Styling;
using Avalonia.VisualTree;
using BeldaVan.Models;
using Customizer.Extensions;
using Customizer.ViewModels.Control;
using Customizer.ViewModels.Parameter;
using FluentAvalonia.UI.Controls;
using Generated;
using ReactiveUI;
using Splat;

namespace Customizer.Views.Parameter;

public partial class JsonEditView : ViewBase<JsonEditViewModel>
{
    public JsonEditView()
    {
        InitializeComponent();
        this.WhenActivated(d =>
        {
            // Activation fails if no view model has been assigned, because every binding and
            // subscription below dereferences it.
            if (ViewModel is null)
            {
                this.Log().Error("View model is null");
                throw new InvalidDataException("View model is null");
            }
            
            // Exactly one root is visible at a time. Any event type other than the two simple ones
            // falls through to the JSON expander Root.
            ViewModel.WhenAnyValue(x => x.EventType)
                .Subscribe(x =>
                {
                    if (x == EventType.SimpleCompareValue)
                    {
                        Root.IsVisible = false;
                        InputSignalRoot.IsVisible = false;
                        CompareValueRoot.IsVisible = true;
                    }
                    else if (x == EventType.SimpleInputSignal)
                    {
                        Root.IsVisible = false;
                        CompareValueRoot.IsVisible = false;
                        InputSignalRoot.IsVisible = true;
                    }
                    else
                    {
                        InputSignalRoot.IsVisible = false;
                        CompareValueRoot.IsVisible = false;
                        Root.IsVisible = true;
                    }
                })
                .DisposeWith(d);
            
            //Analog Comparison
            this.OneWayBind(ViewModel, vm => vm.Header, view => view.CompareValueRoot.Header)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.Comment, view => view.CompareValueRoot.Description)
                .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.Minimum, view => view.Input.Minimum)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.Maximum, view => view.Input.Maximum)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.Increment, view => view.Input.Increment)
                .DisposeWith(d);
            
            // DecimalPlaces becomes a standard numeric format string. For example, 2 gives "N2",
            // so the input shows 1234.5 as 1,234.50.
            this.OneWayBind(ViewModel, vm => vm.DecimalPlaces, view => view.Input.FormatString, 
                    x => $"N{x}")
                .DisposeWith(d);
            
            this.OneWayBind(ViewModel, vm => vm.IsEnabled, view => view.Input.IsEnabled)
                .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.UnitString, view => view.UnitBlock.Text)
                .DisposeWith(d);

            ViewModel.WhenAnyValue(x => x.UnitString)
                .Subscribe(x =>
                {
                    //Collapse the second column if there is no units
                    //Fit units to the width of the text provided
                    if (string.IsNullOrWhiteSpace(x))
                    {
                        UnitWrapGrid.ColumnDefinitions[1].Width = new GridLength(0, GridUnitType.Pixel);
                        UnitBlock.IsVisible = false;
                    }
                    else
                    {
                        UnitWrapGrid.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Auto);
                        UnitBlock.IsVisible = true;
                    }
                })
                .DisposeWith(d);
            
            // The as-cast yields null for event args of any other type, which the guard below
            // ignores. Valid changes are written to CompareValue on the main-thread scheduler.
            Observable
                .FromEventPattern(Input, nameof(Input.ValueChanged))
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Select(x => x.EventArgs as NumericUpDownValueChangedEventArgs)
                .Subscribe(x =>
                {
                    if (x is null || ViewModel is null)
                    {
                        return;
                    }
                    ViewModel.CompareValue = x.NewValue;
                })
                .DisposeWith(d);
            // Values pushed from the view model side are written into the numeric input on the
            // main thread.
            ViewModel.SetViewCompareValue.ObserveOn(ViewModel.MainThreadScheduler).Subscribe(x =>
            {
                Input.Value = x;
            })
                .DisposeWith(d);
            //End Analog Comparison
            
            //Input Signal Comparison
            this.OneWayBind(ViewModel, vm => vm.Header, view => view.InputSignalRoot.Header)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.Comment, view => view.InputSignalRoot.Description)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.IsEnabled, view => view.ComboBox.IsEnabled)
                .DisposeWith(d);
            
            this.OneWayBind(ViewModel, vm => vm.InputSignals, view => view.ComboBox.ItemsSource)
                .DisposeWith(d);
            
            Observable
                .FromEventPattern(ComboBox, nameof(ComboBox.SelectionChanged))
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Select(x => x.EventArgs as SelectionChangedEventArgs)
                .Subscribe(x =>
                {
                    if (x is null || ViewModel is null)
                    {
                        return;
                    }
                    // The index, not the selected item, is stored, so InputSignalValue is a
                    // position in InputSignals and is -1 when nothing is selected.
                    ViewModel.InputSignalValue = ComboBox.SelectedIndex;
                })
                .DisposeWith(d);
            ViewModel.SetViewInputSignalValue.ObserveOn(ViewModel.MainThreadScheduler).Subscribe(x =>
            {
                // A null value from the view model selects the first signal at index 0.
                ComboBox.SelectedIndex = x ?? 0;
            })
                .DisposeWith(d);
            //End Input Signal Comparison
            
            //JSON and conditional view value
            this.OneWayBind(ViewModel, vm => vm.Header, view => view.Root.Header)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.Header, view => view.TaskDialog.Title)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.Header, view => view.TaskDialog.Header)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.Comment, view => view.Root.Description)
                .DisposeWith(d);
            // A null or whitespace comment becomes an empty sub-header.
            this.OneWayBind(ViewModel, vm => vm.Comment, view => view.TaskDialog.SubHeader,
                val => string.IsNullOrWhiteSpace(val) ? string.Empty : val)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.IsEnabled, view => view.Root.IsClickEnabled)
				.DisposeWith(d);
			this.OneWayBind(ViewModel, vm => vm.OrItems, view => view.ItemRepeater.ItemsSource)
				.DisposeWith(d);
			this.BindCommand(ViewModel, vm => vm.AddCommand, view => view.AddButton)
				.DisposeWith(d);
			// Buttons[0] acts as the save button throughout: its enabled state mirrors IsEnabled
			// here and is checked again when the dialog closes. Buttons[1] only gets its text set.
			ViewModel.WhenAnyValue(x => x.IsEnabled)
				.Subscribe(x =>
				{
					var enable = x;
					//The Taskdialog likes to grab this sometimes, this is a workaround
					TaskDialog.Buttons[0].IsEnabled = enable;
				})
				.DisposeWith(d);
			ViewModel.WhenAnyValue(x => x.SaveButtonText)
				.Subscribe(x =>
				{
					TaskDialog.Buttons[0].Text = x;
				})
				.DisposeWith(d);
			ViewModel.WhenAnyValue(x => x.CancelButtonText)
				.Subscribe(x =>
				{
					TaskDialog.Buttons[1].Text = x;
				})
				.DisposeWith(d);
			// Clicking the expander opens the dialog. There is no scheduler hop here, since
			// Avalonia raises Click on the UI thread.
			Observable
				.FromEventPattern(Root, nameof(Root.Click))
				.Select(x => x.EventArgs as RoutedEventArgs)
				.Subscribe(RequestShowDialog)
				.DisposeWith(d);
			// Focus attempts start only once the dialog reports Opened.
			Observable
				.FromEventPattern(TaskDialog, nameof(TaskDialog.Opened))
				.ObserveOn(ViewModel.MainThreadScheduler)
				.Select(x => x.EventArgs as EventArgs)
				.Subscribe(TryShiftFocusToTaskDialog)
				.DisposeWith(d);
			Observable
				.FromEventPattern(TaskDialog, nameof(TaskDialog.Closing))
				.ObserveOn(ViewModel.MainThreadScheduler)
				.Select(x => x.EventArgs as FATaskDialogClosingEventArgs)
				.Subscribe(x =>
				{
					// Closing with "Ok" is cancelled, keeping the dialog open, while the save
					// button is disabled or any OR item is still loading. Every other result
					// closes normally.
					if (x?.Result is "Ok")
					{
						if (TaskDialog.Buttons[0].IsEnabled &&
							ViewModel.OrItems.All(orItem => !orItem.IsLoading))
						{
							//Valid state to save, do nothing
						}
						else
						{
							x.Cancel = true;
						}
					}
				})
				.DisposeWith(d);
			//End JSON and conditional view value

            ViewModel.OnRefresh();
        });
    }

    /// <summary>
    /// Event view models give all three roots the NestedSettingsExpander theme. If the resource is
    /// missing, the default theme stays. ViewModel must already be set when this runs, because it
    /// is dereferenced with the null-forgiving operator.
    /// </summary>
    protected override void OnInitialized()
    {
        //Nested settings expanders will have styling problems without this override
        //In theory this will only be an issue for events, but it's easier to just
        //handle it here on all instances
        if (ViewModel!.IsEvent)
        {
            if (Application.Current!.TryGetResource("NestedSettingsExpander", out var theme))
            {
                Root.Theme = theme as ControlTheme;
                CompareValueRoot.Theme = theme as ControlTheme;
                InputSignalRoot.Theme = theme as ControlTheme;
            }
        }
        
        // This is required to prevent an NRE
        base.OnInitialized();
    }
    
    /// <summary>
    /// Declared async void so it can be passed straight to Subscribe. Any exception it throws is
    /// therefore not observed by the pipeline.
    /// </summary>
    private async void TryShiftFocusToTaskDialog(EventArgs args)
    {
		// The dialog is still setting up so we can't focus it yet
		// This is some disgusting hackery but we need to wait for the dialog to be ready
		// and there's no visual indication, so we just try to focus it until it works
		// We'll try for 200ms
	    var count = 0;
	    // The delay follows each failed attempt, so the twentieth and last attempt happens at
	    // roughly 190 ms. After that the loop ends silently, leaving focus wherever it was.
	    while (count < 20)
	    {
		    if (TaskDialog.Focus(NavigationMethod.Unspecified))
		    {
			    break;
		    }
		    //Try every 10ms
		    await Task.Delay(10);
		    ++count;
	    }
    }

	/// <summary>
	/// Disables the window's FANavigationView for the whole time the dialog is open and re-enables
	/// it afterwards, whatever the result. The null-forgiving operator assumes such a view exists
	/// in the top level.
	/// </summary>
	private async void RequestShowDialog(RoutedEventArgs x)
    {
		if (ViewModel is null)
		{
			return;
		}
	    
		//Force a refresh of the view model
		ViewModel.OnRefresh();
		//Show the dialog in the middle of the parent
		var topLevel = TopLevel.GetTopLevel(this);
		//Disable the main window's navigation view
		var navView = topLevel.FindDescendantOfType<FANavigationView>();
		navView!.IsEnabled = false;
		// The Closing handler can keep the dialog open, so "Ok" only reaches this point after the
		// save checks have passed.
		var result = await TaskDialog.ShowAsync(true) as string;
		if (result is "Ok" && ViewModel is not null)
		{
			// A cancelled or other result skips this branch and leaves InternalValue unchanged.
			var expression = ViewModel.GenerateExpression();
			ViewModel.InternalValue = expression.ToString();
		}
		navView.IsEnabled = true;
    }
}
