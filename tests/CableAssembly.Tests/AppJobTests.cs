using CableAssembly.Messages;
using CableAssembly.Messages.Labels;
using CableAssembly.Messages.Status;
using CableAssembly.Models;
using CableAssembly.Models.API;
using CableAssembly.Models.Servers;
using CableAssembly.Models.Stations;
using CableAssembly.Models.Testing;
using CableAssembly.Settings;
using CableAssembly.ViewModels;
using CableAssembly.ViewModels.Devices;
using Cybevel.Core.Localization;
using Cybevel.Core.Utility;
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.TestPlanAutomation.Results;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using Program.Tests;
using System.Net;
using System.Net.Http.Json;

namespace CableAssembly.Tests;

/// <summary>
/// The app's jobs through its own classes, wired as the app wires them, against the XNS stand-in and the simulated
/// instruments of its stations. One app per test; they run one at a time (the app's messenger is shared).
/// </summary>
[Collection("XNS")]
public class AppJobTests
{
    private const string TwoCablesPlanUUID = "5d0c6a3e-7b1f-4e2a-9c44-2f6e8a1b0c01";

    [Fact]
    public async Task AdminLogsInToTheServerAndAWrongPasswordChangesNothing()
    {
        using var app = new TestApp();
        var coordinator = app.Get<OperationsCoordinator>();

        var refused = await coordinator.SetServerAndAuthenticateUserAsync(IPAddress.Loopback, new NetworkCredential("admin", "wrong"), false);

        Assert.False(refused.Authenticated);
        Assert.False(app.Get<Server>().IsConnected);
        Assert.Empty(coordinator.StationsManager.Stations);

        var accepted = await coordinator.SetServerAndAuthenticateUserAsync(IPAddress.Loopback, new NetworkCredential("admin", "admin123"), false);

        Assert.True(accepted.Authenticated);
        Assert.False(string.IsNullOrEmpty(accepted.Token));
        Assert.Equal(3, app.Get<Server>().TestPlans.Count);
        Assert.Equal(["Local Devices Only", "Station A", "Station B"], coordinator.StationsManager.Stations.Select(station => station.Name));
    }

    [Fact]
    public async Task StationAIsChosenWithItsDevicesInitialized()
    {
        using var app = new TestApp();
        app.Listen<StationChangedMessage>();
        app.Listen<DevicesChangedMessage>();

        await app.ConnectAndChooseStationAAsync();

        ICableAssemblyStation station = app.Get<TestStation>().Station;
        Assert.Equal("Station A", station.Name);
        Assert.True(station.Devices.OfType<IRLM>().Single().IsInitialized);
        Assert.True(station.Devices.OfType<IPTM>().Single().IsInitialized);
        Assert.Same(station, app.Received<StationChangedMessage>().Last().NewStation);
        Assert.NotEmpty(app.Received<DevicesChangedMessage>());
    }

    [Fact]
    public async Task ClearedSecondExportLocationIsSavedAsNone()
    {
        using var app = new TestApp();
        // The load ends setting up the local station's printer, which needs System.Printing (Windows only).
        await Record.ExceptionAsync(app.Get<SettingsManager>().LoadLocalStationSettingsAsync);
        var station = new StationViewModel(app.LocalStation, null, app.Get<DeviceViewModelFactory>(), app.Get<ICatalogProvider>(), app.Folders);
        string first = Directory.CreateTempSubdirectory().FullName;
        string second = Directory.CreateTempSubdirectory().FullName;
        app.Folders.Folders.Enqueue(first);
        app.Folders.Folders.Enqueue(second);

        station.ChangeExportLocationCommand.Execute(EExporter.First);
        station.ChangeExportLocationCommand.Execute(EExporter.Second);
        station.ClearExportLocationCommand.Execute(EExporter.Second);

        var saved = app.Saved.Load<LocalStationSettings>("Local Station Settings", EScope.Application);
        Assert.Equal(first, saved.ExportLocation);
        Assert.Null(saved.SecondExportLocation);
        Directory.Delete(first);
        Directory.Delete(second);
    }
}
