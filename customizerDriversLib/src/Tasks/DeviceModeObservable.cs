using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace customizerDriversLib.Tasks
{
    /// <summary>
    /// The mode the device is (to be) in. Subscribers get the current mode first, then each change.
    /// </summary>
    public class DeviceModeObservable
    {
        private readonly BehaviorSubject<DeviceMode> _mode;

        public DeviceModeObservable(DeviceMode initial)
        {
            _mode = new BehaviorSubject<DeviceMode>(initial);
        }

        public IObservable<DeviceMode> Observer => _mode.AsObservable();

        public void ChangeMode(DeviceMode mode)
        {
            if (_mode.Value != mode)
            {
                _mode.OnNext(mode);
            }
        }
    }
}
