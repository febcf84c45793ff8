using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using BeldaVan;
using Customizer.Components;
using Customizer.Interfaces;
using Customizer.Models;
using customizerDriversLib.Entry;
using Generated;
using Splat;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Customizer.Services;

/// <summary>
/// Allows taking user interaction from the simulator and sending it to the panel.
/// </summary>
public class SimulatorDataStore : ReactiveObject
{
    [Reactive]
    public Generated.Language Language { get; set; }

    [Reactive]
    public double PanelStateValue { get; set; }

    [Reactive]
    public string PanelStateString { get; set; }

    [Reactive]
    public double RequestedRpm { get; set; }

    [Reactive]
    public double TransmitRpm { get; set; }

    public SimulatorDataStore()
    {
        PanelStateString = "Unknown";
    }
}

internal class SimulatorService : ISimulatorService, IEnableLogger
{
    private bool isPopulating = false;
    private bool isBusy = false;

    /// <summary>
    /// A thread-safe queue which can hold elements from many threads.
    /// <see cref="MasterDisposable"/> will consume items as quickly as possible when the queue is populated.
    /// </summary>
    private ConcurrentQueue<SimulatorUsbMessage> Queue;

    /// <summary>
    /// A collection to track all user interaction.
    /// <see cref="MasterDisposable"/> will search through and add to the <see cref="Queue"/> when messages are due to be sent.
    /// </summary>
    private List<SimulatorUsbMessage> TrackingCollection;
    private CompositeDisposable MasterDisposable;

    /// <summary>
    /// The current state of the simulator
    /// </summary>
    public SimulatorDataStore DataStore { get; }

    internal SimulatorService()
    {
        DataStore = new SimulatorDataStore();
        MasterDisposable = new();
        Queue = new();
        TrackingCollection = new();

        // Consume the queue as quickly as possible.
        Observable.Interval(TimeSpan.FromMilliseconds(1))
                  .ObserveOn(RxApp.TaskpoolScheduler)
                  .Subscribe(_ =>
                             {
                                 if (isBusy)
                                     return;

                                 isBusy = true;

                                 bool res = Queue.TryDequeue(out var info);
                                 if (!res)
                                 {
                                     isBusy = false;
                                     return;
                                 }

                                 lock (TrackingCollection)
                                 {
                                     if (TrackingCollection == null)
                                     {
                                         isBusy = false;
                                         return;
                                     }

                                     if (TrackingCollection.Any(item => item.Id == info.Id))
                                     {
                                         var item = TrackingCollection.First(item => item.Id == info.Id);

                                         item.UpdateLastSent(DateTime.Now);
                                         item.IsQueued = false;
                                     }
                                     else
                                     {
                                         isBusy = false;
                                         return;
                                     }
                                 }

                                 // Don't block the queue.
                                 Task.Run(info.Send);
                                 isBusy = false;
                             },
                             exception => this.Log().Warn(exception, "SimulatorService message consumer threw an exception.")
                            )
                  .DisposeWith(MasterDisposable);

        // Identify messages which are due to be sent and populate the queue.
        Observable.Interval(TimeSpan.FromMilliseconds(20))
                  .ObserveOn(RxApp.TaskpoolScheduler)
                  .Subscribe(_ =>
                             {
                                 if (isPopulating)
                                     return;

                                 isPopulating = true;

                                 lock (TrackingCollection)
                                 {
                                     foreach (SimulatorUsbMessage message in TrackingCollection)
                                     {
                                         if (!message.IsQueued && message.LastSent + message.Interval < DateTime.Now)
                                         {
                                             message.IsQueued = true;
                                             Queue.Enqueue(message);
                                         }
                                     }
                                 }

                                 isPopulating = false;
                             },
                             exception => this.Log().Warn(exception, "SimulatorService message producer threw an exception.")
                            )
                  .DisposeWith(MasterDisposable);
    }

    /// <summary>
    /// Add a message to track, which will be sent to the panel constantly.
    /// </summary>
    /// <param name="message">The message to track and send constantly. When an existing message
    ///                       is identified, that message will be replaced by this one.</param>
    public void Add(SimulatorUsbMessage message)
    {
        try
        {
            lock (TrackingCollection)
            {
                if (TrackingCollection.Any(msg => msg.Id == message.Id || 
                                                  msg.Key == message.Key))
                {
                    var idx = TrackingCollection.FindIndex(msg => msg.Id == message.Id || 
                                                                     msg.Key == message.Key);
                    TrackingCollection[idx] = message;
                }
                else
                {
                    TrackingCollection.Add(message);
                }
            }
        }
        catch (Exception e)
        {
            this.Log().Error(e, "SimulatorService threw an exception when attempting to add a message.");
        }
    }

    public void ResetAndRemove(Func<SimulatorUsbMessage, bool> predicate)
    {
        try
        {
            // Empty out the entire queue.
            // We can keep the tracking collection as is.
            Queue.Clear();

            lock (TrackingCollection)
            {
                var items = TrackingCollection.Where(predicate).ToList();

                foreach (var item in items)
                {
                    TrackingCollection.RemoveAll(msg => msg.Id == item.Id);
                    item.Reset();
                }
            }
        }
        catch (Exception e)
        {
            this.Log().Error(e, "SimulatorService threw an exception when attempting to reset and remove a message.");
        }
    }

    public void Dispose()
    {
        MasterDisposable.Dispose();
        lock (TrackingCollection)
        {
            TrackingCollection.Clear();
            TrackingCollection = null!;
        }

    }
}
