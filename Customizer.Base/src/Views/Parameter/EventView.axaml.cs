/*
 * Shows an event parameter as a settings expander whose header, description, enabled state and
 * child items follow the view model, with bindings held only while the view is active.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using ReactiveUI;
using System.Reactive.Disposables;

namespace Customizer.Views.Parameter
{
  public class EventView : ViewBase<ViewModels.Parameter.EventViewModel>
  {
    internal FluentAvalonia.UI.Controls.FASettingsExpander Root;

    public EventView()
    {
      // Must run before activation so the bindings below have a Root to target.
      InitializeComponent();
      this.WhenActivated(d =>
      {
        this
        .OneWayBind(ViewModel, vm => vm.Header, view => view.Root.Header)
        .DisposeWith(d);

        this
        .OneWayBind(ViewModel, vm => vm.Comment, view => view.Root.Description)
        .DisposeWith(d);

        this
        .OneWayBind(ViewModel, vm => vm.IsEnabled, view => view.Root.IsEnabled)
        .DisposeWith(d);

        this
          .OneWayBind(ViewModel, vm => vm.Controls, view => view.Root.ItemsSource)
          .DisposeWith(d);

        // Runs after the bindings exist, on every activation.
        ViewModel.OnRefresh();
      });
    }

    /// <summary>
    /// With loadXaml false, Root is still looked up in the current name scope, and it stays null if
    /// no scope or element is found.
    /// </summary>
    public void InitializeComponent(bool loadXaml = true)
    {
      if (loadXaml)
      {
        AvaloniaXamlLoader.Load(this);
      }

      Root = this.FindNameScope()?.Find<FluentAvalonia.UI.Controls.FASettingsExpander>("Root");
    }
  }
}
