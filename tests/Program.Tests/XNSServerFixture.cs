using Cybevel.TestPlanAutomation.Factories;
using Cybevel.TestPlanAutomation.Servers;
using Microsoft.AspNetCore.Builder;
using System.Net;

namespace Program.Tests;

/// <summary>
/// Starts the XNS test server stand-in once on 127.0.0.1:8083 for every test of the "XNS" collection, and gives
/// them the client the app makes for that address.
/// </summary>
public sealed class XNSServerFixture : IAsyncLifetime
{
    private WebApplication? server;

    public IXNS XNS { get; } = new XNSFactory().CreateXNS(IPAddress.Loopback);

    public async Task InitializeAsync()
    {
        server = TestServer.XNSServer.Build(["--urls", "http://127.0.0.1:8083"]);
        await server.StartAsync();
    }

    public async Task DisposeAsync()
    {
        await server!.DisposeAsync();
    }
}

[CollectionDefinition("XNS")]
public class XNSCollection : ICollectionFixture<XNSServerFixture>
{
}
