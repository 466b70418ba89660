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
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.Hardware.Devices.Simulation;
using Cybevel.Hardware.Factories;
using Cybevel.Hardware.Services;
using Cybevel.TestPlanAutomation.Results;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Results;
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

    private const string SeparatePolarityPlanUUID = "5d0c6a3e-7b1f-4e2a-9c44-2f6e8a1b0c02";

    private const string IntegratedPolarityPlanUUID = "5d0c6a3e-7b1f-4e2a-9c44-2f6e8a1b0c03";

    private const string OneCablePlanUUID = "5d0c6a3e-7b1f-4e2a-9c44-2f6e8a1b0c04";

    /// <summary>
    /// End A of the plan that steps its serial number and counts its DUTs.
    /// </summary>
    private const string CountedEndAUUID = "5d0c6a3e-0000-4000-8000-000000000014";

    /// <summary>
    /// This same array is passed with every Start call in these tests, so all runs report Operator
    /// = Tester.
    /// </summary>
    private static readonly CustomFieldValue[] Fields = [new CustomFieldValue("Operator") { Value = "Tester" }];

    /// <summary>
    /// Chooses a plan, and its block when it has more than one, through the test's change transaction, as the plan
    /// and block pages do; waits until the run page has the block.
    /// </summary>
    private static async Task ChooseAsync(TestApp app, string planUUID, int block)
    {
        // The plan is fetched from the server and not from the cached list, so the block instances
        // compared in the wait below come from this same object.
        TestPlan plan = await app.Get<Server>().GetTestPlanAsync(planUUID);
        app.Test.SetTestPlanForChangeTransaction(plan);
        // A plan with one block is not given a block here, so callers pass 0 for such plans. An
        // index past TestBlocks makes the wait condition throw rather than time out.
        if (plan.TestBlocks.Count > 1)
        {
            app.Test.SetTestBlockForChangeTransaction(plan.TestBlocks[block]);
        }

        // Committing the block to the run page happens on another thread, so the wait checks both
        // the test's block and the run page's Test.
        await TestApp.Until(() => app.Test.TestBlock == plan.TestBlocks[block] && app.Get<RunTestViewModel>().Test is not null);
    }

    /// <summary>
    /// Starts a measurement of the chosen block and waits until the run has ended.
    /// </summary>
    private static async Task MeasureAsync(TestApp app, string serialNumber)
    {
        // The count is taken before Start, so the wait below only succeeds on a
        // NoTestStatusMessage from this run. The caller must have called
        // Listen<NoTestStatusMessage>, or Received stays empty and Until fails after 30 s.
        int runs = app.Received<NoTestStatusMessage>().Count;
        app.Test.Start(EMeasurementMode.Measurement, serialNumber, Fields);
        await TestApp.Until(() => app.Received<NoTestStatusMessage>().Count > runs);
    }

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
        Assert.Equal(4, app.Get<Server>().TestPlans.Count);
        // The local station comes first, followed by the server's stations. Other tests rely on
        // this order by taking Stations[0] as the local station.
        Assert.Equal(["Local Devices Only", "Station A", "Station B"], coordinator.StationsManager.Stations.Select(station => station.Name));
    }

    [Fact]
    public async Task StationAIsChosenWithItsDevicesInitialized()
    {
        using var app = new TestApp();
        // Listening starts before connecting so that messages sent while the station is set up are
        // kept.
        app.Listen<StationChangedMessage>();
        app.Listen<DevicesChangedMessage>();

        await app.ConnectAndChooseStationAAsync();

        ICableAssemblyStation station = app.Get<TestStation>().Station;
        Assert.Equal("Station A", station.Name);
        Assert.True(station.Devices.OfType<IRLM>().Single().IsInitialized);
        Assert.True(station.Devices.OfType<IPTM>().Single().IsInitialized);
        // The last StationChangedMessage must carry the same station instance that TestStation now
        // holds.
        Assert.Same(station, app.Received<StationChangedMessage>().Last().NewStation);
        Assert.NotEmpty(app.Received<DevicesChangedMessage>());
    }

    [Fact]
    public async Task ChosenBlockIsCommittedToTheRunPageAndOneTheStationCannotRunIsRefused()
    {
        using var app = new TestApp();
        await app.ConnectAndChooseStationAAsync();

        // The integrated-polarity block needs an RD-SP, which station A lacks.
        TestPlan integrated = await app.Get<Server>().GetTestPlanAsync(IntegratedPolarityPlanUUID);
        app.Test.SetTestPlanForChangeTransaction(integrated);
        // The refusal is shown through the Dialogs fake, which returns 0, the first action. The
        // wait is needed because the check runs after the call returns.
        await TestApp.Until(() => app.Dialogs.Shown.Count > 0);

        Assert.Contains("requires an RD-SP", app.Dialogs.Shown.Single());
        // A refused plan commits no block, so TestBlock is still null before a valid plan is
        // chosen.
        Assert.Null(app.Test.TestBlock);
        // Block 1 of the two-cable plan is End B. Its optical paths are named 1b to 4b.
        await ChooseAsync(app, TwoCablesPlanUUID, 1);

        Assert.Equal("Duplex SM, 2 cables End B", app.Get<RunTestViewModel>().TestDescription);
        Assert.Equal(["1b", "2b", "3b", "4b"], app.Get<FiberMappingViewModel>().OpticalPaths.Select(path => path.Fiber));
        Assert.Same(app.Get<RunMeasurementTestViewModel>(), app.Get<RunTestViewModel>().Test);
        Assert.IsAssignableFrom<IRLM>(app.Test.Device);
        // With no reference tracked yet, the run page opens in the Reference state.
        Assert.Equal(ETestDisplayState.Reference, app.Get<RunMeasurementTestViewModel>().TestDisplayState);
    }

    [Fact]
    public async Task ReferenceThenMeasurementReportTheirStatusesAndTheResultsReachTheServer()
    {
        using var app = new TestApp();
        app.Listen<NoTestStatusMessage>();
        await app.ConnectAndChooseStationAAsync();
        await ChooseAsync(app, TwoCablesPlanUUID, 1);
        // Operate registers its answers on the messenger, so it must come before Start. Messages
        // sent earlier are not answered.
        app.Operate();

        // The run page answers the reference configuration itself and shows the completion.
        app.Test.Start(EMeasurementMode.Reference, string.Empty, Fields);
        // Listen was called before connecting, so the first NoTestStatusMessage marks the end of
        // the reference run.
        await TestApp.Until(() => app.Received<NoTestStatusMessage>().Count == 1);
        await TestApp.Until(() => app.Get<RunMeasurementTestViewModel>().TestDisplayState == ETestDisplayState.Measurement);
        Assert.True(app.Get<ReferenceTracker>().HasTrackedReference);
        await MeasureAsync(app, "APP-ILRL-1");

        // Each run ends with exactly one NoTestStatusMessage, in start order: one reference run,
        // then one measurement run.
        Assert.Equal([EMeasurementMode.Reference, EMeasurementMode.Measurement], app.Received<NoTestStatusMessage>().Select(message => message.MeasurementMode));
        Assert.True(app.Get<RunMeasurementTestViewModel>().TestPassed);
        // The two-cable plan gives one summary per cable: two.
        Assert.Equal(2, app.Get<RunMeasurementTestViewModel>().CableSummaries.Count);
        CombinedDUTResults results = await app.Get<Server>().GetLatestResultsForDUTAsync("APP-ILRL-1");
        Assert.Equal(["1b", "2b", "3b", "4b"], results.ILRLResults.FiberMeasurements.Select(fiber => fiber.Fiber));
        Assert.True(results.ILRLResults.OverallPassed);
    }

    [Fact]
    public async Task CombinedBlockRunsOnTheRLMAndThePTMOfTheStation()
    {
        using var app = new TestApp();
        app.Listen<NoTestStatusMessage>();
        await app.ConnectAndChooseStationAAsync();
        // Block 0 of the two-cable plan measures IL/RL and polarity together, so both the RLM and
        // the PTM of station A are used.
        await ChooseAsync(app, TwoCablesPlanUUID, 0);
        app.Operate();

        await MeasureAsync(app, "APP-COMB-1");

        Assert.True(app.Get<RunMeasurementTestViewModel>().TestPassed);
        Assert.NotEmpty(app.Get<RunMeasurementTestViewModel>().PolarityCableSummaries);
        CombinedDUTResults results = await app.Get<Server>().GetLatestResultsForDUTAsync("APP-COMB-1");
        // The four fibers of one end are expected, alongside a passing polarity result.
        Assert.Equal(4, results.ILRLResults.FiberMeasurements.Count);
        Assert.True(results.PolarityResults.OverallPassed);
    }

    [Fact]
    public async Task PolarityBlockOfTheSeparatePlanRunsOnThePTM()
    {
        using var app = new TestApp();
        app.Listen<NoTestStatusMessage>();
        await app.ConnectAndChooseStationAAsync();
        // Block 1 of the separate-polarity plan is its polarity block, which runs on the PTM only.
        await ChooseAsync(app, SeparatePolarityPlanUUID, 1);
        app.Operate();

        await MeasureAsync(app, "APP-POL-1");

        Assert.IsAssignableFrom<IPTM>(app.Test.Device);
        CombinedDUTResults results = await app.Get<Server>().GetLatestResultsForDUTAsync("APP-POL-1");
        Assert.True(results.PolarityResults.OverallPassed);
    }

    [Fact]
    public async Task IntegratedPolarityBlockRunsOnTheRDSPOfTheSimulatedRDPFactory()
    {
        // As App.SetupSimulatedHardware configures it, but no mapping fails: a failed one shows detector images
        // through WPF.
        var rdpFactory = new SimulatedRDPFactory();
        // Switches the factory to creating an RD-SP, which station A's own instruments do not
        // include.
        rdpFactory.ConfigureRDSPCreation(true);
        rdpFactory.ConfigureFailureChance(0);
        // Two identical mappings of fibers 1 to 24, each fiber onto itself (fiber 5 maps to 5), so
        // the detected map equals the expected one.
        rdpFactory.ConfigureMappings([Enumerable.Range(1, 24).Select(fiber => (int?)fiber), Enumerable.Range(1, 24).Select(fiber => (int?)fiber)]);
        // Passing the factory replaces TestApp's default RDPFactory, which finds no camera.
        using var app = new TestApp(rdpFactory);
        app.Listen<NoTestStatusMessage>();
        await app.ConnectAndChooseStationAAsync();
        await ChooseAsync(app, IntegratedPolarityPlanUUID, 0);
        app.Operate();

        await MeasureAsync(app, "APP-RDSP-1");

        // The device is the RD-SP from the factory, not the station's PTM.
        Assert.IsAssignableFrom<IRDSP>(app.Test.Device);
        CombinedDUTResults results = await app.Get<Server>().GetLatestResultsForDUTAsync("APP-RDSP-1");
        Assert.Equal(4, results.ILRLResults.FiberMeasurements.Count);
        Assert.True(results.PolarityResults.OverallPassed);
    }

    [Fact]
    public async Task SimulatedLocalRLMRunsTheOneCablePlanReferenceThenMeasurement()
    {
        using var app = new TestApp();
        app.Listen<NoTestStatusMessage>();
        // Connects to the server without logging in or choosing a station.
        await app.Get<OperationsCoordinator>().SetServerAsync(IPAddress.Loopback, false);
        // The RLM of App.SetupSimulatedHardware, found by the local station.
        SimulatedRLM rlm = new SimulatedDeviceFactory().CreateSimulatedRLM("12345678", [1310, 1490, 1550, 1625], 2, [2, 24, 24], new Cybevel.Version("02.03.00"), EFiberType.TbareSM, ECoreSize.Size_9, ERLMModel.RF460);
        rlm.ConfigureLength(3.0, 3.15);
        rlm.ConfigureRLa(80, 90);
        // Detection must be configured before the station is set, because the local station looks
        // for its devices when it is chosen.
        app.Detection.ConfigureDevices([rlm]);
        // Stations[0] is the local station, which now finds only the simulated RLM.
        await app.Get<TestStation>().SetStationAsync(app.Get<StationsManager>().Stations[0]);
        await ChooseAsync(app, OneCablePlanUUID, 0);
        app.Operate();

        app.Test.Start(EMeasurementMode.Reference, string.Empty, Fields);
        await TestApp.Until(() => app.Received<NoTestStatusMessage>().Count == 1);
        await MeasureAsync(app, "APP-LOCAL-1");

        Assert.Equal([EMeasurementMode.Reference, EMeasurementMode.Measurement], app.Received<NoTestStatusMessage>().Select(message => message.MeasurementMode));
        CombinedDUTResults results = await app.Get<Server>().GetLatestResultsForDUTAsync("APP-LOCAL-1");
        // The one-cable plan measures End A, with two fibers: 1a and 2a.
        Assert.Equal(["1a", "2a"], results.ILRLResults.FiberMeasurements.Select(fiber => fiber.Fiber));
        Assert.True(results.ILRLResults.OverallPassed);
    }

    [Fact]
    public async Task SecondRunOfADUTLoadsItsResultsWithoutAskingWhenThatWasPreset()
    {
        using var app = new TestApp();
        app.Listen<NoTestStatusMessage>();
        app.Listen<TestingCableStatusMessage>();
        app.Listen<DUTResultsAlreadyExistStatusMessage>();
        await app.ConnectAndChooseStationAAsync();
        await ChooseAsync(app, TwoCablesPlanUUID, 1);
        app.Operate();
        await MeasureAsync(app, "APP-AGAIN-1");

        // Presets loading the existing results, so the app does not ask.
        app.Test.SetLoadExistingResults(true);
        await MeasureAsync(app, "APP-AGAIN-1");

        // No DUTResultsAlreadyExistStatusMessage means the operator was never asked. Two runs
        // still give two TestingCableStatusMessages.
        Assert.Empty(app.Received<DUTResultsAlreadyExistStatusMessage>());
        Assert.Equal(2, app.Received<TestingCableStatusMessage>().Count);
        Assert.True(app.Get<RunMeasurementTestViewModel>().TestPassed);
    }

    [Fact]
    public async Task LabelsOfAFinishedTestAreMadeAndExportedAtTheLocalStation()
    {
        using var app = new TestApp();
        app.Listen<NoTestStatusMessage>();
        app.Listen<LabelsGeneratedMessage>();
        app.Listen<LabelsProcessingFinishedMessage>();
        await app.Get<OperationsCoordinator>().SetServerAsync(IPAddress.Loopback, false);
        // The local station finds station A's instruments on this computer.
        app.Detection.ConfigureDevices(app.Get<Server>().Stations.Single(station => station.Name == "Station A").Devices.ToList());
        await app.Get<TestStation>().SetStationAsync(app.Get<StationsManager>().Stations[0]);
        // A fresh temporary folder, so exactly one file for the serial number can be expected in
        // it.
        string folder = Directory.CreateTempSubdirectory().FullName;
        ((LocalStation)app.Get<TestStation>().Station).SetExporter(folder);
        await ChooseAsync(app, SeparatePolarityPlanUUID, 0);
        app.Operate();

        await MeasureAsync(app, "APP-LABEL-1");
        // Labels are made after the run has ended, so the wait is for
        // LabelsProcessingFinishedMessage and not for the run's end.
        await TestApp.Until(() => app.Received<LabelsProcessingFinishedMessage>().Count == 1);

        var labels = app.Received<LabelsGeneratedMessage>().Single().Labels;
        Assert.NotEmpty(labels.PrintLabelData);
        // The exported file must hold exactly the bytes of ExportLabelData. The name pattern
        // matches the serial number with any extension.
        Assert.Equal(labels.ExportLabelData, File.ReadAllBytes(Assert.Single(Directory.GetFiles(folder, "APP-LABEL-1.*"))));
        Directory.Delete(folder, true);
    }

    [Fact]
    public async Task NextDUTStepsTheSerialNumberAndCountsTheDUT()
    {
        using var app = new TestApp();
        app.Listen<NoTestStatusMessage>();
        app.Listen<FinishedStatusMessage>();
        await app.ConnectAndChooseStationAAsync();
        await ChooseAsync(app, SeparatePolarityPlanUUID, 0);
        var runTest = app.Get<RunTestViewModel>();
        // The serial number and the Box field are set on the run page before the run, because Next
        // DUT steps both of them.
        runTest.SerialNumber = "DUT-0001";
        CustomFieldViewModel box = runTest.CustomFields.Single(field => field.Name == "Box");
        box.Value = "BOX-07";

        // The operator ends the finished test with Next DUT.
        app.Operate(endFinishedTests: false);
        app.Test.Start(EMeasurementMode.Measurement, runTest.SerialNumber, Fields);
        await TestApp.Until(() => app.Received<FinishedStatusMessage>().Count == 1);
        // Next DUT steps the trailing number of each value: DUT-0001 becomes DUT-0002 and BOX-07
        // becomes BOX-08. The DUT count reads 2.
        runTest.NextDUTCommand.Execute(null);

        Assert.Equal("DUT-0002", runTest.SerialNumber);
        Assert.Equal("BOX-08", box.Value);
        Assert.Equal(2, runTest.DUTCount.Count);
        // Next DUT also ends the finished test, which shows as the run's one NoTestStatusMessage.
        await TestApp.Until(() => app.Received<NoTestStatusMessage>().Count == 1);
    }

    [Fact]
    public async Task APITakesFieldsAndATestPlanAndTellsTheDUTCount()
    {
        using var app = new TestApp();
        await app.ConnectAndChooseStationAAsync();
        app.Get<APIServer>();
        using var client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:26000") };
        // Builds a push of one block (End A of the counted plan) for DUT API-1, with the given
        // plan and retry mode.
        object Push(string plan, string retryMode) => new { testPlan = new { uuid = plan }, testBlocksToRun = new[] { new { uuid = CountedEndAUUID } }, dutSerialNum = "API-1", retryMode };

        // Asked to load a DUT's existing results, the app judges them against the pushed block: API-1 has none.
        var withoutResults = await client.PostAsJsonAsync("/api/pushTestPlan", Push(SeparatePolarityPlanUUID, "yes"));
        // With the default retry mode the push is accepted and commits the pushed block.
        var pushed = await client.PostAsJsonAsync("/api/pushTestPlan", Push(SeparatePolarityPlanUUID, "default"));
        var unknown = await client.PostAsJsonAsync("/api/pushTestPlan", Push("00000000-0000-0000-0000-000000000000", "default"));
        // Pushing fields sets the run page's serial number and the value of the named custom
        // field.
        var fields = await client.PostAsJsonAsync("/api/pushFields", new { dutSerialNum = "API-2", fields = new Dictionary<string, string> { ["Operator"] = "Kim" } });
        var count = await client.GetAsync("/api/dut/count");

        Assert.Equal(HttpStatusCode.NotFound, withoutResults.StatusCode);
        Assert.Equal(HttpStatusCode.OK, pushed.StatusCode);
        Assert.Equal(CountedEndAUUID, app.Test.TestBlock.UUID);
        Assert.Equal(HttpStatusCode.NotFound, unknown.StatusCode);
        Assert.Equal(HttpStatusCode.OK, fields.StatusCode);
        Assert.Equal("API-2", app.Get<RunTestViewModel>().SerialNumber);
        Assert.Equal("Kim", app.Get<RunTestViewModel>().CustomFields.Single(field => field.Name == "Operator").Value);
        Assert.Equal(HttpStatusCode.OK, count.StatusCode);
        // After one accepted push of the counted plan, the API reports a DUT count of 1.
        Assert.Equal(1, (await count.Content.ReadFromJsonAsync<System.Text.Json.JsonElement>()).GetProperty("dutCount").GetInt32());
    }

    [Fact]
    public async Task ClearedSecondExportLocationIsSavedAsNone()
    {
        using var app = new TestApp();
        // The load ends setting up the local station's printer, which needs System.Printing (Windows only).
        await Record.ExceptionAsync(app.Get<SettingsManager>().LoadLocalStationSettingsAsync);
        // A station view model over the local station, using the Folders fake for its folder
        // pickers.
        var station = new StationViewModel(app.LocalStation, null, app.Get<DeviceViewModelFactory>(), app.Get<ICatalogProvider>(), app.Folders);
        string first = Directory.CreateTempSubdirectory().FullName;
        string second = Directory.CreateTempSubdirectory().FullName;
        // The pickers take the queued folders in order: the first change gets the first folder,
        // the second change gets the second.
        app.Folders.Folders.Enqueue(first);
        app.Folders.Folders.Enqueue(second);

        station.ChangeExportLocationCommand.Execute(EExporter.First);
        station.ChangeExportLocationCommand.Execute(EExporter.Second);
        // Clearing the second export location must save it without touching the first.
        station.ClearExportLocationCommand.Execute(EExporter.Second);

        // Reads the settings back from the in-memory SaveService, under the tag and scope the app
        // saves them with.
        var saved = app.Saved.Load<LocalStationSettings>("Local Station Settings", EScope.Application);
        Assert.Equal(first, saved.ExportLocation);
        // The cleared location is saved as null, not as an empty string.
        Assert.Null(saved.SecondExportLocation);
        Directory.Delete(first);
        Directory.Delete(second);
    }
}
