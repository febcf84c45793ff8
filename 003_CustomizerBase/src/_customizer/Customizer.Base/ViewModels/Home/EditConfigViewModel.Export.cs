using ReactiveUI;

namespace Customizer.ViewModels.Home;

public sealed partial class EditConfigViewModel
{
    /// <summary>
    /// The editor's Write button: opens the device list to write this configuration to (called from the constructor).
    /// </summary>
    private void SetupExportCommand()
    {
        ExportCommand = ReactiveCommand.CreateFromObservable(() =>
            HostScreen.Router.Navigate.Execute(new ExportConfigViewModel(Product, Contract!))
                .Log(this, $"Route to Export for id: {Contract}"));
    }
}
