/*
 * Connects a dropdown parameter view model to a combo box each time the view activates. Values the
 * user picks are pushed into the view model, and values the view model emits are written back onto
 * the control. All subscriptions end when the view deactivates.
 */
using Avalonia.Markup.Xaml;
using ReactiveUI;
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Customizer.Views.Parameter;

public partial class DropdownInputView : ViewBase<ViewModels.Parameter.DropdownInputViewModel>
{
    public DropdownInputView()
    {
        this.InitializeComponent();

        // Each binding and subscription is disposed with d on deactivation, so every activation
        // builds a fresh set.
        this.WhenActivated(d =>
        {
            this.OneWayBind(this.ViewModel, vm => vm.Header, view => view.Root.Header)
                .DisposeWith(d);
            this.OneWayBind(this.ViewModel, vm => vm.Comment, view => view.Root.Description)
                .DisposeWith(d);
            this.OneWayBind(this.ViewModel, vm => vm.IsEnabled, view => view.ComboBox.IsEnabled)
                .DisposeWith(d);
            this.OneWayBind(this.ViewModel, vm => vm.Items, view => view.ComboBox.ItemsSource)
                .DisposeWith(d);
            this.OneWayBind(this.ViewModel, vm => vm.Minimum, view => view.ComboBox.Minimum)
                .DisposeWith(d);
            this.OneWayBind(this.ViewModel, vm => vm.Maximum, view => view.ComboBox.Maximum)
                .DisposeWith(d);

            this.ComboBox
                .WhenAnyValue(x => x.Value)
                .Log(this, ComboBox.Value.ToString())
                .Subscribe(x =>
                {
                    // Cleared (null) values are ignored, and any other value is converted to uint
                    // before being stored.
                    if (x.HasValue && ViewModel is not null)
                    {
                        ViewModel!.ViewInputValue = Convert.ToUInt32(x.Value);
                    }
                })
                .DisposeWith(d);

            // Emitted values are moved onto the view model's main-thread scheduler before they
            // touch the controls.
            ViewModel!.SetViewValue
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe(UpdateViewValues)
                .DisposeWith(d);

            // Runs only after the SetViewValue subscription exists, so anything emitted during the
            // refresh reaches UpdateViewValues.
            ViewModel!.OnRefresh();
        });
    }

    private void UpdateViewValues(uint value)
    {
        // Shows the value with no decimals, so 7 becomes "7".
        ComboBox.Text = value.ToString("F0");
        // The first item whose Value matches is selected. If none matches, the selection stays
        // unchanged while the text is still updated.
        var item = ViewModel!.Items.FirstOrDefault(i => i.Value == value);
        if (item is not null)
        {
            ComboBox.SelectedIndex = ViewModel.Items.IndexOf(item);
        }
    }
}
