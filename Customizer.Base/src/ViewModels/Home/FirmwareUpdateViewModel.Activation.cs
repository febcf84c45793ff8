/*
 * On each activation, builds the firmware update page's commands and its device listener, and
 * disposes all of them with that activation. A later activation therefore starts with fresh
 * commands and a fresh subscription.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Customizer.Helpers;
using customizerDriversLib.Entry;
using ReactiveUI;
using Splat;

namespace Customizer.ViewModels.Home;

public sealed partial class FirmwareUpdateViewModel
{
    private void HandleActivation(CompositeDisposable disposables)
    {
        // Back is disabled while an update runs, so the router cannot be sent back in the middle
        // of an update.
        BackCommand = ReactiveCommand.CreateFromObservable(() => HostScreen.Router.NavigateBack.Execute(),
                                         this.WhenAnyValue(x => x.IsUpdating, updating => !updating))
                                     .DisposeWith(disposables);

        // Unlike back, cancel has no condition and stays enabled in every state.
        CancelCommand = ReactiveCommand.Create(DoCancel).DisposeWith(disposables);

        UpdateDfuCommand = ReactiveCommand.CreateFromTask(DfuApplyUpdate).DisposeWith(disposables);

        ViewFirmwareFilesCommand = ReactiveCommand.CreateFromTask(DfuOpenInArchive).DisposeWith(disposables);

        // a command that fails (no firmware folder to show, ...) is logged rather than thrown at the app
        UpdateDfuCommand.ThrownExceptions.Merge(ViewFirmwareFilesCommand.ThrownExceptions)
                        .Subscribe(e => this.Log().Error(e))
                        .DisposeWith(disposables);

        // devices attached, detached or changed: list them again
        SubscribeToUiUpdatedEvents<DeviceEvent>(EventAggregatorHelper.UiUpdatedEventName, OnDeviceStatusChanged)
            .DisposeWith(disposables);
    }
}
