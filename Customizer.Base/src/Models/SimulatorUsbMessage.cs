using System;

namespace Customizer.Models
{
    /// <summary>
    /// A message the simulator service sends to the device every <see cref="Interval"/> while
    /// <see cref="ShouldUpdate"/> is set. The first send is always due; after a send the next one is due
    /// at once when the message updates automatically, else when the send action (or a value change) sets
    /// <see cref="ShouldUpdate"/> again.
    /// </summary>
    public class SimulatorUsbMessage
    {
        private readonly Action<SimulatorUsbMessage> _send;
        private readonly Action<SimulatorUsbMessage>? _reset;

        public SimulatorUsbMessage(string key, TimeSpan interval, Action<SimulatorUsbMessage> send,
            Action<SimulatorUsbMessage>? reset = null, bool autoShouldUpdate = false)
        {
            Key = key;
            Interval = interval;
            _send = send;
            _reset = reset;
            AutoShouldUpdate = autoShouldUpdate;
            ShouldUpdate = true;
        }

        public Guid Id { get; } = Guid.NewGuid();

        /// <summary>
        /// Key of the parameter the message reads or writes.
        /// </summary>
        public string Key { get; }

        public TimeSpan Interval { get; }

        /// <summary>
        /// Whether each send leaves the next one due.
        /// </summary>
        public bool AutoShouldUpdate { get; }

        public DateTime LastSent { get; private set; } = DateTime.MinValue;

        public bool IsQueued { get; set; }

        /// <summary>
        /// Set when a send is wanted; cleared by each send.
        /// </summary>
        public bool ShouldUpdate { get; set; }

        /// <summary>
        /// Set once the message is reset; pending sends stop.
        /// </summary>
        public bool IsResetting { get; private set; }

        public void UpdateLastSent(DateTime time) => LastSent = time;

        public void Send()
        {
            if (!ShouldUpdate || IsResetting)
                return;

            ShouldUpdate = AutoShouldUpdate;
            _send(this);
        }

        public void Reset()
        {
            IsResetting = true;
            _reset?.Invoke(this);
        }
    }
}
