/*
 * Avalonia view that connects an import-configuration view model to its named controls. When
 * activated, it binds the back and cancel commands, the device list, an empty-state grid and an
 * info bar. All of these bindings are disposed on deactivation. InitializeComponent, called from
 * the constructor, must fill the control fields before these bindings use them. Product clicks
 * hand their selection item to the view model.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Customizer.ViewModels.Home;
using FluentAvalonia.UI.Controls;
using ReactiveUI;

namespace Customizer.Views.Home;

public class ImportConfigView : ViewBase<ImportConfigViewModel>
{
	internal FACommandBarButton BackButton;

	internal FAInfoBar ImportInfoBar;

	internal Button CancelButton;

	internal ScrollViewer ContentScrollView;

	internal ItemsControl ProductItemsControl;

	internal Grid NoDevicesGrid;

	public ImportConfigView()
	{
		InitializeComponent();

		this.WhenActivated(delegate(CompositeDisposable d)
		{
			this.BindCommand(base.ViewModel, vm => vm.BackCommand, v => v.BackButton)
				.DisposeWith(d);

			this.BindCommand(base.ViewModel, vm => vm.CancelCommand, view => view.CancelButton)
				.DisposeWith(d);

			this.OneWayBind(base.ViewModel, vm => vm.DeviceCollection, view => view.ProductItemsControl.ItemsSource)
				.DisposeWith(d);

			// The empty-state grid shows when the collection is null or has zero items.
			this.OneWayBind(
					base.ViewModel,
					vm => vm.DeviceCollection,
					view => view.NoDevicesGrid.IsVisible,
					x => (x?.Count ?? 0) <= 0)
				.DisposeWith(d);

			base.ViewModel.WhenAnyValue(x => x.IsImporting, x => x.DevicesUpdating)
				.Subscribe(delegate (System.ValueTuple<bool, bool> updating)
				{
					// The list is disabled while importing or updating. Cancel shows only for an
					// import without an update, so (true, false) shows it and (true, true) hides
					// it.
					ProductItemsControl.IsEnabled = !updating.Item1 && !updating.Item2;
					CancelButton.IsVisible = updating is { Item1: true, Item2: false };
				})
				.DisposeWith(d);

			this.OneWayBind(base.ViewModel, vm => vm.ImportInfoTitle, view => view.ImportInfoBar.Title)
				.DisposeWith(d);

			this.OneWayBind(base.ViewModel, vm => vm.ImportInfoMessage, view => view.ImportInfoBar.Message)
				.DisposeWith(d);

			this.OneWayBind(
					base.ViewModel,
					vm => vm.ImportSucceeded,
					view => view.ImportInfoBar.Severity,
					succeeded => succeeded ? FAInfoBarSeverity.Success : FAInfoBarSeverity.Error)
				.DisposeWith(d);

			// Two-way binding, so closing the bar writes false back to ImportInfoOpen.
			this.Bind(base.ViewModel, vm => vm.ImportInfoOpen, view => view.ImportInfoBar.IsOpen)
				.DisposeWith(d);
		});
	}

	private void ImportProductOnClick(object sender, RoutedEventArgs e)
	{
		// Clicks are ignored unless they come from an expander bound to an ImportSelectionModel.
		if (sender is not FASettingsExpander settingsExpander)
			return;

		if (settingsExpander.DataContext is not ImportSelectionModel importSelectionModel)
			return;

		base.ViewModel?.ProductSelected(importSelectionModel);
	}

	/// <summary>
	/// A field stays null if no name scope exists or the name is not found.
	/// </summary>
	public void InitializeComponent(bool loadXaml = true)
	{
		if (loadXaml)
			AvaloniaXamlLoader.Load(this);

		BackButton = this.FindNameScope()?.Find<FACommandBarButton>("BackButton");
		ImportInfoBar = this.FindNameScope()?.Find<FAInfoBar>("ImportInfoBar");
		CancelButton = this.FindNameScope()?.Find<Button>("CancelButton");
		ContentScrollView = this.FindNameScope()?.Find<ScrollViewer>("ContentScrollView");
		ProductItemsControl = this.FindNameScope()?.Find<ItemsControl>("ProductItemsControl");
		NoDevicesGrid = this.FindNameScope()?.Find<Grid>("NoDevicesGrid");
	}
}
