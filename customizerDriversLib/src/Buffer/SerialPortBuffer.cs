/*
 * Wraps a System.IO.Ports serial port as a buffer that publishes received bytes and connection
 * events as two published observables. ConnectionUpdate drives the lifecycle: an attach opens the
 * port and starts a background read loop, a detach closes it, and a terminate cancels the shared
 * token source and then closes it. The read loop copies each chunk into an unbounded byte channel,
 * and the raw-data observable drains that channel while the port is enabled. Status responses pass
 * through a second channel to the comms observable, which completes after forwarding a Terminate
 * response. Callers take both streams from GetConnections, and neither loop runs until Connect is
 * called.
 */
using customizerDriversLib.Entry;
using customizerDriversLib.Protocol.Responses;
using customizerDriversLib.Protocol.Responses.Connections;
using customizerDriversLib.Protocol.Responses.Errors;
using System;
using System.IO.Ports;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace customizerDriversLib.Buffer
{
    public class SerialPortBuffer : IBuffer
    {
        #region Fields
        /// <summary>
        /// Port name handed to SerialPort the first time Open runs.
        /// </summary>
        private readonly string _comPort;
        private readonly int _baudRate;
        private readonly DeviceConfig _config;

        private SerialPort _port;

        /// <summary>
        /// Starts true; a successful Open clears it, and Stop or a cancelled read sets it again.
        /// The read loop, the raw-data loop and WriteAsync all check it.
        /// </summary>
        private bool _disabled;

        private readonly IConnectableObservable<byte[]> _rawDataObs;
        private readonly IConnectableObservable<IResponse> _commsInfoObs;

        /// <summary>
        /// ReadSerialPort queues chunks here until the raw-data observable reads them; because it
        /// is unbounded, chunks pile up if nothing drains it.
        /// </summary>
        private readonly Channel<byte[]> _dataChannel;
        private readonly Channel<IResponse> _responseChannel;

        /// <summary>
        /// Cancelled only by a Terminate update; its token ends the raw-data loop and aborts a
        /// pending port read.
        /// </summary>
        private readonly System.Threading.CancellationTokenSource _bufferObsCancelSrc;

        #endregion

        public SerialPortBuffer(string port, int baudRate, DeviceConfig config)
        {

            _comPort = port;
            _baudRate = baudRate;
            _config = config;

            _disabled = true;

            _bufferObsCancelSrc = new System.Threading.CancellationTokenSource();

            _dataChannel = Channel.CreateUnbounded<byte[]>();
            _responseChannel = Channel.CreateUnbounded<IResponse>();

            // Forwards responses in arrival order. A Terminate connection response is sent once
            // and then completes the stream, after which the channel is no longer read. Other
            // exceptions are logged and the loop keeps going.
            _commsInfoObs = Observable.Create<IResponse>(async (subject) =>
            {
                while (true)
                {
                    try
                    {
                        IResponse data = await _responseChannel.Reader.ReadAsync();

                        if (data is IConnectionResp resp)
                        {
                            if (resp.ConnectionStatus == ConnectionStatusType.Terminate)
                            {
                                subject.OnNext(data); // Make sure it goes out.
                                subject.OnCompleted();
                                break;
                            }
                        }

                        subject.OnNext(data);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine($">>>>>>>>>>>>>> Exception in buffer IResponse observable: {ex}");
                    }


                }
            }).Publish();

            // While disabled it sleeps 500 ms instead of reading, so chunks queued before a detach
            // wait in the channel until the next attach; empty chunks are dropped.
            _rawDataObs = Observable.Create<byte[]>(async (subject) =>
            {
                while (true)
                {
                    if (_bufferObsCancelSrc.Token.IsCancellationRequested)
                    {
                        subject.OnCompleted();
                        break;
                    }

                    if (!_disabled)
                    {
                        try
                        {

                            // The cancel token lets a Terminate wake a read that is blocked on an
                            // empty channel; the resulting OperationCanceledException is swallowed
                            // and the next pass completes the stream.
                            byte[] data = await _dataChannel.Reader.ReadAsync(_bufferObsCancelSrc.Token);


                            if (data.Length > 0)
                            {
                                Console.WriteLine($">>>>>>>>>>>>>> protocol has data of size {data.Length}");
                                subject.OnNext(data);
                            }
                        }
                        catch (System.OperationCanceledException) { }
                        catch (Exception ex)
                        {
                            try
                            {
                                subject.OnError(ex);
                            }
                            catch (Exception)
                            {
                                throw;
                            }
                        }

                    }
                    else
                        await Task.Delay(500);
                }
            }).Publish();

        }

        /// <summary>
        /// Subscribe before calling Connect, because the published streams do not replay items that
        /// were emitted before a subscription.
        /// </summary>
        public (IConnectableObservable<byte[]> RawData, IConnectableObservable<IResponse> CommsData) GetConnections()
        {
            return (_rawDataObs, _commsInfoObs);
        }

        public void Connect()
        {
            _rawDataObs.Connect();
            _commsInfoObs.Connect();
        }

        /// <summary>
        /// On attach the status goes out first, followed by a ComErrorResp if the port could not be
        /// opened. On detach the port closes before the status is reported. On terminate the token
        /// is cancelled before Stop so the pending read ends, and the queued response then
        /// completes the comms stream. Other statuses are ignored.
        /// </summary>
        public void ConnectionUpdate(IConnectionResp resp)
        {
            if (resp.ConnectionStatus == ConnectionStatusType.AttachedNew || resp.ConnectionStatus == ConnectionStatusType.Attached)
            {
                _responseChannel.Writer.TryWrite(resp);
                if (!Open())
                    _responseChannel.Writer.TryWrite(new ComErrorResp());
            }

            else if (resp.ConnectionStatus == ConnectionStatusType.Detached)
            {
                Stop();
                _responseChannel.Writer.TryWrite(resp);
            }

            else if (resp.ConnectionStatus == ConnectionStatusType.Terminate)
            {
                _bufferObsCancelSrc.Cancel();
                Stop();
                _responseChannel.Writer.TryWrite(resp);
            }
        }

        public async Task WriteAsync(byte[] data)
        {
            try
            {
                if (!_disabled)
                {
                    // Writes go straight to the base stream and are flushed; while disabled, the
                    // data is dropped without notice.
                    await _port.BaseStream.WriteAsync(data, 0, data.Length).ConfigureAwait(false);
                    await _port.BaseStream.FlushAsync().ConfigureAwait(false);

                }
            }
            catch (Exception ex) when (ex is System.IO.IOException or ObjectDisposedException)
            {
                System.Console.WriteLine("Exception on " + _port.PortName + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Creates the SerialPort only once (8 data bits, no parity, one stop bit, RTS and DTR
        /// raised) and reopens the same object on later attaches. Returns false when the port is
        /// missing or access to it is denied; any other exception propagates to ConnectionUpdate.
        /// </summary>
        private bool Open()
        {
            bool ret = true;

            if (_port == null)
            {
                _port = new SerialPort(_comPort, _baudRate, Parity.None, 8, StopBits.One)
                {
                    WriteTimeout = _config.WriteTimeout,
                    RtsEnable = true,
                    DtrEnable = true
                };
            }

            try
            {
                if (!_port.IsOpen)
                {
                    _port.Open();
                }
                _disabled = false;
            }
            catch (System.IO.FileNotFoundException)
            {
                ret = false;
                _disabled = true;
            }
            catch (System.UnauthorizedAccessException)
            {
                ret = false;
                _disabled = true;
            }

            // The read loop runs on the thread pool and leaves on its own once _disabled is set
            // again.
            if (!_disabled)
                Task.Run(async () =>
                {
                    await ReadSerialPort();
                });

            return ret;
        }

        /// <summary>
        /// Marks the buffer disabled and closes the port, but keeps the SerialPort object so that
        /// Open can reopen it.
        /// </summary>
        private void Stop()
        {
            _disabled = true;
            if (_port != null && _port.IsOpen)
            {
                // A port gone with a write still queued never drains: close the stream without Close's flush.
                _port.BaseStream.Dispose();
                _port.Close();
            }
        }

        /// <summary>
        /// Reads up to 100 bytes per call into one reused buffer and queues a copy of exactly the
        /// bytes read; for example, a read of 37 bytes queues a 37-byte array. A cancellation,
        /// caused by Terminate, disables the buffer and reports a ComErrorResp. Any other read
        /// error, such as a stream disposed by Stop, loops back to the _disabled check.
        /// </summary>
        private async Task ReadSerialPort()
        {
            byte[] buffer = new byte[100];
            int numBytes;
            while (!_disabled)
            {
                try
                {
                    numBytes = await _port.BaseStream.ReadAsync(buffer, 0, buffer.Length, _bufferObsCancelSrc.Token);

                }
                catch (System.OperationCanceledException)
                {
                    // Port closed
                    _disabled = true;
                    _responseChannel.Writer.TryWrite(new ComErrorResp());
                    continue;
                }
                catch (Exception)
                {
                    continue;
                }



                await _dataChannel.Writer.WriteAsync(buffer.Take(numBytes).ToArray());
            }
        }
    }
}
