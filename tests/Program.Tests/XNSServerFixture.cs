using Cybevel.TestPlanAutomation.Factories;
using Cybevel.TestPlanAutomation.Servers;
using Microsoft.AspNetCore.Builder;
using System.Net;

namespace Program.Tests;

/// <summary>
/// Starts the XNS test server stand-in once on 127.0.0.1:8083 for every test of the "XNS" collection, and gives
/// them the client the app makes for that address. The port is fixed, so the test assemblies that start it (run side
/// by side by <c>dotnet test Program.sln</c>) take turns: each holds a lock file while its server runs.
/// </summary>
public sealed class XNSServerFixture : IAsyncLifetime
{
    private WebApplication? server;

    private FileStream? portLock;

    public IXNS XNS { get; } = new XNSFactory().CreateXNS(IPAddress.Loopback);

    public async Task InitializeAsync()
    {
        portLock = await LockPortAsync();
        server = TestServer.XNSServer.Build(["--urls", "http://127.0.0.1:8083"]);
        await server.StartAsync();
    }

    public async Task DisposeAsync()
    {
        await server!.DisposeAsync();
        portLock!.Dispose();
    }

    /// <summary>
    /// Waits until no other test process holds the port (a file opened without sharing is locked across processes).
    /// </summary>
    private static async Task<FileStream> LockPortAsync()
    {
        string path = Path.Combine(Path.GetTempPath(), "xns-stand-in-8083.lock");
        while (true)
        {
            try
            {
                return new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException)
            {
                await Task.Delay(500);
            }
        }
    }
}

[CollectionDefinition("XNS")]
public class XNSCollection : ICollectionFixture<XNSServerFixture>
{
}
