/*
 * Shows a table parameter as a settings expander whose header and description track the view
 * model's Header and Comment while the view is active.
 */
using System.Reactive.Disposables;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Customizer.ViewModels.Parameter;
using FluentAvalonia.UI.Controls;
using ReactiveUI;

namespace Customizer.Views.Parameter;

public class TableView : ViewBase<TableViewModel>
{
    internal FASettingsExpander Root;

    public TableView()
    {
        InitializeComponent();

        this.WhenActivated(d =>
        {
            this.OneWayBind(ViewModel, vm => vm.Header, view => view.Root.Header)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.Comment, view => view.Root.Description)
                .DisposeWith(d);
        });
    }

    /// <summary>
    /// Loads the XAML before looking up Root, since the named control exists only after loading.
    /// </summary>
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml) { AvaloniaXamlLoader.Load(this); }
        Root = this.FindNameScope()?.Find<FASettingsExpander>("Root");
    }
}
