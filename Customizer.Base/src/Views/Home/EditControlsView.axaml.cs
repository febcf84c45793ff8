/*
 * Shows the view model's Controls collection in a named FAItemsRepeater, resolving the repeater
 * from XAML before binding it during activation.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using ReactiveUI;
using Customizer.ViewModels.Home;
using Customizer.ViewModels;

namespace Customizer.Views.Home;
public class EditControlsView : ViewBase<EditControlsViewModel>
{
    internal FluentAvalonia.UI.Controls.FAItemsRepeater HostRepeater;

    public EditControlsView()
    {
        InitializeComponent();
        this.WhenActivated(d =>
        {
            // The binding is disposed on deactivation and re-created on each activation.
            this.OneWayBind(ViewModel, vm => vm.Controls, view => view.HostRepeater.ItemsSource).DisposeWith(d);
            Disposable.Create(() => { }).DisposeWith(d);
        });

    }
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }
        HostRepeater = this.FindNameScope()?.Find<FluentAvalonia.UI.Controls.FAItemsRepeater>("HostRepeater");
    }
}
