/*
 * Runs device commands one at a time, queuing mode-switch and access tasks ahead of each command.
 * AddTask reads the first desired-mode value, queues a switch command when the command's mode
 * differs from it, and queues an access task for CBOR commands. It then queues the command itself
 * and returns a Task tied to that command's response observable. KickOff enqueues a task and
 * starts a drain, and the semaphore lets only one drain loop run at a time.
 */
using System;
using System.Collections.Concurrent;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using customizerDriversLib.Buffer;
using customizerDriversLib.Entry;
using customizerDriversLib.Entry.Commands;
using customizerDriversLib.Entry.Commands.Ascii;
using customizerDriversLib.Protocol.Responses;
using customizerDriversLib.Security;

namespace customizerDriversLib.Tasks
{
    public class DeviceTasks
    {
        private readonly IBuffer _buffer;
        private readonly DeviceConfig _config;
        private readonly DeviceAccess _security;
        /// <summary>
        /// A count of one makes this a non-blocking lock around draining the queue.
        /// </summary>
        private readonly SemaphoreSlim _taskInProgress;
        private readonly ConcurrentQueue<IDeviceTask> _tasks;

        private readonly DeviceModeObservable _desiredDeviceMode;
        private readonly IObservable<IResponse> _deviceResponseObservable;

        public DeviceTasks(
            IBuffer buffer, DeviceModeObservable desiredDeviceMode, IObservable<IResponse> deviceResponseObservable, DeviceConfig config, 
            DeviceAccess security)
        {
            _buffer = buffer;
            _deviceResponseObservable = deviceResponseObservable;
            _desiredDeviceMode = desiredDeviceMode;
            _config = config;
            _security = security;
            _taskInProgress = new SemaphoreSlim(1);
            _tasks = new ConcurrentQueue<IDeviceTask>();
        }

        public Task<IResponse> AddTask(int? accessLevel, int password, ICmd command, CancellationToken cancel,
            IProgress<DeviceTaskProgress> progress)
        {
            // Blocks until the mode observable emits a value, which is then compared with the
            // command's mode to decide whether a switch is needed.
            var desiredMode = _desiredDeviceMode.Observer.FirstAsync().Wait();

            // An idn command performs the ASCII reset itself, so no extra idn task is queued ahead
            // of it.
            if (command.Mode == DeviceMode.ASCII && desiredMode == DeviceMode.CBOR)
            {
                _desiredDeviceMode.ChangeMode(DeviceMode.ASCII);

                // Send the idn? command to reset device into ASCII mode.
                if (command is IdnAsciiCmd == false)
                {
                    IDeviceTask idnTask = new DeviceTask(new IdnAsciiCmd(), _buffer, cancel, null, _deviceResponseObservable, _desiredDeviceMode, _config, Scheduler.Default);
                    KickOff(idnTask);
                }
                
            }
            else if (command.Mode == DeviceMode.CBOR && desiredMode == DeviceMode.ASCII)
            {
                // Send the "\r\ncbor\r\n" signal to reset device into CBOR mode.
                IDeviceTask cborTask = new DeviceTask(new EnterCborAsciiCmd(), _buffer, cancel, null, _deviceResponseObservable, _desiredDeviceMode, _config, Scheduler.Default);

                _desiredDeviceMode.ChangeMode(DeviceMode.CBOR);

                // Queue order is run order, so the device enters CBOR before the access task and
                // the command that follow.
                KickOff(cborTask);
            }
            else if (command.Mode == DeviceMode.ASCII)
            {
                // No switch is needed here because the mode is unchanged, so the desired mode is
                // only set again.
                _desiredDeviceMode.ChangeMode(DeviceMode.ASCII);
            }
            else
            {
                _desiredDeviceMode.ChangeMode(DeviceMode.CBOR);
            }

            if (command.Mode == DeviceMode.CBOR)
            {
                // Each CBOR command is preceded by an access task built from the password and the
                // optional access level.
                IDeviceTask securityTask = _security.AccessTask(password, accessLevel, _buffer, cancel, null, _deviceResponseObservable);
                    
                KickOff(securityTask);
            }

            // manually changing security for commands that receive the security token
            if (command is ISecurityTokenReceiver securityCommand && accessLevel.HasValue)
            {
                // This only happens when an access level is given.
                securityCommand.UpdateSecurity(_security);
            }

            IDeviceTask task = new DeviceTask(command, _buffer, cancel, progress, _deviceResponseObservable, _desiredDeviceMode, _config, Scheduler.Default);

            // The Task subscribes to the response before KickOff starts the command.
            Task<IResponse> subject = task.GetObservable().ToTask();

            KickOff(task);

            return subject;
        }

        private void KickOff(IDeviceTask task)
        {
            _tasks.Enqueue(task);

            // The returned Task is not awaited, so KickOff may return while the drain is still
            // running.
            ProcessTasks();
        }

        private async Task ProcessTasks()
        {
            // one at a time
            while (!_tasks.IsEmpty && _taskInProgress.Wait(0))
            {
                try
                {
                    while (_tasks.TryDequeue(out IDeviceTask currentTask))
                    {
                        // DefaultIfEmpty keeps the await from throwing when a task's observable
                        // completes without values, and each task finishes before the next is
                        // dequeued.
                        await currentTask.Start().DefaultIfEmpty();
                    }
                }
                finally
                {
                    // Releasing in finally frees the semaphore even when a task throws.
                    _taskInProgress.Release();
                }
            }
        }
    }
}
