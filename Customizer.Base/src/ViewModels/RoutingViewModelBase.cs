using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Customizer.Interfaces;
using ReactiveUI;
using Splat;

namespace Customizer.ViewModels;

/// <summary>
/// A page that a router (the <see cref="IScreen"/> registered under the router contract) navigates to.
/// </summary>
public class RoutingViewModelBase : ViewModelBase, IRoutableViewModel
{
    public RoutingViewModelBase(string name) : this(name, null)
    {
    }

    public RoutingViewModelBase(string name, string? routerContract, IScheduler? mainThreadScheduler = null,
        IScheduler? taskPoolScheduler = null) : base(name, mainThreadScheduler, taskPoolScheduler)
    {
        UrlPathSegment = name;
        Contract = routerContract;
        HostScreen = Locator.Current.GetService<IScreen>(routerContract)!;
        Tab = routerContract is null ? null : Locator.Current.GetService<ITabService>(routerContract);
    }

    public string? UrlPathSegment { get; }

    public IScreen HostScreen { get; }

    /// <summary>
    /// The router contract (the tab id) this page belongs to.
    /// </summary>
    public string? Contract { get; }

    /// <summary>
    /// The tab hosting this page, if any.
    /// </summary>
    public ITabService? Tab { get; }

    /// <summary>
    /// Listens for messages of <typeparamref name="T"/> sent on the message bus under <paramref name="eventName"/>.
    /// </summary>
    public IDisposable SubscribeToUiUpdatedEvents<T>(string eventName, Action<T> onEvent)
    {
        return MessageBus.Current.Listen<T>(eventName)
            .ObserveOn(MainThreadScheduler)
            .Subscribe(onEvent);
    }
}
