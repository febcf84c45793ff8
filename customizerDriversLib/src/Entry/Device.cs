using System;
using System.Linq;

using System.Threading;
using System.Threading.Tasks;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;

using customizerDriversLib.Buffer;
using customizerDriversLib.Protocol;
using customizerDriversLib.Protocol.Responses;
using customizerDriversLib.Protocol.Responses.Connections;
using customizerDriversLib.Tasks;
using customizerDriversLib.Utility;
using customizerDriversLib.Security;
using customizerDriversLib.Entry.Commands;
using TS200Security;
using customizerDriversLib.Protocol.Responses.Errors;

namespace customizerDriversLib.Entry
{
    /// <summary>
    /// This class connects all the other core components (Buffer, Tasks, and Protocol) together to form an entry
    /// point for interacting with the device.
    /// </summary>
    public class Device
    {
        private readonly IBuffer _buffer;
        private readonly IObservable<IResponse> _response;
        private readonly DeviceModeObservable _deviceModeObservable;
        private readonly DeviceConfig _config;
        private readonly IScheduler _scheduler;

        private DeviceAccess _security;
        private DeviceTasks _devTasks;
        private readonly IObservable<IDeviceInfo> _deviceInfoObservable;
        private readonly IObservable<DeviceEvent> _deviceEventObservable;
        private readonly IObservable<Unit> _heartbeatObservable;
        private readonly IObservable<IConnectionResp> _lossOfCommsObservable;
        private readonly object _lock;
        private Version _usbVersion;

        public Device(IBuffer buffer, IObservable<IResponse> response, DeviceModeObservable
            deviceModeObservable, DeviceConfig config, IScheduler scheduler)
        {
            _buffer = buffer;
            _response = response;
            _deviceModeObservable = deviceModeObservable;
            _config = config;
            _scheduler = scheduler;
            _lock = new object();
            _response.Subscribe(r => {
                var info = GetDeviceInfo();
                var txt = r == null ?
                    $"---------- Device-{info.DeviceId}: The response is NULL" :
                    $"---------- Device-{info.DeviceId}: The response is {r}.";

                Console.WriteLine(txt);
            }, () => {
                var info = GetDeviceInfo();
                Console.WriteLine($"Device-{info.DeviceId} stream completed.");
            });

            // When two or more IConnectionResp's come in and it's enough that IDeviceInfo.IsThereAnUpdate(IDeviceInfo),
            // this observable will send out just one value in respose, which is IDeviceInfo.Update(IDeviceInfo),
            // containing the latest data.
            _deviceInfoObservable = _response.
                OfType<IConnectionResp>().                                                //  only consider IConnectionResp's
                Scan((new DeviceInfo(), false), (acc, current) =>                         // aggregate previous results into an object
                {
                    var b = acc.Item1.IsThereAnUpdate(current.DeviceInfo);                  //  if there's an update return the new result or repeat
                    return (b ? new DeviceInfo(acc.Item1, current.DeviceInfo) : acc.Item1, b);
                }).
                Where(r => r.Item2).                                                      // filter out the IDeviceInfo reports with no new info
                Select(r => r.Item1).                                                     // filter out the boolean leaving only the IDeviceInfo result
                Replay(1);
            ((IConnectableObservable<IDeviceInfo>)_deviceInfoObservable).Connect();

            // This piece will decide what to do if a IConnectionResp event timeout takes place. If there's a timeout specified
            // (greater than null), the response in case of inactivity is to generate a CommsLostConnectionResp, otherwise the
            // observable does never generate any value.
            if (_config.LossOfCommsTimeout.HasValue)
                _lossOfCommsObservable =
                    _response.
                    Select(r => 
                        Observable.Amb(                                                           // cancel any ongoing timer and get the new timer result
                            _response.Select(_ => false),                                         // produce a response, i.e.: cancel the running timer
                            Observable.Timer(                                                     // produce a response after the timeout, i.e.: timeout!
                                TimeSpan.FromMilliseconds(_config.LossOfCommsTimeout.Value), _scheduler).Select(_ => true))).
                    Switch().Where(r => r).Select(_ => new CommsLostConnectionResp());            // produce a timeout reported IConnectionResp
            else                                                                               // timeout not specified in the config, do not produce a timeout response
                _lossOfCommsObservable = Observable.Never<IConnectionResp>();

            _deviceEventObservable =
                _response.
                    OfType<IConnectionResp>().
                    Where(r => r.ConnectionStatus != ConnectionStatusType.Informational).
                Merge(_deviceInfoObservable.Select(r => new InformationalConnectionResp(r))).
                Merge(_lossOfCommsObservable).
                WithLatestFrom(_deviceInfoObservable, (r1, r2) => new DeviceEvent(r2, r1)).Publish();
            _deviceEventObservable.Subscribe(r =>
            {
                if (r.Info.UsbVersion.HasValue)
                {
                    var update = false;
                    if(_usbVersion == null)
                    {
                        _usbVersion = r.Info.UsbVersion.Value;
                        update = true;
                    }
                    else if(r.Info.UsbVersion.Value != _usbVersion)
                    {
                        _usbVersion = r.Info.UsbVersion.Value;
                        update = true;
                    }

                    if (update)
                    {
                        IKeyAlgorithm algorithm;
                        if (_usbVersion >= new System.Version(2, 1))
                        {
                            algorithm = new Miniv2KeyAlgorithm();
                        }
                        else
                        {
                            algorithm = new Ts200SecurityOrig();
                        }

                        //Tie in the security layer when a device connects
                        _security = new DeviceAccess(_response, _deviceInfoObservable, algorithm, _config, Scheduler.Default);

                        lock (_lock)
                        {
                            _devTasks = new DeviceTasks(
                                _buffer,
                                _deviceModeObservable,
                                _response,
                                _config,
                                _security);
                        }
                    }
                }
            });
            ((IConnectableObservable<DeviceEvent>)_deviceEventObservable).Connect();
            
            if(config.HeartbeatTime.HasValue)
            {
                _heartbeatObservable = Observable.Interval(TimeSpan.FromMilliseconds(config.HeartbeatTime.Value), _scheduler).
                    Select(r => Observable.FromAsync(async () => {
                        var info = GetDeviceInfo();
                        if (info.DeviceId != null &&
                            info.Status != DeviceStatus.UnAvailable)
                        {
                            await ExecuteCommand(accessLevel: null, 0, new ReadAppHeaderCmd());
                        }

                        return Unit.Default;
                    }, _scheduler )).
                    Concat().Publish();
                ((IConnectableObservable<Unit>)_heartbeatObservable).Connect();
            }
        }

        /// <summary>
        /// ResponseObservable
        /// </summary>
        public IObservable<IResponse> ResponseObservable => _response;

        /// <summary>
        /// InfoObservable
        /// </summary>
        public IObservable<IDeviceInfo> InfoObservable => _deviceInfoObservable;

        /// <summary>
        /// EventObservable
        /// </summary>
        public IObservable<DeviceEvent> EventObservable => _deviceEventObservable;

        /// <summary>
        /// Security
        /// </summary>
        public ISecurityAccess Security => _security;

        /// <summary>
        /// Query the latest device information stored in this device entry-point object.
        /// </summary>
        /// <returns>IDeviceInfo</returns>
        public IDeviceInfo GetDeviceInfo()
        {
            var task = _deviceInfoObservable.Amb(Observable.Return(new DeviceInfo())).FirstAsync().ToTask();
            task.Wait(10);
            
            return task.Result;
        }

        /// <summary>
        /// Add the command to the task queue
        /// </summary>
        /// <param name="accessLevel">The access level requested for execution of the command</param>
        /// <param name="password">The password key to execute the command</param>
        /// <param name="command">The command to be executed on the device</param>
        /// <returns>Task containing the response from the command</returns>
        public Task<IResponse> ExecuteCommand(int? accessLevel, int password, ICmd command)
        {
            //Make sure the command is compatible with the connected device hardware/firmware version
            var compat = new Compatibility(command, this.GetDeviceInfo().UsbVersion.Value);
            
            Task<IResponse> t;
            if (compat.IsCompatible() == false)
            {
                t = Task.Run(() =>
                {
                    return compat.GetErrorResponse();
                });
            }
            else
            {

                if (_devTasks == null)
                {
                    t = Task.Run<IResponse>(() =>
                    {
                        return new DeviceNotReadyErrorResp();
                    });
                }
                else
                {
                    CancellationToken token = default(CancellationToken);
                    lock (_lock)
                    {
                        t = _devTasks.AddTask(accessLevel, password, command, token, null);
                    }
                }
            }

            return t;
        }

        public void ConnectionUpdate(IConnectionResp resp)
        {
            _buffer.ConnectionUpdate(resp);

            // Reset the device back to ascii mode.
            if(resp.ConnectionStatus == ConnectionStatusType.Detached ||
                resp.ConnectionStatus == ConnectionStatusType.Attached)
            {
                _deviceModeObservable.ChangeMode(DeviceMode.ASCII);
            }
        }
    }
}
