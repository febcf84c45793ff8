// Stand-in for the licence server (the REST API behind Licensing.ApiService, CUSTOMIZER_LICENSE_API):
// listens on http://127.0.0.1:<port>/ and answers every call with 403 Forbidden; no licence is ever valid.
// Start: dotnet run --project stubs/LicenseServer -- <port>
using System.Net;

namespace LicenseServer;

public static class Program
{
    public static void Main(string[] args)
    {
        using var listener = Start(int.Parse(args[0]));
        Console.WriteLine($"Licence server stand-in refusing every call on {listener.Prefixes.First()}");
        Thread.Sleep(Timeout.Infinite);
    }

    /// <summary>Starts refusing calls on the port; stop it with Stop or Close.</summary>
    public static HttpListener Start(int port)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        _ = Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                try
                {
                    var context = await listener.GetContextAsync();
                    Console.WriteLine($"{context.Request.HttpMethod} {context.Request.Url?.AbsolutePath}: 403");
                    context.Response.StatusCode = (int)HttpStatusCode.Forbidden;
                    context.Response.Close();
                }
                catch (Exception e) when (e is HttpListenerException or ObjectDisposedException)
                {
                }
            }
        });
        return listener;
    }
}
