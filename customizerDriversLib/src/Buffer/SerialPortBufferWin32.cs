/*
 * Fulfils the same buffer contract as the SerialPort-based version, but opens the device directly
 * through Win32 CreateFile with overlapped I/O and wraps the handle in an asynchronous FileStream.
 * Attach opens the handle, sets the baud rate, enables DTR and RTS through the device control
 * block, and then enables reads; Detach and Terminate close the handle. Reading happens inside the
 * raw-data observable itself, which pulls up to 10 bytes per pass from the FileStream, so no
 * separate reader task or byte channel is needed. Connection and error responses go through one
 * unbounded channel to the comms observable, which completes after a Terminate response; both
 * loops start only when Connect is called.
 */
using customizerDriversLib.Entry;
using customizerDriversLib.Interop.Windows.Win32;
using customizerDriversLib.Protocol.Responses;
using customizerDriversLib.Protocol.Responses.Connections;
using customizerDriversLib.Protocol.Responses.Errors;
using Microsoft.Win32.SafeHandles;
using System;
using System.IO;
using System.IO.Ports;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace customizerDriversLib.Buffer
{
    public class SerialPortBufferWin32 : IBuffer
    {
        #region Fields
        /// <summary>
        /// Device path passed to CreateFile on every Open.
        /// </summary>
        private readonly string _port;
        private readonly int _baudRate;
        private readonly DeviceConfig _config;

        /// <summary>
        /// Replaced by each Open, then closed and cleared by Stop; it is null while detached or
        /// after a failed open.
        /// </summary>
        private SafeFileHandle _handle;
        // FileStream for read/write operations.
        private FileStream _file;

        /// <summary>
        /// Starts true; Open clears it once the FileStream exists, and Stop, a cancelled read or a
        /// failed stream creation set it again.
        /// </summary>
        private bool _disabled;

        private readonly IConnectableObservable<byte[]> _rawDataObs;
        private readonly IConnectableObservable<IResponse> _commsInfoObs;

        private readonly Channel<IResponse> _channel;

        /// <summary>
        /// Cancelled by a Terminate update so the raw-data loop completes its stream. It is also
        /// checked so that a cancellation during Terminate is not reported as a port error.
        /// </summary>
        private readonly System.Threading.CancellationTokenSource _bufferObsCancelSrc;
        #endregion



        public SerialPortBufferWin32(string port, int baudRate, DeviceConfig config)
        {
            _port = port;
            _baudRate = baudRate;
            _config = config;

            _disabled = true;

            _bufferObsCancelSrc = new System.Threading.CancellationTokenSource();
            _channel = Channel.CreateUnbounded<IResponse>();

            _commsInfoObs = Observable.Create<IResponse>(async (subject) =>
            {
                while (true)
                {
                    try
                    {
                        IResponse data = await _channel.Reader.ReadAsync();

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

            // This loop does the reading itself. Each pass allocates a fresh 10-byte array, reads
            // into it and shrinks it to the count read, so every emitted array is its own object
            // sized to its data. For example, a read of 4 bytes emits a 4-byte array, and a read
            // of 0 bytes emits nothing.
            _rawDataObs = Observable.Create<byte[]>(async (subject, token) =>
            {
                byte[] _buffer = new byte[10];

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

                            _buffer = new byte[10];
                            int data = await _file.ReadAsync(_buffer, 0, _buffer.Length);

                            Array.Resize(ref _buffer, data);

                            if (_buffer.Length > 0)
                            {
                                Console.WriteLine($">>>>>>>>>>>>>> protocol has data of size {_buffer.Length}");
                                subject.OnNext(_buffer);
                            }
                        }
                        catch (System.OperationCanceledException)
                        {
                            // Port likely closed
                            _disabled = true;
                            // A cancellation while Terminate is under way is expected, so only an
                            // unexpected cancellation reports a ComErrorResp.
                            if (!_bufferObsCancelSrc.Token.IsCancellationRequested)
                                _channel.Writer.TryWrite(new ComErrorResp());
                        }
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
        /// Uses the same order as the other buffers. Attach queues the status and adds a
        /// ComErrorResp if Open fails. Detach closes before reporting. Terminate cancels the loop
        /// token, closes the handle, and then queues the response that completes the comms stream.
        /// </summary>
        public void ConnectionUpdate(IConnectionResp resp)
        {
            if (resp.ConnectionStatus == ConnectionStatusType.AttachedNew || resp.ConnectionStatus == ConnectionStatusType.Attached)
            {
                _channel.Writer.TryWrite(resp);
                if (!Open())
                    _channel.Writer.TryWrite(new ComErrorResp());
            }

            else if (resp.ConnectionStatus == ConnectionStatusType.Detached)
            {
                Stop();
                _channel.Writer.TryWrite(resp);
            }

            else if (resp.ConnectionStatus == ConnectionStatusType.Terminate)
            {
                _bufferObsCancelSrc.Cancel();
                Stop();
                _channel.Writer.TryWrite(resp);
            }
        }

        /// <summary>
        /// Returns false only when CreateFile gives an invalid handle, in which case _handle is
        /// left null. If creating the FileStream fails, the buffer stays disabled and the exception
        /// is rethrown to the caller.
        /// </summary>
        public bool Open()
        {
            bool open = true;

            _handle = OpenHidForReadWrite(_port);

            if (_handle.IsInvalid)
            {
                int errCode = Marshal.GetLastWin32Error();

                _handle = null;
                open = false;
            }
            else
            {
                // The DCB is read back first so that only the baud rate, DTR and RTS change and
                // the port's other settings stay as they were.
                WinBase.DCB dcb = new WinBase.DCB();
                // Retrieve the current state of the serial port.
                WinBase.GetCommState(_handle, ref dcb);

                // Set the Baud rate.
                dcb.BaudRate = (uint)_baudRate;
                // Enable the DTR Control.
                dcb.FDtrControl = WinBase.DtrOptions.DtrControlEnable;
                // Enable the RTS Control.
                dcb.FRtsControl = WinBase.RtsOptions.RtsControlEnable;
                // Update the state of the serial connection
                WinBase.SetCommState(_handle, ref dcb);

                try
                {
                    // Asynchronous mode with a 10-byte buffer, matching the overlapped handle that
                    // OpenHidForReadWrite created; reads are enabled only after the stream exists.
                    _file = new FileStream(_handle, FileAccess.ReadWrite, 10, true);

                    _disabled = false;
                }
                catch (Exception)
                {
                    _disabled = true;
                    throw;
                }

            }

            return open;
        }

        /// <summary>
        /// Sets the flag first so the raw-data loop starts no new reads, then closes the handle
        /// under the FileStream. The stream reference is cleared so WriteAsync treats the port as
        /// closed.
        /// </summary>
        public void Stop()
        {
            try
            {
                _disabled = true;
                if (_handle != null)
                {
                    _handle.Close();
                    _handle = null;
                }

                _file = null;

            }
            catch (System.IO.IOException) { }

        }

        /// <summary>
        /// Copies _file into a local first, so a Stop on another thread that clears the field
        /// between the null check and the write cannot affect this call. Writes while closed are
        /// logged and dropped.
        /// </summary>
        public async Task WriteAsync(byte[] data)
        {
            try
            {
                FileStream file = _file;
                if (file == null)
                {
                    System.Console.WriteLine("Port " + _port + " is not open.");
                    return;
                }
                await file.WriteAsync(data, 0, data.Length);
                await file.FlushAsync();
            }
            catch (System.IO.IOException ex)
            {
                System.Console.WriteLine("Exception on " + _port + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Opens the path for exclusive, overlapped read and write and requires the device to exist
        /// already; an invalid handle tells Open that it failed.
        /// </summary>
        private SafeFileHandle OpenHidForReadWrite(string DevicePath)

        {

            SafeFileHandle handleToDevice = Kernel32.CreateFile(DevicePath,
                                                                       0xC0000000u, // GENERIC_READ | GENERIC_WRITE
                                                                       0,     // no sharing
                                                                       IntPtr.Zero,
                                                                       3,     // OPEN_EXISTING
                                                                       0x40000000,  // FILE_FLAG_OVERLAPPED
                                                                       IntPtr.Zero);
            return handleToDevice;

        }


    }
}
