using customizerDriversLib.Protocol.Responses;
using System;

namespace customizerDriversLib.Tasks
{
    /// <summary>
    /// One queued exchange with a device.
    /// </summary>
    public interface IDeviceTask
    {
        /// <summary>
        /// The task's result; replayed to late subscribers.
        /// </summary>
        IObservable<IResponse> GetObservable();

        /// <summary>
        /// Runs the task when subscribed; completes when it is done.
        /// </summary>
        IObservable<IResponse> Start();
    }
}
