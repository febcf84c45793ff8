/*
 * Links a numeric input and a checkbox to a parameter view model in both directions while the view
 * is active. Header, limits, increment, decimal places, unit text and enabled states flow one way
 * into the controls. User edits to the number or checkbox go back as ViewInputValue and
 * ViewCheckBoxValue on the view model's main-thread scheduler. Values sent through SetViewValue
 * overwrite both controls. Every subscription is tied to the activation disposable, so each one
 * ends on deactivation.
 */
using System;
using System.IO;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Customizer.Extensions;
using Customizer.ViewModels.Parameter;
using ReactiveUI;
using Splat;

namespace Customizer.Views.Parameter;

/// <summary>
/// A view for a parameter that is composed of a numeric up down and a checkbox.
/// </summary>
public partial class NumericUpDownCheckboxView : ViewBase<NumericUpDownCheckboxViewModel>
{
	/// <summary>
	/// Initializes a new instance of the <see cref="NumericUpDownCheckboxView" /> class.
	/// </summary>
	public NumericUpDownCheckboxView()
	{
		InitializeComponent();

		this.WhenActivated(d =>
		{
			// Activation needs a view model; without one the view logs an error and throws, so no
			// binding is made.
			if (ViewModel == null)
			{
				this.Log().Error("View model is null");
				throw new InvalidDataException("View model is null");
			}

			this.OneWayBind(ViewModel, vm => vm.CheckboxHeader, view => view.CheckBox.Content)
				.DisposeWith(d);

			this.OneWayBind(ViewModel, vm => vm.Header, view => view.Root.Header)
				.DisposeWith(d);

			this.OneWayBind(ViewModel, vm => vm.Comment, view => view.Root.Description)
				.DisposeWith(d);

			this.OneWayBind(ViewModel, vm => vm.Minimum, view => view.Input.Minimum)
				.DisposeWith(d);

			this.OneWayBind(ViewModel, vm => vm.Maximum, view => view.Input.Maximum)
				.DisposeWith(d);

			this.OneWayBind(ViewModel, vm => vm.Increment, view => view.Input.Increment)
				.DisposeWith(d);

			// Decimal places become a standard numeric format string, so 2 gives "N2" and the
			// input shows two digits after the separator.
			this.OneWayBind(ViewModel, vm => vm.DecimalPlaces, view => view.Input.FormatString, x => $"N{x}")
				.DisposeWith(d);

			this.OneWayBind(ViewModel, vm => vm.IsInputEnabled, view => view.Input.IsEnabled)
				.DisposeWith(d);

			this.OneWayBind(ViewModel, vm => vm.UnitString, view => view.UnitBlock.Text)
				.DisposeWith(d);

			ViewModel
				.WhenAnyValue(x => x.UnitString)
				.Subscribe(x =>
				{
					// An empty or whitespace unit collapses the grid's second column to zero
					// pixels and hides the text block; otherwise the column sizes itself to the
					// unit text.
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

			this.OneWayBind(ViewModel, vm => vm.IsCheckEnabled, view => view.CheckBox.IsEnabled)
				.DisposeWith(d);

			Observable
				.FromEventPattern(Input, nameof(Input.ValueChanged))
				.ObserveOn(ViewModel.MainThreadScheduler)
				.Select(x => x.EventArgs as NumericUpDownValueChangedEventArgs)
				.Subscribe(x =>
				{
					if (x == null || ViewModel == null)
						return;

					ViewModel.ViewInputValue = x.NewValue;
				})
				.DisposeWith(d);

			Observable
				.FromEventPattern(CheckBox, nameof(CheckBox.IsCheckedChanged))
				.ObserveOn(ViewModel.MainThreadScheduler)
				.Select(x => x.EventArgs as RoutedEventArgs)
				.Subscribe(x =>
				{
					if (x == null || ViewModel == null)
						return;

					ViewModel.ViewCheckBoxValue = CheckBox.IsChecked.GetValueOrDefault();
				})
				.DisposeWith(d);

			// Item2 sets the checkbox and Item1 the number; these assignments can raise the change
			// events handled above, which then write the values back into the view model.
			ViewModel.SetViewValue.ObserveOn(ViewModel.MainThreadScheduler).Subscribe(x =>
			{
				CheckBox.IsChecked = x.Item2;
				Input.Value = x.Item1;
			}).DisposeWith(d);

			Disposable
				.Create(() => { })
				.DisposeWith(d);

			// Called only after every binding and subscription above is in place.
			ViewModel.OnRefresh();
		});
	}
}
