/*
 * Listens on a named pipe on a thread-pool thread and acts on one-line text messages from other
 * processes: "FocusWindow" activates the main window on the UI thread, and a line starting with
 * "OpenFile" passes the rest of the line to App.OpenTabWithFile. Nothing listens until Start is
 * called; Stop clears the flag, which the loop checks only between connections.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using Avalonia.Controls;
using Avalonia.Threading;


namespace Customizer;

internal class AppPipeServer
{
    private string _pipeName;
    private Window _mainWindow;
    private bool _running;
    public AppPipeServer(string pipeName, Window mainWindow)
    {
        _pipeName = pipeName;
        _mainWindow = mainWindow;
    }
    public void Start()
    {
        _running = true;
        ThreadPool.QueueUserWorkItem(_ =>
        {
            // One server for all messages: a new one per message left no pipe between them, and a client
            // connecting then (the second of "FocusWindow", "OpenFile...") lost its message
            NamedPipeServerStream? server = null;
            while (_running)
            {
                try
                {
                    // The server persists across loop passes; after an exception it is null again,
                    // so a fresh instance is created here.
                    server ??= new NamedPipeServerStream(_pipeName, PipeDirection.In);
                    server.WaitForConnection();
                    // leaveOpen keeps the pipe alive when the reader is disposed, so the same
                    // server can accept the next client.
                    using var reader = new StreamReader(server, leaveOpen: true);
                    string? message = reader.ReadLine();
                    server.Disconnect();
                    if (message == "FocusWindow")
                    {
                        Dispatcher.UIThread.Post(() => _mainWindow.Activate());
                    }
                    else if (message?.StartsWith("OpenFile", StringComparison.OrdinalIgnoreCase) == true)
                    {
                        // The prefix test ignores case, and nothing after it is trimmed:
                        // "OpenFileC:\a.txt" yields "C:\a.txt".
                        var filePath = message["OpenFile".Length..];
                        App.OpenTabWithFile(filePath);
                    }
                }
                catch (Exception)
                {
                    // Ignore errors
                    server?.Dispose();
                    server = null;
                }
            }
            server?.Dispose();
        });
    }
    public void Stop()
    {
        _running = false;
    }
}
