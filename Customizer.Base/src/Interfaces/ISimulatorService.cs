using System;
using Customizer.Models;
using Customizer.Services;

namespace Customizer.Interfaces;

/// <summary>
/// Sends the simulator's messages to the device on their intervals.
/// </summary>
public interface ISimulatorService : IDisposable
{
    SimulatorDataStore DataStore { get; }

    void Add(SimulatorUsbMessage message);

    void ResetAndRemove(Func<SimulatorUsbMessage, bool> predicate);
}
