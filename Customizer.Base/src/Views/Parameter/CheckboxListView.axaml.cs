/*
 * Shows a checkbox-list parameter by binding its view model's header, comment, enabled state and
 * items one way onto the Root control while the view is active. Each activation sets up the
 * bindings and then asks the view model to refresh.
 */
using Avalonia.Controls;
using ReactiveUI;
using System.Reactive.Disposables;

namespace Customizer.Views.Parameter
{
    public partial class CheckboxListView : ViewBase<ViewModels.Parameter.CheckboxListViewModel>
    {
        public CheckboxListView()
        {
            InitializeComponent();
            // Each binding is added to d, so it is disposed when the view deactivates and created
            // again on the next activation rather than stacking up.
            this.WhenActivated(d => 
            {
                this.OneWayBind(ViewModel,
                    vm => vm.Header,
                    view => view.Root.Header 
                ).DisposeWith(d);
                this.OneWayBind(ViewModel,
                    vm => vm.Comment,
                    view => view.Root.Description
                ).DisposeWith(d);
                this.OneWayBind(ViewModel,
                   vm => vm.IsEnabled,
                   view => view.Root.IsEnabled
               ).DisposeWith(d);
                this.OneWayBind(ViewModel,
                   vm => vm.Items,
                   view => view.Root.ItemsSource
               ).DisposeWith(d);
                // Runs on every activation, only after all four bindings are in place.
                ViewModel.OnRefresh();
                        
            });
        }
    }
}
