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
            while (_running)
            {
                try
                {
                    using var server = new NamedPipeServerStream(_pipeName, PipeDirection.In);
                    server.WaitForConnection();
                    using var reader = new StreamReader(server);
                    string? message = reader.ReadLine();
                    if (message == "FocusWindow")
                    {
                        Dispatcher.UIThread.Post(() => _mainWindow.Activate());
                    }
                    else if (message?.StartsWith("OpenFile", StringComparison.OrdinalIgnoreCase) == true)
                    {
                        var filePath = message["OpenFile".Length..];
                        App.OpenTabWithFile(filePath);
                    }
                }
                catch (Exception)
                {
                    // Ignore errors
                }
            }
        });
    }
    public void Stop()
    {
        _running = false;
    }
}
