/*
 * Lists product options and, when one is clicked, builds that product in the background, sets the
 * chosen version, loads its defaults and opens the edit view. While the view is active it binds
 * the back command and the product list, and the view model's IsLoading flag swaps the list for a
 * loading indicator. The click handler does its work on the task pool and returns to the UI thread
 * through the dispatcher for every UI change. If the version cannot be set, an alert is shown and
 * loading is cleared instead of navigating.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using BeldaVan;
using Customizer.Extensions;
using Customizer.ViewModels.Control;
using Customizer.ViewModels.Home;
using Customizer.Views.Control;
using FluentAvalonia.UI.Controls;
using Generated;
using ReactiveUI;

namespace Customizer.Views.Home
{
    public partial class CreateConfigView : ViewBase<CreateConfigViewModel>
    {
        public CreateConfigView()
        {
            InitializeComponent();
            // The bindings and the subscription are disposed with the activation, so they stop
            // when the view deactivates.
            this.WhenActivated(d =>
            {
                this.BindCommand(ViewModel, vm => vm.BackCommand, view => view.BackButton)
                    .DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.ProductOptions, view => view.ProductItemsControl.ItemsSource)
                    .DisposeWith(d);
                // Hiding and disabling the list while loading stops a second product from being
                // picked during setup.
                ViewModel.WhenAnyValue(x => x.IsLoading).Subscribe(loading =>
                {
                    if (loading)
                    {
                        ProductItemsControl.IsEnabled = false;
                        ProductItemsControl.IsVisible = false;
                        LoadingIndicator.IsVisible = true;
                    }
                    else
                    {
                        ProductItemsControl.IsEnabled = true;
                        ProductItemsControl.IsVisible = true;
                        LoadingIndicator.IsVisible = false;
                    }
                }).DisposeWith(d);

            });
        }

        private void RouteAction_OnClick(object? sender, RoutedEventArgs e)
        {
            // Clicks count only when they come from a settings expander whose data context is a
            // product selection.
            if (sender == null)
                return;
            if (sender is not FASettingsExpander button)
                return;
            if (button.DataContext is not ProductSelectionModel selectionModel)
                return;
            
            // Disabling the whole view at once blocks repeated clicks until the UI thread has set
            // IsLoading, which hides the list.
            IsEnabled = false;
            ViewModel!.TaskPoolScheduler.ScheduleAsync(async (s, ct) =>
            {
                var _product = selectionModel.Target;

                await Dispatcher.UIThread.InvokeAsync(() =>
                {
                    LoadingText.Text = $"Setting up the configuration for {_product.Platform} - {_product.Id} at version {selectionModel.Version.ToStringWithPatchRange()}...";
                    ViewModel.IsLoading = true;
                    this.IsEnabled = true;
                });

                var product = _product.Platform.CreateProductInstance(_product.Id);
                await Task.Delay(250);

                var targetVersion = selectionModel.Version;
                // On failure the new product is dropped, and clearing IsLoading shows the list
                // again.
                if (!product.TrySetCurrentVersion(targetVersion))
                {
                    await Dispatcher.UIThread.InvokeAsync(() =>
                    {
                        ViewModel.ShowAlert.Handle(new AlertViewModel($"Something went wrong", $"A problem occurred when trying to set the version for {product.Platform} - {product.Id} to {targetVersion.ToStringWithPatchRange()}."))
                            .Subscribe();
                        ViewModel.IsLoading = false;
                    });
                }
                else
                {
                    // Defaults load off the UI thread, before dispatching, so the edit view gets a
                    // populated product.
                    product.LoadDefaults();

                    await Dispatcher.UIThread.InvokeAsync(() =>
                    {
                        ViewModel.IsLoading = false;
                        ViewModel.HostScreen.Router
                            .Navigate.Execute(new EditConfigViewModel(product, ViewModel.Contract))
                            .Log(this, "Route to Edit for id: " + ViewModel.Contract)
                            .Subscribe();
                    });
                }
            });
        }
    }
}
