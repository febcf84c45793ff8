using customizerDriversLib.Entry.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using customizerDriversLib.Interop.Windows;
using customizerDriversLib.Protocol;
using customizerDriversLib.Protocol.Responses;
using customizerDriversLib.Protocol.Responses.Errors;
using customizerDriversLib.Protocol.Responses.Connections;
using customizerDriversLib.Tasks;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using customizerDriversLib.Buffer;
using System.Reactive.Disposables;
using System.Threading.Channels;
using customizerDriversLib.Interop.Stm32CubeProgrammer;
using customizerDriversLib.Entry.DeviceConnect;
using customizerDriversLib.Dfu;
using System.Reactive.Concurrency;

namespace customizerDriversLib.Entry
{
    public class DriverMain
    {
        class DeviceHolder
        {
            private readonly Device _device;
            private string _devicePath;
            public DeviceHolder(Device device, string devicePath)
            {
                _device = device;
                _devicePath = devicePath;
            }

            public Device Device => _device;
            public string DevicePath { get => _devicePath; set => _devicePath = value; }
        }

        private readonly DeviceFactoryWin32 _factory;
        private readonly IObservable<IObservable<DeviceEvent>> _devicesEventObservable;        

        private int _nextDriverId = 1;
        private readonly List<DeviceHolder> _devices;
        private readonly DeviceConfig _deviceConfig;
        private readonly IObservable<DeviceChange> _deviceChangeObservable;
        private readonly Channel<IObservable<DeviceEvent>> _channel;
        private readonly StCubeProg _stCubeProg;


        /// <summary>
        /// Constructs the DriverMain object used to interface with all devices on the system.
        /// </summary>
        /// <remarks>Note that only one instance of this class should be constructed per application</remarks>
        /// <param name="config">The configuration used for this device driver</param>
        public DriverMain(DeviceConfig config)
        {
            _deviceConfig = config;
            _factory = new DeviceFactoryWin32();
            _devices = new List<DeviceHolder>();
            foreach (var productId in config.ProductIds)
            {
                _factory.AddDeviceFilter(9877, productId);
            }
            _deviceChangeObservable = _factory.Start();

            _stCubeProg = new StCubeProg();

            _channel = Channel.CreateUnbounded<IObservable<DeviceEvent>>();
            _deviceChangeObservable.Subscribe(r => DeviceUpdate(r));

            //Device events are added to a single device observable thus they
            //are replayed to subscribers.
            _devicesEventObservable = Observable.Create<IObservable<DeviceEvent>>(async (subject, token) =>
            {
                while(!token.IsCancellationRequested)
                {
                    var deviceEventObs = await _channel.Reader.ReadAsync(token);
                    subject.OnNext(deviceEventObs);
                }                
            }).Replay().AutoConnect(1);


           


            

        }

        /// <summary>
        /// Constructed with DriverMain. This keeps a record of all devices that were or are on
        /// the system. This is needed since device info is replayed to subscribers.
        /// 
        /// The AutoConnect() is interesting as it automatically connects to the Observable 
        /// which is needed since we usually do this before DeviceStatusObs is called by the
        /// caller. Not connecting to the observable will mean the device won't show up. Observables
        /// are lazy so unsubscribers must subscribe to the observble to have items get generated.
        /// 
        /// If you are going to Merge the observable (like I did in the DeviceStatusObs) the
        /// AutoConnect will connect after the Merge so you need something like a delay to let the
        /// Merge connect.
        /// </summary>
        public IObservable<DeviceEvent> DeviceStatusObs => Observable.Merge(_devicesEventObservable);

        /// <summary>
        /// Returns a list of all the devices installed on the system that the driver can see.
        /// </summary>
        public IEnumerable<IDeviceInfo> GetAllInfoForDevices()
        {
            foreach(var deviceHolder in _devices)
            {
                yield return deviceHolder.Device.GetDeviceInfo();
            }
        }

        private void DeviceUpdate(DeviceChange deviceChange)
        {
            DeviceHolder? deviceHolder = FindDevice(deviceChange);
            IConnectionResp? resp = null;
            
            if(deviceHolder != null)
            {
                resp = _factory.GetInfo(true, deviceChange, deviceHolder.Device.GetDeviceInfo().DeviceId!.Value);
            }
            else if (deviceChange.Type == DeviceChangeType.Added)
            {
                resp = _factory.GetInfo(false, deviceChange, _nextDriverId);

                var buffer = new SerialPortBuffer(resp.DeviceInfo.ComPortName!.Value, 115200, _deviceConfig);

                var modeObs = new DeviceModeObservable(DeviceMode.ASCII);
                var cborProto = new CBorProt(modeObs.Observer);
                var protoObs = cborProto.Start(buffer);

                var device = new Device(buffer, protoObs, modeObs, _deviceConfig, Scheduler.Default);

                deviceHolder = new DeviceHolder(device, ((Win32DriverInfo)resp.DeviceInfo).DeviceInterfacePath);
                _devices.Add(deviceHolder);

                //Notify Observers of the new device
                _channel.Writer.TryWrite(device.EventObservable);

                buffer.Connect();

                _nextDriverId++;
            }

            //Notify device of change in connection status
            if(resp != null)
            {
                deviceHolder!.Device.ConnectionUpdate(resp);
            }                        
        }

        private DeviceHolder? FindDevice(DeviceChange deviceChange)
        {
            DeviceHolder? device = null;
            foreach(var devHolder in _devices)
            {
                //Comparision of paths done in a case insenstive fashion to avoid
                //comparision problems.
                if(devHolder.DevicePath.Equals(deviceChange.DevicePath, 
                    StringComparison.OrdinalIgnoreCase))
                {
                    device = devHolder;
                    break;
                }
            }
            return device;
        }


        /// <summary>
        /// Returns an IDeviceLink which is used by 3rd party plug-ins to
        /// communicate with the device.
        /// </summary>
        /// <param name="deviceId">Unique ID which represents the device.</param>
        /// <param name="accessLevel">Access level of the communication allowed 
        /// with this link by 3rd party plug-ins</param>
        /// <param name="password">Password required to elevate access. Only required
        /// if there is a reason not to have it in the plugin itself.</param>
        /// <returns>Device link created.</returns>
        public IDeviceLink GetLink(int deviceId, int? accessLevel, int password)
        {
            return new DeviceLink(deviceId, accessLevel, password, this);
        }

        public IDeviceLink GetLink(int deviceId)
        {
            return new DeviceLink(deviceId, null, 0, this);
        }

        /// <summary>
        /// Called by the Device Link to communicate with the actual device.
        /// </summary>
        public Task<IResponse> ExecuteCommand(int deviceId, int? accessLevel, int password, ICmd command) 
        {
            Task<IResponse> resp;
            DeviceHolder? device = 
                _devices.Where(r => r.Device.GetDeviceInfo().DeviceId == deviceId).FirstOrDefault();

            if(device == null)
            {
                resp = Task.Run<IResponse>(() =>
                {
                    return new DeviceDoesNotExistErrorResp();
                });
            }
            else if(device.Device.GetDeviceInfo().Status.GetValueOrDefault() == DeviceStatus.UnAvailable)
            {
                resp = Task.Run<IResponse>(() =>
                {
                    return new DeviceNotPresentErrorResp();
                });
            }
            else
            {
                resp = device.Device.ExecuteCommand(accessLevel, password, command);
            }
            
            return resp;
        }

        public void Terminate()
        {
            foreach(var device in _devices)
            {
                device.Device.ConnectionUpdate(new TerminatedConnectionResp());
            }
        }


        public DeviceProgrammer GetProgrammer(IDeviceLink deviceLink)
        {
            return new DeviceProgrammer(deviceLink, _stCubeProg, Scheduler.Default);
        }

        public IDfuHexReader DfuReader => _stCubeProg;
    }
}
