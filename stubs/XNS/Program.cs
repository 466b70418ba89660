// Stand-in for the XNS test server: the entry point of `dotnet run --project stubs/XNS -- --urls http://127.0.0.1:8083`.
TestServer.XNSServer.Build(args).Run();
