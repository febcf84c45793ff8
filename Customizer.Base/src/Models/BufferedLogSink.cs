/*
 * Collects Serilog events as formatted text in a bounded buffer and publishes copies of that
 * buffer through an observable. Emit formats each event, appends it, drops the oldest line once
 * the limit is passed, and counts lines added since the last flush. FlushBuffer publishes a copy
 * of the whole buffer only when that count is above zero, then resets the count. A flush happens
 * when the count reaches the batch size or on each timer tick, and both paths lock the buffer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting;
using Serilog.Formatting.Display;

namespace Customizer.Models;

public class BufferedLogSink : ILogEventSink, IDisposable
{
    private readonly ReplaySubject<List<string>> _logSubject;
    private readonly LinkedList<string> _logBuffer;
    private readonly int _maxBufferSize;
    private readonly ITextFormatter _formatter;
    private readonly TimeSpan _throttleInterval;
    private readonly int _batchSize;
    private int _batchCounter;

    public IObservable<List<string>> Logs => _logSubject;
    private readonly CompositeDisposable _disposable;

    public BufferedLogSink(
        int maxBufferSize = 1000,
        int throttleIntervalMs = 500,
        int batchSize = 50,
        string outputTemplate = "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj}{NewLine}{Exception}",
        IFormatProvider formatProvider = null)
    {
        _disposable = new();
        _maxBufferSize = maxBufferSize;
        _throttleInterval = TimeSpan.FromMilliseconds(throttleIntervalMs);
        _batchSize = batchSize;
        _formatter = new MessageTemplateTextFormatter(outputTemplate, formatProvider);
        _logBuffer = new LinkedList<string>();
        // A replay size of 1 hands each new subscriber the latest snapshot immediately.
        _logSubject = new ReplaySubject<List<string>>(1);

        // Periodic flush based on time interval
        Observable.Interval(_throttleInterval).Subscribe(_ => FlushBuffer()).DisposeWith(_disposable);
    }

    public void Emit(LogEvent logEvent)
    {
        if (logEvent == null)
            throw new ArgumentNullException(nameof(logEvent));

        // Emit can be called from many threads, and the timer flushes from another thread, so the
        // buffer and the counter change only under this lock.
        lock (_logBuffer)
        {
            using var sw = new StringWriter();
            _formatter.Format(logEvent, sw);
            var log = sw.ToString();

            // Add log to buffer
            _logBuffer.AddLast(log);

            // With the defaults, the 1001st line evicts the first, so a snapshot holds at most
            // 1000 lines. The counter counts lines since the last flush, not the buffer size.
            _batchCounter++;
            // Maintain buffer size by removing oldest entries
            if (_logBuffer.Count > _maxBufferSize)
            {
                _logBuffer.RemoveFirst();
            }

            // Flush if batch size reached
            if (_batchCounter >= _batchSize)
            {
                // This call runs inside the lock. Monitor locks are reentrant, so the lock inside
                // FlushBuffer does not block here.
                FlushBuffer();
            }
        }
    }

    private void FlushBuffer()
    {
        lock (_logBuffer)
        {
            // A zero count means no new lines since the last flush, so idle timer ticks publish
            // nothing.
            if(_batchCounter <= 0)
                return;

            // Emit combined logs as a single batch
            _logSubject.OnNext(new List<string>(_logBuffer));
            _batchCounter = 0;
        }
    }

    public void Dispose()
    {
        // The timer subscription is disposed before the subject completes, which stops further
        // timer flushes from reaching it.
        _disposable.Dispose();
        _logSubject.OnCompleted();
        _logSubject.Dispose();
    }
}
