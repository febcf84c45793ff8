using System.Reactive.Disposables;
using Customizer.Helpers;
using customizerDriversLib.Entry;
using ReactiveUI;

namespace Customizer.ViewModels.Home;

public sealed partial class FirmwareUpdateViewModel
{
    private void HandleActivation(CompositeDisposable disposables)
    {
        BackCommand = ReactiveCommand.CreateFromObservable(() => HostScreen.Router.NavigateBack.Execute(),
                                         this.WhenAnyValue(x => x.IsUpdating, updating => !updating))
                                     .DisposeWith(disposables);

        CancelCommand = ReactiveCommand.Create(DoCancel).DisposeWith(disposables);

        UpdateDfuCommand = ReactiveCommand.CreateFromTask(DfuApplyUpdate).DisposeWith(disposables);

        ViewFirmwareFilesCommand = ReactiveCommand.CreateFromTask(DfuOpenInArchive).DisposeWith(disposables);

        // devices attached, detached or changed: list them again
        SubscribeToUiUpdatedEvents<DeviceEvent>(EventAggregatorHelper.UiUpdatedEventName, OnDeviceStatusChanged)
            .DisposeWith(disposables);
    }
}
