/*
 * Creates the export page's back and cancel commands and starts device discovery at each
 * activation. The device listener is tied to the activation's disposables, so it stops when the
 * page deactivates.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Customizer.Helpers;
using customizerDriversLib.Entry;
using ReactiveUI;

namespace Customizer.ViewModels.Home;

public sealed partial class ExportConfigViewModel
{
    private void SetupActivation(CompositeDisposable disposables)
    {
        BackCommand = ReactiveCommand.CreateFromObservable(() => HostScreen.Router.NavigateBack.Execute(),
            this.WhenAnyValue(x => x.IsUpdating, updating => !updating));

        // Cancel is enabled only while an export runs and is not already being cancelled.
        CancelCommand = ReactiveCommand.Create(CancelExport,
            this.WhenAnyValue(x => x.IsUpdating, x => x.IsCancelling, (updating, cancelling) => updating && !cancelling));

        // UI Updated check for devices.
        SubscribeToUiUpdatedEvents<DeviceEvent>(EventAggregatorHelper.UiUpdatedEventName, x => GetDevices(x))
            .DisposeWith(disposables);

        // Initial Device Discovery
        GetDevices(null);
    }
}
