using System.Net;
using System.Net.Sockets;
using Xunit;

[assembly: AssemblyFixture(typeof(Customizer.Tests.Licensing.LicensingEnvironment))]

namespace Customizer.Tests.Licensing;

/// <summary>
/// Keeps every test away from the real user's application data and the real licence server: the user pool
/// stand-in and the account cache live in a temp folder, and the licence API is the refusing stand-in.
/// </summary>
public sealed class LicensingEnvironment : IDisposable
{
    private readonly HttpListener _licenseServer;

    public LicensingEnvironment()
    {
        Folder = Directory.CreateTempSubdirectory("customizer-tests-").FullName;
        Environment.SetEnvironmentVariable("COGNITO_USER_POOL_DIR", Path.Combine(Folder, "pool"));
        Environment.SetEnvironmentVariable("CUSTOMIZER_ACCOUNT_DIR", Path.Combine(Folder, "account"));

        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        _licenseServer = LicenseServer.Program.Start(port);
        Environment.SetEnvironmentVariable("CUSTOMIZER_LICENSE_API", $"http://127.0.0.1:{port}/");
    }

    public string Folder { get; }

    /// <summary>The code the user pool stand-in last mailed to the user for the purpose, as the person reads it.</summary>
    public string ReadCode(string email, string purpose) =>
        File.ReadLines(Path.Combine(Folder, "pool", "codes.txt"))
            .Last(line => line.Contains($" {email} {purpose} code: "))
            .Split(' ')
            .Last();

    public void Dispose()
    {
        _licenseServer.Close();
        Directory.Delete(Folder, true);
    }
}
