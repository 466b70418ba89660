/*
 * Exercises library jobs against the shared XNS server. A PTM run of one block stores results for
 * a serial, which DUTResultsAnalyzer then classifies against several test blocks. A
 * device-simulated server is set up with one configured station. A PTM runner is shown refusing
 * blocks. Runs use the runner from TestBlockRunnerFactory, with an Operator answering its statuses
 * and a Collector keeping the polarity results.
 */
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.TestPlanAutomation.Analysis;
using Cybevel.TestPlanAutomation.Factories;
using Cybevel.TestPlanAutomation.Results;
using Cybevel.TestPlanAutomation.Servers;
using Cybevel.TestPlanAutomation.Stations;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using System.Net;

namespace Program.Tests;

/// <summary>
/// The library's jobs that the app does not start itself: analysing a DUT's results against a block, the
/// simulated-device server, and the runners' refusals.
/// </summary>
[Collection("XNS")]
public class LibraryJobTests(XNSServerFixture server)
{
    [Fact]
    public async Task ExistingResultsAreJudgedAgainstEachTestBlock()
    {
        // Only the PTM of the station's devices is needed here, so the first item of the pair is
        // discarded.
        var (_, ptm) = await RunnerTests.StationDevicesAsync(server);
        TestPlan plan = await server.XNS.GetTestPlanAsync(RunnerTests.SeparatePolarityPlanUUID);
        TestPlan integratedPlan = await server.XNS.GetTestPlanAsync(RunnerTests.IntegratedPolarityPlanUUID);
        var runner = new TestBlockRunnerFactory().CreatePTMTestBlockRunnerWithTracingSupport(server.XNS, null);
        // Block 1 of the separate-polarity plan is run for serial "ANALYZE-1" so that the server
        // holds results to analyse. The Operator answers each waiting status with its default
        // choices.
        await runner.RunTestBlockAsync(ptm, "ANALYZE-1", plan, plan.TestBlocks[1], [], new Operator(runner), new Collector<IPolarityResult>());
        // The results are read back from the server as the latest for that serial, not taken from
        // the Collector.
        CombinedDUTResults results = await server.XNS.GetLatestResultsForDUTAsync("ANALYZE-1");
        var analyzer = new DUTResultsAnalyzer();

        // The block that was actually run is reported as having results.
        Assert.Equal(EDUTResultsStateForTestBlock.DUTResultsExistForTestBlock, analyzer.DetermineDUTResultsStateForTestBlock(results, plan.TestBlocks[1]));
        // Polarity results do not count for a block that only measures IL and RL.
        Assert.Equal(EDUTResultsStateForTestBlock.NoDUTResultsExistForTestBlock, analyzer.DetermineDUTResultsStateForTestBlock(results, plan.TestBlocks[0]));
        // The integrated plan has a polarity block of the same name.
        Assert.Equal(EDUTResultsStateForTestBlock.DUTResultsExistForDifferentTestPlan, analyzer.DetermineDUTResultsStateForTestBlock(results, integratedPlan.TestBlocks[0]));
    }

    [Fact]
    public async Task DeviceSimulatedServerAnswersItsOwnStationsAndTheServerTheRest()
    {
        IRLM rlm = new DeviceFactory().CreateRLM(IPAddress.Loopback, "99990001");
        DeviceSimulatedXNS simulated = new XNSFactory().CreateDeviceSimulatedXNS(IPAddress.Loopback);

        // The station holds only the RLM made above and an empty peripheral list.
        await simulated.ConfigureStations([new Station("Bench", 9, [rlm], [])]);

        // The simulated server reports just the configured station, holding the very same RLM
        // instance. Its test plan list still contains the plan that XNSTests reads from the
        // server.
        Station bench = Assert.Single(await simulated.GetStationsAsync());
        Assert.Same(rlm, Assert.Single(bench.Devices));
        Assert.Contains(await simulated.GetTestPlansAsync(), record => record.UUID == XNSTests.TestPlanUUID);
    }

    [Fact]
    public async Task RunnersRefuseABlockOutsideThePlanAndADeviceThatCannotRunIt()
    {
        var (_, ptm) = await RunnerTests.StationDevicesAsync(server);
        TestPlan plan = await server.XNS.GetTestPlanAsync(XNSTests.TestPlanUUID);
        TestPlan otherPlan = await server.XNS.GetTestPlanAsync(RunnerTests.SeparatePolarityPlanUUID);
        var runner = new TestBlockRunnerFactory().CreatePTMTestBlockRunnerWithTracingSupport(server.XNS, null);
        var @operator = new Operator(runner);

        // The first call passes a block taken from another plan. The second passes a block of the
        // plan itself that the PTM is expected not to run. Both must throw ArgumentException.
        await Assert.ThrowsAsync<ArgumentException>(() => runner.RunTestBlockAsync(ptm, "REFUSE-1", plan, otherPlan.TestBlocks[1], [], @operator, new Collector<IPolarityResult>()));
        await Assert.ThrowsAsync<ArgumentException>(() => runner.RunTestBlockAsync(ptm, "REFUSE-1", plan, plan.TestBlocks[1], [], @operator, new Collector<IPolarityResult>()));
        // No status reached the Operator, so both refusals happen before the runner reports
        // anything.
        Assert.Empty(@operator.Statuses);
    }
}
