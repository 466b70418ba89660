/*
 * Runs the test block runners from the factory's tracing variants against the simulated
 * instruments of station A and the server fixture shared by the "XNS" collection. Each test
 * follows the same steps. It initializes the station devices through StationDevicesAsync, loads a
 * plan by UUID and wraps the runner in an Operator that records statuses and may answer them. It
 * then awaits the run and checks the statuses, the collected readings or polarity mappings, and
 * what the server returns for the serial number. Every test uses its own serial numbers because
 * the server is shared. RealTimeReadings and SingleThreadContext let one test end a run the way a
 * UI click would.
 */
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.Hardware.Devices.Simulation;
using Cybevel.TestPlanAutomation.Factories;
using Cybevel.TestPlanAutomation.Results;
using Cybevel.TestPlanAutomation.Runners;
using Cybevel.TestPlanAutomation.Servers;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using Cybevel.TestPlanAutomation.Trace;
using System.Collections.Concurrent;
using System.Net.Http.Json;

namespace Program.Tests;

/// <summary>
/// The test block runners as the app makes them (the tracing variants of <see cref="TestBlockRunnerFactory"/>), on
/// the simulated instruments of the stations the XNS stand-in lists, answered by an operator.
/// </summary>
[Collection("XNS")]
public class RunnerTests(XNSServerFixture server)
{
    /// <summary>
    /// Used by the polarity test, which picks this plan's single block of type Polarity and runs it
    /// on the PTM alone.
    /// </summary>
    public const string SeparatePolarityPlanUUID = "5d0c6a3e-7b1f-4e2a-9c44-2f6e8a1b0c02";

    /// <summary>
    /// Used by the RDSP test, which asserts that this plan's first block has
    /// TestPlanPolarityWithILRL set.
    /// </summary>
    public const string IntegratedPolarityPlanUUID = "5d0c6a3e-7b1f-4e2a-9c44-2f6e8a1b0c03";

    /// <summary>
    /// Custom field values passed unchanged to every run in these tests.
    /// </summary>
    private static readonly CustomFieldValue[] Fields = [new CustomFieldValue("Operator") { Value = "Tester" }];

    /// <summary>
    /// xUnit builds a new class instance for each test, so each test gets its own factory.
    /// </summary>
    private readonly TestBlockRunnerFactory factory = new TestBlockRunnerFactory();

    /// <summary>
    /// The RLM and PTM of station A as the server lists them, initialized as the app's test station does.
    /// </summary>
    public static async Task<(SimulatedRLM Rlm, SimulatedPTM Ptm)> StationDevicesAsync(XNSServerFixture server)
    {
        // Single throws if the server lists no station named "Station A" or more than one, which
        // fails the test at once.
        var station = (await server.XNS.GetStationsAsync()).Single(station => station.Name == "Station A");
        // Every device of the station is initialized, not only the two returned. Cast throws if
        // any device is not a CybevelDevice.
        foreach (CybevelDevice device in station.Devices.Cast<CybevelDevice>())
        {
            await device.InitializeAsync();
        }

        // Each OfType(...).Single() requires exactly one device of that simulated type on the
        // station.
        return (station.Devices.OfType<SimulatedRLM>().Single(), station.Devices.OfType<SimulatedPTM>().Single());
    }

    /// <summary>
    /// Latest status of type T the operator recorded. Last throws when there is none, so a run that
    /// never reached that status fails here.
    /// </summary>
    private static T Last<T>(Operator @operator) => @operator.Statuses.OfType<T>().Last();

    [Fact]
    public async Task ReferenceRunMeasuresTheReferenceStructure()
    {
        var (rlm, _) = await StationDevicesAsync(server);
        TestPlan plan = await server.XNS.GetTestPlanAsync(XNSTests.TestPlanUUID);
        var runner = factory.CreateRLMTestBlockRunnerWithTracingSupport(server.XNS, null);
        var @operator = new Operator(runner);
        var readings = new Collector<IReadingResult>();

        // A reference run on the End B block. It yields 8 readings, half the 16 of a measured run
        // on the same block, all IL in Reference mode.
        await runner.ReferenceTestBlockAsync(rlm, plan, plan.TestBlocks[1], Fields, @operator, readings);

        Assert.Equal(8, readings.Values.Count);
        Assert.All(readings.Values, reading => Assert.Equal(EMeasurementMode.Reference, reading.MeasurementMode));
        Assert.All(readings.Values, reading => Assert.Equal(EMeasurementType.IL, reading.MeasurementType));
        Assert.DoesNotContain(@operator.Statuses, status => status.Status == EStatus.Error);
    }

    /// <summary>
    /// Runs the End B IL/RL block on the RLM of station A for a serial number, with the default operator.
    /// </summary>
    public static async Task<(Operator Operator, Collector<IReadingResult> Readings)> RunEndBAsync(XNSServerFixture server, string serialNumber)
    {
        var (rlm, _) = await StationDevicesAsync(server);
        TestPlan plan = await server.XNS.GetTestPlanAsync(XNSTests.TestPlanUUID);
        // The method is static and cannot reach the instance factory field, so it builds a factory
        // of its own.
        var runner = new TestBlockRunnerFactory().CreateRLMTestBlockRunnerWithTracingSupport(server.XNS, null);
        var @operator = new Operator(runner);
        var readings = new Collector<IReadingResult>();
        // The operator is created with only the runner, so no answer function is supplied to it.
        await runner.RunTestBlockAsync(rlm, serialNumber, plan, plan.TestBlocks[1], Fields, @operator, readings);
        return (@operator, readings);
    }

    [Fact]
    public async Task ILRLRunIsEvaluatedAndItsPostedResultsComeBack()
    {
        var (@operator, readings) = await RunEndBAsync(server, "ILRL-1");

        // The run ends with a FinishedStatusWithCableResults that reports a pass.
        Assert.True(Last<FinishedStatusWithCableResults>(@operator).Passed);
        // 16 readings matches the posted layout further down: 4 fibers (1b to 4b) × 2 wavelengths
        // (1310, 1550) × 2 types (il, rlb).
        Assert.Equal(16, readings.Values.Count);
        // The run pauses once per cable, in order, so the block covers two cables of two fibers
        // each.
        Assert.Equal(["Connect end B of cable 1", "Connect end B of cable 2"], @operator.Statuses.OfType<PausedStatus>().Select(status => status.Message));
        CombinedDUTResults results = await server.XNS.GetLatestResultsForDUTAsync("ILRL-1");
        FiberMeasurements fiber1b = results.ILRLResults.FiberMeasurements.Single(fiber => fiber.Fiber == "1b");
        IReadingResult il1b = readings.Values.First(reading => reading.Fiber == "1b" && reading.MeasurementType == EMeasurementType.IL);
        // The 1b IL reading from the collector must appear, by exact value, among the measurements
        // the server returns for fiber 1b. This shows the posted results are read back and not
        // kept in memory.
        Assert.Contains(fiber1b.MeasurementsByWavelength.SelectMany(wavelength => wavelength.Measurements), measurement => measurement.Value == il1b.Reading.Value);
        Assert.True(results.ILRLResults.OverallPassed);
    }

    [Fact]
    public async Task ReadingsOutOfTheLimitsFailTheCableAndTheAdvancedSpecification()
    {
        var (rlm, _) = await StationDevicesAsync(server);
        // The simulated RLM is reconfigured so its IL readings fall outside the plan's limits, as
        // the assertions below require.
        rlm.ConfigureIL(0.8, 0.9);
        TestPlan plan = await server.XNS.GetTestPlanAsync(XNSTests.TestPlanUUID);
        var runner = factory.CreateRLMTestBlockRunnerWithTracingSupport(server.XNS, null);
        var @operator = new Operator(runner);

        await runner.RunTestBlockAsync(rlm, "ILRL-2", plan, plan.TestBlocks[1], Fields, @operator, new Collector<IReadingResult>());

        // A failing cable shows up both as a CableFailed status during the run and as a failed
        // finish with AdvancedSpecificationsPassed false on cable 0.
        Assert.Contains(@operator.Statuses, status => status.Status == EStatus.CableFailed);
        FinishedStatusWithCableResults finished = Last<FinishedStatusWithCableResults>(@operator);
        Assert.False(finished.Passed);
        Assert.False(finished.CableResults[0].AdvancedSpecificationsPassed);
        CombinedDUTResults results = await server.XNS.GetLatestResultsForDUTAsync("ILRL-2");
        Assert.False(results.ILRLResults.OverallPassed);
        // Pass/fail keys on the server begin with a fiber:wavelength:type group. Matching the
        // prefix "({1b:1310:il}" finds the failed IL entry of fiber 1b at 1310.
        Assert.Contains(results.ILRLResults.PassFailResults, result => result.Key.StartsWith("({1b:1310:il}") && !result.Value);
    }

    [Fact]
    public async Task PolarityRunOnThePTMPostsItsMapping()
    {
        var (_, ptm) = await StationDevicesAsync(server);
        // Swapping fibers 1 and 2 makes the detected mapping [2, 1, 3, 4] differ from the expected
        // [1, 2, 3, 4], so the run fails.
        ptm.FiberMapping.Configure([2, 1, 3, 4]);
        TestPlan plan = await server.XNS.GetTestPlanAsync(SeparatePolarityPlanUUID);
        TestBlock polarity = plan.TestBlocks.Single(block => block.Type == ETestBlockType.Polarity);
        var runner = factory.CreatePTMTestBlockRunnerWithTracingSupport(server.XNS, null);
        var @operator = new Operator(runner);
        var mappings = new Collector<IPolarityResult>();

        await runner.RunTestBlockAsync(ptm, "POL-1", plan, polarity, Fields, @operator, mappings);

        Assert.False(Last<FinishedStatusWithPolarityResults>(@operator).Passed);
        Assert.False(Assert.Single(mappings.Values).Passed);
        CombinedPolarityResults results = (await server.XNS.GetLatestResultsForDUTAsync("POL-1")).PolarityResults;
        Assert.Equal([1, 2, 3, 4], results.ExpectedMapping);
        Assert.Equal([2, 1, 3, 4], results.DetectedMapping);
        Assert.False(results.OverallPassed);

        // A passed polarity test is all that a polarity-only DUT needs.
        ptm.FiberMapping.Configure([1, 2, 3, 4]);
        // A fresh Operator keeps this run's statuses apart from those of POL-1.
        await runner.RunTestBlockAsync(ptm, "POL-2", plan, polarity, Fields, new Operator(runner), new Collector<IPolarityResult>());

        Assert.Equal(EDUTTestState.Complete, await server.XNS.GetDUTTestStateAsync("POL-2"));

        // The server refuses results without a serial number, and the run says so.
        var refused = new Operator(runner);
        // An empty serial number makes the server refuse the posted results.
        await runner.RunTestBlockAsync(ptm, "", plan, polarity, Fields, refused, new Collector<IPolarityResult>());

        // The refusal surfaces as an ErrorStatus whose message starts with this prefix; the run
        // does not throw.
        Assert.Contains(refused.Statuses, status => status is ErrorStatus error && error.Message.StartsWith("Could not send polarity results"));
    }

    [Fact]
    public async Task CombinedBlockRunsOnTheRLMAndThePTM()
    {
        var (rlm, ptm) = await StationDevicesAsync(server);
        TestPlan plan = await server.XNS.GetTestPlanAsync(XNSTests.TestPlanUUID);
        var runner = factory.CreateRLMAndPTMTestBlockRunnerWithTracingSupport(server.XNS, null);
        var @operator = new Operator(runner);
        var readings = new Collector<IReadingResult>();
        var mappings = new Collector<IPolarityResult>();

        // Block 0 of the main plan is the combined block. It takes both instruments and fills both
        // collectors.
        await runner.RunTestBlockAsync(rlm, ptm, "COMB-1", plan, plan.TestBlocks[0], Fields, @operator, readings, mappings);

        Assert.True(Last<FinishedStatusWithCableAndPolarityResults>(@operator).Passed);
        Assert.Equal(16, readings.Values.Count);
        Assert.True(Assert.Single(mappings.Values).Passed);
        CombinedDUTResults results = await server.XNS.GetLatestResultsForDUTAsync("COMB-1");
        // The server holds IL/RL measurements for all 4 fibers, as well as the polarity result.
        Assert.Equal(4, results.ILRLResults.FiberMeasurements.Count);
        Assert.True(results.PolarityResults.OverallPassed);
    }

    [Fact]
    public async Task CombinedBlockWithIntegratedPolarityRunsOnAnRDSP()
    {
        var (rlm, _) = await StationDevicesAsync(server);
        // The composite RDSP wraps the RLM already initialized above, but it still needs its own
        // InitializeAsync.
        var rdsp = new SimulatedCompositeRDSP(rlm, "55501234");
        await rdsp.InitializeAsync();
        // The polarity of each fiber is captured while its IL and RL are measured.
        TestPlan plan = await server.XNS.GetTestPlanAsync(IntegratedPolarityPlanUUID);
        Assert.True(plan.TestBlocks[0].TestPlanPolarityWithILRL);
        var runner = factory.CreateRDSPTestBlockRunnerWithTracingSupport(server.XNS, null);
        var @operator = new Operator(runner);
        var readings = new Collector<IReadingResult>();
        var mappings = new Collector<IPolarityResult>();

        await runner.RunTestBlockAsync(rdsp, "RDSP-1", plan, plan.TestBlocks[0], Fields, @operator, readings, mappings);

        Assert.DoesNotContain(@operator.Statuses, status => status.Status == EStatus.Error);
        Assert.True(Last<FinishedStatusWithCableAndPolarityResults>(@operator).Passed);
        Assert.Equal(16, readings.Values.Count);
        // Polarity is captured alongside IL/RL here, giving two polarity results against the
        // single one of the PTM combined run.
        Assert.Equal(2, mappings.Values.Count);
        Assert.True((await server.XNS.GetLatestResultsForDUTAsync("RDSP-1")).PolarityResults.OverallPassed);
        // End A is the plan's only IL/RL block, so the DUT is tested in full.
        Assert.Equal(EDUTTestState.Complete, await server.XNS.GetDUTTestStateAsync("RDSP-1"));
    }

    [Fact]
    public async Task SecondRunLoadsOrRetestsTheExistingResults()
    {
        // This first run posts complete results for AGAIN-1, so the runs below find existing
        // results.
        await RunEndBAsync(server, "AGAIN-1");
        var (rlm, _) = await StationDevicesAsync(server);
        TestPlan plan = await server.XNS.GetTestPlanAsync(XNSTests.TestPlanUUID);
        var runner = factory.CreateRLMTestBlockRunnerWithTracingSupport(server.XNS, null);

        // Answers only the DUTResultsAlreadyExist status, with the given action, and returns null
        // for every other status.
        ITestBlockAction Answer(ITestBlockStatus status, ETestBlockAction action) => status.Status == EStatus.DUTResultsAlreadyExist ? new TestBlockAction(action) : null!;
        var loading = new Operator(runner, status => Answer(status, ETestBlockAction.LoadExistingResults));
        var loaded = new Collector<IReadingResult>();
        await runner.RunTestBlockAsync(rlm, "AGAIN-1", plan, plan.TestBlocks[1], Fields, loading, loaded);

        // Choosing LoadExistingResults finishes with a pass without any TestingCable status, so no
        // cable is measured again.
        Assert.IsType<DUTResultsAlreadyExistStatus>(loading.Statuses.First(status => status.Status == EStatus.DUTResultsAlreadyExist));
        Assert.DoesNotContain(loading.Statuses, status => status.Status == EStatus.TestingCable);
        Assert.True(Last<FinishedStatusWithCableResults>(loading).Passed);

        var retesting = new Operator(runner, status => Answer(status, ETestBlockAction.SkipLoadingExistingResults));
        var retested = new Collector<IReadingResult>();
        // Choosing SkipLoadingExistingResults on the same serial measures both cables again and
        // collects all 16 readings.
        await runner.RunTestBlockAsync(rlm, "AGAIN-1", plan, plan.TestBlocks[1], Fields, retesting, retested);

        Assert.Contains(retesting.Statuses, status => status.Status == EStatus.TestingCable);
        Assert.Equal(16, retested.Values.Count);

        // Results for the last cable only: the load resumes after it, where no cable is left to test.
        var reading = new { il = 0.2, rlb = 55.0 };
        // Results are posted straight to the server for fibers 3b and 4b only, which makes up the
        // second cable of the block. A plain object with these property names forms the JSON body.
        var lastCable = new { testDut = "AGAIN-2", testPlan = XNSTests.TestPlanUUID, testBlockId = 13, procedureId = 23, results = new Dictionary<string, object>
        {
            ["3b"] = new Dictionary<string, object> { ["1310"] = reading, ["1550"] = reading },
            ["4b"] = new Dictionary<string, object> { ["1310"] = reading, ["1550"] = reading },
        } };
        (await new HttpClient().PostAsJsonAsync("http://127.0.0.1:8083/device/results", lastCable)).EnsureSuccessStatusCode();
        // Loading these results resumes after the last cable, and the assertion only requires that
        // the run still reaches Finished.
        var resuming = new Operator(runner, status => Answer(status, ETestBlockAction.LoadExistingResults));
        await runner.RunTestBlockAsync(rlm, "AGAIN-2", plan, plan.TestBlocks[1], Fields, resuming, new Collector<IReadingResult>());

        Assert.Contains(resuming.Statuses, status => status.Status == EStatus.Finished);
    }

    [Fact]
    public async Task OperatorRetriesACableAndAbortsSavingPartialResults()
    {
        var (rlm, _) = await StationDevicesAsync(server);
        TestPlan plan = await server.XNS.GetTestPlanAsync(XNSTests.TestPlanUUID);
        var runner = factory.CreateRLMTestBlockRunnerWithTracingSupport(server.XNS, null);
        int finished = 0;
        // Post-increment makes the test true only at the first Finished. With finished at 0 the
        // answer is RetryCableAction(1) and finished becomes 1. At the second Finished the answer
        // is null and finished becomes 2.
        var retrying = new Operator(runner, status => status.Status == EStatus.Finished && finished++ == 0 ? new RetryCableAction(1) : null);
        var readings = new Collector<IReadingResult>();

        await runner.RunTestBlockAsync(rlm, "RETRY-1", plan, plan.TestBlocks[1], Fields, retrying, readings);

        Assert.Equal(2, finished);
        // 24 = the 16 readings of the first pass + 8 from retesting cable index 1 (fibers 3b and
        // 4b × 2 wavelengths × 2 types).
        Assert.Equal(24, readings.Values.Count);
        // Readings after the first 16 belong only to the retried cable, which shows that index 1
        // is the second cable.
        Assert.Equal(["3b", "4b"], readings.Values.Skip(16).Select(reading => reading.Fiber).Distinct());

        // Aborted while the second cable is measured, the run offers to save what it has.
        int cables = 0;
        // cables++ == 1 is true at the second TestingCable status, so the abort comes while cable
        // 2 is being measured. The SavePartialResults offer that follows is accepted.
        var aborting = new Operator(runner, status => status.Status switch
        {
            EStatus.TestingCable when cables++ == 1 => new TestBlockAction(ETestBlockAction.Abort),
            EStatus.SavePartialResults => new TestBlockAction(ETestBlockAction.SavePartialResults),
            _ => null,
        });
        await runner.RunTestBlockAsync(rlm, "ABORT-1", plan, plan.TestBlocks[1], Fields, aborting, new Collector<IReadingResult>());

        // Aborted is the last recorded status, even with partial results saved.
        Assert.Equal(EStatus.Aborted, aborting.Statuses.Last().Status);
        CombinedDUTResults partial = await server.XNS.GetLatestResultsForDUTAsync("ABORT-1");
        // Only the fibers of the finished first cable are saved, and the DUT stays Incomplete.
        Assert.Equal(["1b", "2b"], partial.ILRLResults.FiberMeasurements.Select(fiber => fiber.Fiber));
        Assert.Equal(EDUTTestState.Incomplete, await server.XNS.GetDUTTestStateAsync("ABORT-1"));
    }

    [Fact]
    public async Task RealTimeReadingsRunUntilTheOperatorEndsThem()
    {
        var (rlm, _) = await StationDevicesAsync(server);
        TestPlan plan = await server.XNS.GetTestPlanAsync(XNSTests.TestPlanUUID);
        var runner = factory.CreateRLMTestBlockRunnerWithTracingSupport(server.XNS, null);
        // The Operator answers every status with Operator.NoAnswer.
        var @operator = new Operator(runner, status => Operator.NoAnswer);
        // After 20 readings the collector posts End to the run's thread.
        var readings = new RealTimeReadings(runner, 20);

        // Started on a UI thread, the run has to give the thread back for the End posted to it.
        await SingleThreadContext.RunAsync(() => runner.RunCableRealTimeAsync(rlm, plan, plan.TestBlocks[1], 0, @operator, readings)).WaitAsync(TimeSpan.FromSeconds(30));

        // Posted End runs only after the 20th Report returns, so more readings may arrive first;
        // hence at least 20.
        Assert.Contains(@operator.Statuses, status => status.Status == EStatus.RealTime);
        Assert.True(readings.Values.Count >= 20);
        Assert.All(readings.Values, reading => Assert.IsType<RealTimeReadingResult>(reading));
    }

    [Fact]
    public async Task TraceIsRecordedSavedLoadedAndPlayedBack()
    {
        var (rlm, _) = await StationDevicesAsync(server);
        TestPlan plan = await server.XNS.GetTestPlanAsync(XNSTests.TestPlanUUID);
        var runner = factory.CreateRLMTestBlockRunnerWithTracingSupport(server.XNS, null);
        // A unique file name in the temp folder keeps concurrent or repeated runs from sharing a
        // trace file.
        string path = Path.Combine(Path.GetTempPath(), $"trace-{Guid.NewGuid():N}.json");
        var @operator = new Operator(runner);
        var readings = new Collector<IReadingResult>();

        await runner.RunTestBlockAndRecordTraceAsync(rlm, "TRACE-1", plan, plan.TestBlocks[1], Fields, @operator, readings, path);
        TestBlockTrace trace = await TestBlockTrace.LoadFromFileAsync(path);
        var playedStatuses = new Collector<ITestBlockStatus>();
        var played = new Collector<IReadingResult>();
        // Playback uses a fresh runner and needs no instrument or operator. Its statuses and
        // readings go to collectors.
        await factory.CreateRLMTestBlockRunnerWithTracingSupport(server.XNS, null).RunTestBlockFromTraceAsync(trace, playedStatuses, played);
        // The file is deleted before the assertions, so a failing assertion does not leave it
        // behind.
        File.Delete(path);

        // Playback must reproduce the recorded status sequence and reading values in the same
        // order.
        Assert.Equal(@operator.Statuses.Select(status => status.Status), playedStatuses.Values.Select(status => status.Status));
        Assert.Equal(readings.Values.Select(reading => reading.Reading.Value), played.Values.Select(reading => reading.Reading.Value));
        Assert.Equal(0, trace.CallTrace.Count);
    }
}

/// <summary>
/// Keeps the real-time readings and ends real time after a given number of them, as the operator would: the End is
/// posted to the thread the readings come on, as a click is queued on a UI thread.
/// </summary>
public sealed class RealTimeReadings(ITestBlockRunnerActions runner, int count) : IProgress<IReadingResult>
{
    /// <summary>
    /// Every reported reading is kept here, in arrival order.
    /// </summary>
    public List<IReadingResult> Values { get; } = [];

    public void Report(IReadingResult value)
    {
        Values.Add(value);
        // Equality fires only once, at the count-th reading. Readings after it do not post again.
        if (Values.Count == count)
        {
            // Relies on Report running on a thread with a context, as it does under
            // SingleThreadContext; otherwise Current is null and this throws. Posting rather than
            // calling directly makes End run after Report has returned.
            SynchronizationContext.Current!.Post(_ => runner.ExecuteAction(new TestBlockAction(ETestBlockAction.End)), null);
        }
    }
}

/// <summary>
/// A thread of its own that runs what is posted to it one after another, as a UI thread does.
/// </summary>
public sealed class SingleThreadContext : SynchronizationContext
{
    /// <summary>
    /// Callbacks posted to the context; the default backing collection is a FIFO queue, so they run
    /// in posting order.
    /// </summary>
    private readonly BlockingCollection<(SendOrPostCallback Callback, object? State)> queue = [];

    /// <summary>
    /// Post only enqueues. The callback runs later on the context's own thread.
    /// </summary>
    public override void Post(SendOrPostCallback d, object? state) => queue.Add((d, state));

    /// <summary>
    /// Starts a task on a new such thread, which runs what is posted to it until the task has ended.
    /// </summary>
    public static Task RunAsync(Func<Task> start)
    {
        // Run from the test thread: builds the context and a dedicated thread, then returns a task
        // for the code started on it.
        var context = new SingleThreadContext();
        var ended = new TaskCompletionSource<Task>();
        new Thread(() =>
        {
            // The context is set before start is called, so awaits inside start capture it and
            // their continuations are posted back onto this thread's queue.
            SetSynchronizationContext(context);
            Task task = start();
            // Completion in any outcome ends the queue, which lets the loop below exit. Running on
            // the default scheduler keeps this continuation off the queue it closes.
            task.ContinueWith(_ => context.queue.CompleteAdding(), TaskScheduler.Default);
            // Blocks waiting for posted callbacks and runs each on this thread until the queue is
            // completed and drained.
            foreach (var (callback, state) in context.queue.GetConsumingEnumerable())
            {
                callback(state);
            }

            // Publishes the started task. Unwrap below makes the returned task complete like it,
            // including its exception.
            ended.SetResult(task);
        }) { IsBackground = true }.Start();
        // The thread is a background thread, so a run that never ends does not keep the process
        // alive. The caller's WaitAsync bounds how long it is awaited.
        return ended.Task.Unwrap();
    }
}
