/*
 * Fulfils the buffer contract with raw Win32 calls and a dedicated reader thread instead of a .NET
 * stream. Attach opens the device with overlapped I/O, sets the baud rate, DTR and RTS, and starts
 * a background thread. That thread waits for receive-character events with WaitCommEvent and
 * drains incoming bytes through ReadData into an unbounded byte channel. The raw-data observable
 * forwards those chunks while the buffer is enabled, and the comms observable forwards status and
 * error responses until a Terminate response completes it. Writes are overlapped WriteFile calls
 * that block until they finish, wrapped in an async method.
 */
using customizerDriversLib.Entry;
using customizerDriversLib.Interop.Windows.Win32;
using customizerDriversLib.Protocol.Responses;
using customizerDriversLib.Protocol.Responses.Connections;
using customizerDriversLib.Protocol.Responses.Errors;
using Microsoft.Win32.SafeHandles;
using System;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace customizerDriversLib.Buffer
{
    public class SerialPortBufferWin32All : IBuffer
    {
        #region Fields
        /// <summary>
        /// Device path passed to CreateFile on every Open.
        /// </summary>
        private readonly string _port;
        private readonly int _baudRate;
        private readonly DeviceConfig _config;

        /// <summary>
        /// Shared by the reader thread, WriteAndWait and Stop. Stop nulls it, and the reader
        /// thread's catch filter tolerates the resulting exceptions once the buffer is disabled.
        /// </summary>
        private SafeFileHandle _handle;
        

        /// <summary>
        /// Set false at the end of a successful Open; set true by Stop or when the reader thread
        /// hits a Win32 error. The reader thread and the raw-data loop both check it.
        /// </summary>
        private bool _disabled;

        private readonly IConnectableObservable<byte[]> _rawDataObs;
        private readonly IConnectableObservable<IResponse> _commsInfoObs;

        private readonly Channel<IResponse> _responseChannel;
        /// <summary>
        /// The reader thread fills it and the raw-data observable drains it.
        /// </summary>
        private readonly Channel<byte[]> _dataChannel;

        private readonly System.Threading.CancellationTokenSource _bufferObsCancelSrc;

        /// <summary>
        /// A new thread is created on each successful Open; as a background thread, it does not
        /// keep the process alive.
        /// </summary>
        private Thread _ReadThread;
        #endregion



        public SerialPortBufferWin32All(string port, int baudRate, DeviceConfig config)
        {
            _port = port;
            _baudRate = baudRate;
            _config = config;

            _disabled = true;

            _bufferObsCancelSrc = new System.Threading.CancellationTokenSource();
            _dataChannel = Channel.CreateUnbounded<byte[]>();
            _responseChannel = Channel.CreateUnbounded<IResponse>();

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

            // Same polling loop as the SerialPort variant: while disabled it sleeps 500 ms, and
            // otherwise it waits on the byte channel with the cancel token so that a Terminate
            // ends it.
            _rawDataObs = Observable.Create<byte[]>(async (subject, token) =>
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

        public (IConnectableObservable<byte[]> RawData, IConnectableObservable<IResponse> CommsData) GetConnections()
        {
            return (_rawDataObs, _commsInfoObs);
        }

        public void Connect()
        {
            _rawDataObs.Connect();
            _commsInfoObs.Connect();
        }

        public void ConnectionUpdate(IConnectionResp resp)
        {
            // Attach queues the status and adds a ComErrorResp when Open fails. Detach closes
            // before reporting. Terminate cancels the loop token before closing, so the raw-data
            // loop completes.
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

        /// <summary>
        /// Keeps the existing DCB settings apart from the baud rate, DTR and RTS, then starts a
        /// fresh reader thread. Returns false only for an invalid handle, leaving _handle null.
        /// </summary>
        private bool Open()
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
                WinBase.DCB dcb = new WinBase.DCB();
                // Retrieve the current state of the serial port.
                WinBase.GetCommState(_handle, ref dcb);

                // Set the Baudrate.
                dcb.BaudRate = (uint)_baudRate;
                // Enable the DTR Control.
                dcb.FDtrControl = WinBase.DtrOptions.DtrControlEnable;
                // Enable the RTS Control.
                dcb.FRtsControl = WinBase.RtsOptions.RtsControlEnable;
                // Update the state of the serial connection
                WinBase.SetCommState(_handle, ref dcb);

                _ReadThread = new Thread(ReceivedThread)
                {
                    IsBackground = true,
                    Priority = ThreadPriority.AboveNormal,
                    Name = "SerialPortBuffer_ReadThread"
                };
                _ReadThread.Start();
                _disabled = false;

            }

            return open;
        }

        /// <summary>
        /// Only sets the flag and closes the handle; an IOException from closing is ignored.
        /// </summary>
        private void Stop()
        {
            try
            {
                _disabled = true;
                if (_handle != null)
                {
                    _handle.Close();
                    _handle = null;
                }
            }
            catch (System.IO.IOException) { }

        }

        /// <summary>
        /// WriteAndWait blocks the calling thread until the write completes, so this method
        /// finishes synchronously. Failures are logged with the Win32 code and not thrown.
        /// </summary>
        public async Task WriteAsync(byte[] data)
        {
            bool success;

            success = WriteAndWait(data, out int errCode);


            if (!success)
            {
                System.Console.WriteLine("Write error on " + _port + ": " + errCode);
            }


            await Task.Delay(0);
        }

        /// <summary>
        /// Pins the array because the kernel may still read from it after WriteFile returns, and
        /// uses a fresh manual-reset event as the completion signal. Whether the write succeeds at
        /// once or completes later, the final status is read from InternalLow, and 0 means success.
        /// Any immediate error other than 997 returns that code at once.
        /// </summary>
        private bool WriteAndWait(byte[] data, out int errCode)
        {
            using (ManualResetEvent waitHandle = new ManualResetEvent(false))
            {
                GCHandle pin = GCHandle.Alloc(data, GCHandleType.Pinned);
                try
                {
                    NativeOverlapped overlapped = new NativeOverlapped()
                    {
                        EventHandle = waitHandle.SafeWaitHandle.DangerousGetHandle()
                    };

                    if (!Kernel32.WriteFile(_handle, data, (uint)data.Length, out _, ref overlapped))
                    {
                        errCode = Marshal.GetLastWin32Error();
                        // Windows error 997: I/O pending.
                        if (errCode != 997)
                            return false;

                        // Blocks with no timeout until the device finishes the write; the pin is
                        // held until then.
                        waitHandle.WaitOne();
                    }

                    // The completion status is held in InternalLow.
                    errCode = (int)overlapped.InternalLow.ToInt64();
                    return errCode == 0;
                }
                finally
                {
                    pin.Free();
                }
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

        /// <summary>
        /// Drains anything already buffered when it starts, then loops. Each pass arms the mask for
        /// EV_RxChar, issues an overlapped WaitCommEvent, blocks on the event if the wait is
        /// pending, and drains the data when the event reports received characters. A Win32 failure
        /// other than 997 leaves errCode non-zero and ends the loop, and errors from a handle that
        /// Stop released are swallowed.
        /// </summary>
        private void ReceivedThread()
        {
            byte[] data;

            // One event and one overlapped structure are reused for every WaitCommEvent on this
            // thread; because the event resets automatically, each wait consumes exactly one
            // signal.
            AutoResetEvent waitHandle = new AutoResetEvent(false);
            NativeOverlapped overlapped = new NativeOverlapped()
            {
                EventHandle = waitHandle.SafeWaitHandle.DangerousGetHandle()
            };

            int errCode = 0;

            try
            {
            // Check data on start
            data = ReadData();
            if (data.Length > 0)
            {
                _dataChannel.Writer.WriteAsync(data);
            }

            // main loop
            while (!_disabled)
            {
                // Set up for events 
                if (!Kernel32_Comms.SetCommMask(_handle, Kernel32_Comms.CommMaskOptions.EV_RxChar))
                {
                    // The mask is re-armed on every pass; if that fails, the error code is kept so
                    // the connection is reported as lost after the loop.
                    errCode = Marshal.GetLastWin32Error();
                    break;
                }

                // Wait for event

                Kernel32_Comms.CommMaskOptions eventStatus;

                // A pending overlapped wait returns false with 997. That code is cleared so it is
                // not taken for an error, and the thread then blocks until the event fires.
                if (!Kernel32_Comms.WaitCommEvent(_handle, out eventStatus, ref overlapped))
                {
                    errCode = Marshal.GetLastWin32Error();

                    // Wait indefinitely....
                    if (errCode != 997)
                        break;
                    else
                        errCode = 0;

                    waitHandle.WaitOne();

                }

                // Event found....
                if (eventStatus.HasFlag(Kernel32_Comms.CommMaskOptions.EV_RxChar))
                {
                    // New data, read it.
                    data = ReadData();

                    if (data.Length > 0)
                    {
                        _dataChannel.Writer.WriteAsync(data);
                    }
                }
            }
            }
            catch (Exception ex) when (_disabled && (ex is ObjectDisposedException || ex is ArgumentNullException || ex is NullReferenceException))
            {
                // The handle was released by Stop while this thread was using it.
            }

            // A clean exit through _disabled leaves errCode at 0 and reports nothing, so only
            // Win32 failures produce a ComErrorResp.
            if (errCode != 0)
            {
                // Assume we lost the connection.
                _disabled = true;
                _responseChannel.Writer.TryWrite(new ComErrorResp());
            }

        }

        /// <summary>
        /// Reads one byte per ReadFile call into a memory stream until a call returns zero bytes. A
        /// pending read (997) is cancelled and ends the loop but keeps the bytes read so far; any
        /// other failure discards them and returns an empty array. For example, three buffered
        /// bytes take three one-byte reads, then a fourth read returns 0 or pends, giving a 3-byte
        /// array. A null or invalid handle also gives an empty array.
        /// </summary>
        private byte[] ReadData()
        {
            MemoryStream temp = new MemoryStream(200);

            byte[] buffer = new byte[1];
            uint ReadSize;
            NativeOverlapped overlapped = new NativeOverlapped();


            // Check that there is something in the buffer...
            if (_handle != null && !_handle.IsInvalid)
            {
                do
                {
                    if (!Kernel32.ReadFile(_handle,
                               buffer,
                               (uint)buffer.Length,
                               out ReadSize,
                               ref overlapped))
                    {
                        // Windows error 997: I/O pending.
                        int errCode = Marshal.GetLastWin32Error();
                        if (errCode == 997)
                        {
                            // Cancelling means no read remains outstanding on the handle once this
                            // method returns.
                            Kernel32.CancelIo(_handle);
                            break;
                        }
                        else
                        {
                            temp = new MemoryStream(200);
                            break;
                        }

                    }

                    if (ReadSize > 0)
                    {
                        temp.Write(buffer, 0, (int)ReadSize);
                    }

                } while (ReadSize > 0);




            }

            return temp.ToArray();
        }



    }
}
