using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.Hardware.Devices.Simulation;
using Cybevel.TestPlanAutomation.Factories;
using Cybevel.TestPlanAutomation.Results;
using Cybevel.TestPlanAutomation.Servers;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using Cybevel.TestPlanAutomation.Trace;

namespace Program.Tests;

/// <summary>
/// The test block runners as the app makes them (the tracing variants of <see cref="TestBlockRunnerFactory"/>), on
/// the simulated instruments of the stations the XNS stand-in lists, answered by an operator.
/// </summary>
[Collection("XNS")]
public class RunnerTests(XNSServerFixture server)
{
    public const string SeparatePolarityPlanUUID = "5d0c6a3e-7b1f-4e2a-9c44-2f6e8a1b0c02";

    private static readonly CustomFieldValue[] Fields = [new CustomFieldValue("Operator") { Value = "Tester" }];

    private readonly TestBlockRunnerFactory factory = new TestBlockRunnerFactory();

    private async Task<(SimulatedRLM Rlm, SimulatedPTM Ptm)> StationDevicesAsync()
    {
        var station = (await server.XNS.GetStationsAsync()).Single(station => station.Name == "Station A");
        foreach (CybevelDevice device in station.Devices.Cast<CybevelDevice>())
        {
            await device.InitializeAsync();
        }

        return (station.Devices.OfType<SimulatedRLM>().Single(), station.Devices.OfType<SimulatedPTM>().Single());
    }

    private static T Last<T>(Operator @operator) => @operator.Statuses.OfType<T>().Last();

    [Fact]
    public async Task ReferenceRunMeasuresTheReferenceStructure()
    {
        var (rlm, _) = await StationDevicesAsync();
        TestPlan plan = await server.XNS.GetTestPlanAsync(XNSTests.TestPlanUUID);
        var runner = factory.CreateRLMTestBlockRunnerWithTracingSupport(server.XNS, null);
        var @operator = new Operator(runner);
        var readings = new Collector<IReadingResult>();

        await runner.ReferenceTestBlockAsync(rlm, plan, plan.TestBlocks[1], Fields, @operator, readings);

        Assert.Equal(8, readings.Values.Count);
        Assert.All(readings.Values, reading => Assert.Equal(EMeasurementMode.Reference, reading.MeasurementMode));
        Assert.All(readings.Values, reading => Assert.Equal(EMeasurementType.IL, reading.MeasurementType));
        Assert.DoesNotContain(@operator.Statuses, status => status.Status == EStatus.Error);
    }

    [Fact]
    public async Task ILRLRunIsEvaluatedAndItsPostedResultsComeBack()
    {
        var (rlm, _) = await StationDevicesAsync();
        TestPlan plan = await server.XNS.GetTestPlanAsync(XNSTests.TestPlanUUID);
        var runner = factory.CreateRLMTestBlockRunnerWithTracingSupport(server.XNS, null);
        var @operator = new Operator(runner);
        var readings = new Collector<IReadingResult>();

        await runner.RunTestBlockAsync(rlm, "ILRL-1", plan, plan.TestBlocks[1], Fields, @operator, readings);

        Assert.True(Last<FinishedStatusWithCableResults>(@operator).Passed);
        Assert.Equal(16, readings.Values.Count);
        CombinedDUTResults results = await server.XNS.GetLatestResultsForDUTAsync("ILRL-1");
        FiberMeasurements fiber1b = results.ILRLResults.FiberMeasurements.Single(fiber => fiber.Fiber == "1b");
        IReadingResult il1b = readings.Values.First(reading => reading.Fiber == "1b" && reading.MeasurementType == EMeasurementType.IL);
        Assert.Contains(fiber1b.MeasurementsByWavelength.SelectMany(wavelength => wavelength.Measurements), measurement => measurement.Value == il1b.Reading.Value);
        Assert.True(results.ILRLResults.OverallPassed);
        Assert.Equal(EDUTTestState.Incomplete, await server.XNS.GetDUTTestStateAsync("ILRL-1"));
    }
}
