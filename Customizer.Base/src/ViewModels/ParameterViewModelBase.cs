using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Customizer.Interfaces;
using ReactiveUI;

namespace Customizer.ViewModels;

/// <summary>
/// Base of the parameter editors: one parameter, or one property of an event, of the hosted product.
/// </summary>
public class ParameterViewModelBase : ViewModelBase
{
    public ParameterViewModelBase(IProductHost host, string key, IScheduler? mainThreadScheduler = null,
        IScheduler? taskPoolScheduler = null) : this(host, key, null, mainThreadScheduler, taskPoolScheduler)
    {
    }

    public ParameterViewModelBase(IProductHost host, string eventKey, string? propertyKey,
        IScheduler? mainThreadScheduler = null, IScheduler? taskPoolScheduler = null)
        : base(propertyKey ?? eventKey, mainThreadScheduler, taskPoolScheduler)
    {
        Host = host;
        Key = eventKey;
        PropertyKey = propertyKey;

        this.WhenActivated(d =>
        {
            Host.RefreshRequested
                .ObserveOn(MainThreadScheduler)
                .Subscribe(_ => OnRefresh())
                .DisposeWith(d);
        });
    }

    public IProductHost Host { get; }

    /// <summary>
    /// The parameter key, or the event key when <see cref="IsEvent"/>.
    /// </summary>
    public string Key { get; }

    /// <summary>
    /// The event property key, when this edits a property of an event.
    /// </summary>
    public string? PropertyKey { get; }

    public bool IsEvent => PropertyKey is not null;

    /// <summary>
    /// Reloads the shown value from the product.
    /// </summary>
    public virtual void OnRefresh()
    {
    }
}
