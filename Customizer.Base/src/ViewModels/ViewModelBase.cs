using System.Reactive;
using System.Reactive.Concurrency;
using Customizer.ViewModels.Account;
using Customizer.ViewModels.Control;
using FluentAvalonia.UI.Controls;
using ReactiveUI;
using Splat;

namespace Customizer.ViewModels;

/// <summary>
/// Base of every view model: activation, schedulers and the dialogs a view shows for it.
/// </summary>
public class ViewModelBase : ReactiveObject, IActivatableViewModel, IEnableLogger
{
    private readonly string _name;

    public ViewModelBase(string name) : this(name, null, null)
    {
    }

    public ViewModelBase(IScheduler mainThreadScheduler, IScheduler taskPoolScheduler)
        : this(string.Empty, mainThreadScheduler, taskPoolScheduler)
    {
    }

    public ViewModelBase(string name, IScheduler? mainThreadScheduler, IScheduler? taskPoolScheduler)
    {
        _name = string.IsNullOrWhiteSpace(name) ? GetType().Name : name;
        MainThreadScheduler = mainThreadScheduler ?? RxApp.MainThreadScheduler;
        TaskPoolScheduler = taskPoolScheduler ?? RxApp.TaskpoolScheduler;
    }

    public ViewModelActivator Activator { get; } = new();

    public IScheduler MainThreadScheduler { get; }

    public IScheduler TaskPoolScheduler { get; }

    /// <summary>
    /// Shows an alert dialog and returns the button the user pressed.
    /// </summary>
    public Interaction<AlertViewModel, FAContentDialogResult> ShowAlert { get; } = new(RxApp.MainThreadScheduler);

    /// <summary>
    /// Shows the account window.
    /// </summary>
    public Interaction<LoginViewModel, Unit> ShowLogin { get; } = new();

    /// <summary>
    /// Asks the user for an access level and pin.
    /// </summary>
    public Interaction<PinRequestViewModel, PinResponse> RequestPin { get; } = new();

    /// <summary>
    /// Opens an address in the system browser.
    /// </summary>
    public Interaction<string, bool> OpenBrowser { get; } = new();

    /// <summary>
    /// Logged by the view when it activates ("View Model" becomes "View").
    /// </summary>
    public string ActivatedLog => $"{_name} View Model activated";

    /// <summary>
    /// Logged by the view when it deactivates.
    /// </summary>
    public string DeactivatedLog => $"{_name} View Model deactivated";
}
