/*
 * Runs one command's exchange with a device. For each message the command yields, it subscribes to
 * the reply, writes the bytes, and waits up to ReplyTimeout milliseconds. Each reply goes back to
 * the command, to progress and to the mode tracker. The first timeout or a cancellation ends the
 * loop; the result (the timeout, else the command's result, else a TimeoutResp) is published once
 * through an AsyncSubject that GetObservable replays.
 */
using customizerDriversLib.Buffer;
using customizerDriversLib.Entry;
using customizerDriversLib.Entry.Commands;
using customizerDriversLib.Protocol.Responses;
using customizerDriversLib.Protocol.Responses.Errors;
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;

namespace customizerDriversLib.Tasks
{
    /// <summary>
    /// Sends each message of a command and waits for its reply (or the reply timeout), then emits the command's result.
    /// </summary>
    public class DeviceTask : IDeviceTask
    {
        private readonly ICmd _cmd;
        private readonly IBuffer _buffer;
        private readonly CancellationToken _cancel;
        private readonly IProgress<DeviceTaskProgress>? _progress;
        private readonly IObservable<IResponse> _responses;
        private readonly DeviceModeObservable _mode;
        private readonly DeviceConfig _config;
        private readonly IScheduler _scheduler;
        private readonly AsyncSubject<IResponse> _result;

        public DeviceTask(ICmd cmd, IBuffer buffer, CancellationToken cancel, IProgress<DeviceTaskProgress>? progress,
            IObservable<IResponse> responses, DeviceModeObservable mode, DeviceConfig config, IScheduler scheduler)
        {
            _cmd = cmd;
            _buffer = buffer;
            _cancel = cancel;
            _progress = progress;
            _responses = responses;
            _mode = mode;
            _config = config;
            _scheduler = scheduler;
            _result = new AsyncSubject<IResponse>();
        }

        public IObservable<IResponse> GetObservable() => _result;

        public IObservable<IResponse> Start()
        {
            // Observable.FromAsync runs Run once per subscription, and the AsyncSubject keeps only
            // the first completed result.
            return Observable.FromAsync(Run, _scheduler);
        }

        private async Task<IResponse> Run()
        {
            IResponse? timeout = null;
            var replies = 0;
            // Each item pairs the bytes of one message with the observable that yields its reply.
            foreach (var (data, replyObs) in _cmd.Execute(_responses))
            {
                // Cancellation is checked only between messages; a write or wait already under way
                // is not interrupted.
                if (_cancel.IsCancellationRequested)
                {
                    break;
                }

                // Subscribe before writing so that a quick reply is not missed.
                var reply = replyObs.Take(1)
                    .Timeout(TimeSpan.FromMilliseconds(_config.ReplyTimeout), Observable.Return<IResponse>(new TimeoutResp()), _scheduler)
                    .ToTask();
                // reply yields a TimeoutResp rather than an error when nothing arrives within
                // ReplyTimeout milliseconds.
                IResponse response;
                try
                {
                    await _buffer.WriteAsync(data);
                    response = await reply;
                }
                catch (Exception ex)
                {
                    // A failed write or an error in the reply stream ends the task with that error
                    // on both the subject and Start's observable.
                    _result.OnError(ex);
                    throw;
                }

                // The device tells which mode it is in by its replies to the mode switches.
                if (response is EnterCborModeResp)
                    _mode.ChangeMode(DeviceMode.CBOR);
                else if (response is IdnAsciiResp)
                    _mode.ChangeMode(DeviceMode.ASCII);

                _cmd.SetResponse(response);
                // RepliesReceived counts from 1; e.g. three messages whose second times out report
                // 1 and 2, and the result is that TimeoutResp.
                _progress?.Report(new DeviceTaskProgress(++replies, response));

                if (response is TimeoutResp)
                {
                    timeout = response;
                    break;
                }
            }

            // A timeout wins over the command's result; with neither (e.g. cancelled before the
            // first message), a TimeoutResp is emitted.
            var result = timeout ?? _cmd.GetResult() ?? new TimeoutResp();
            _result.OnNext(result);
            _result.OnCompleted();
            return result;
        }
    }
}
