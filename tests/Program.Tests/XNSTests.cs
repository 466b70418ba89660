/*
 * Reads the shared XNS server through the client: server version, plan list, a processed test
 * plan, login, stations with their devices and peripherals, and results labels. The label test
 * first runs End B for a serial through RunnerTests, so that results exist to label.
 */
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.TestPlanAutomation.Exceptions;
using Cybevel.TestPlanAutomation.Labels;
using Cybevel.TestPlanAutomation.Peripherals;
using Cybevel.TestPlanAutomation.Servers;
using Cybevel.TestPlanAutomation.Stations;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;
using System.Net;

namespace Program.Tests;

/// <summary>
/// The XNS client against the test server stand-in: version, test plans, login, stations and labels.
/// </summary>
[Collection("XNS")]
public class XNSTests(XNSServerFixture server)
{
    /// <summary>
    /// UUID of the plan read here. LibraryJobTests uses it as well, both against the server and
    /// against the device-simulated one.
    /// </summary>
    public const string TestPlanUUID = "5d0c6a3e-7b1f-4e2a-9c44-2f6e8a1b0c01";

    [Fact]
    public async Task VersionPlanListAndAProcessedTestPlanAreRead()
    {
        Assert.Equal("01.00.00", (await server.XNS.GetServerVersionAsync()).ToString());
        Assert.Contains(await server.XNS.GetTestPlansAsync(), record => record.UUID == TestPlanUUID);

        TestPlan testPlan = await server.XNS.GetTestPlanAsync(TestPlanUUID);

        // The polarity block and End A are merged into one combined block, which goes first.
        CompositeTestBlock combined = Assert.IsType<CompositeTestBlock>(testPlan.TestBlocks[0]);
        // The composite keeps its parts in order, with polarity before IL/RL.
        Assert.Equal(ETestBlockType.PolarityAndILRL, combined.Type);
        Assert.Equal([ETestBlockType.Polarity, ETestBlockType.ILRL], combined.TestBlocks.Select(block => block.Type));
        // End A is the first procedure in the combined block's specification. It has two cables,
        // and cable 1 holds fibers 1a and 2a.
        TestProcedure endA = combined.Specification.Procedures[0];
        Assert.Equal(["Cable 1", "Cable 2"], endA.TestStructure.Select(cable => cable.Name));
        Assert.Equal(["1a", "2a"], endA.TestStructure[0].Fibers.Select(fiber => fiber.Name));
        // The first fiber's IL evaluation is looked up in the Evaluations dictionary by
        // measurement type.
        Assert.Equal(0.75, endA.TestStructure[0].Fibers[0].Evaluations[EMeasurementType.IL]);
        // The polarity mapping lists 1 to 4 in order, and a default polarity structure is filled
        // in.
        Assert.Equal([1, 2, 3, 4], endA.PolarityMapping);
        Assert.NotEmpty(endA.DefaultPolarityStructure);

        // End B stays a separate block at index 1. Its fiber 1b carries exactly one advanced
        // specification, whose expression is kept as text with its braces.
        TestProcedure endB = testPlan.TestBlocks[1].Specification.Procedures[0];
        Fiber fiber1b = endB.TestStructure[0].Fibers[0];
        Assert.Equal("({1b:1310:il}^2+{1b:1550:il}^2)^0.5<=0.9", Assert.Single(fiber1b.AdvancedSpecifications).Expression);
    }

    [Fact]
    public async Task UnknownTestPlanIsNotFound()
    {
        // An unknown UUID makes the client throw TestPlanNotFoundException.
        await Assert.ThrowsAsync<TestPlanNotFoundException>(() => server.XNS.GetTestPlanAsync("00000000-0000-0000-0000-000000000000"));
    }

    [Fact]
    public async Task ListedUserLogsInAndAWrongPasswordIsRefused()
    {
        XNSAuthenticationResponse accepted = await server.XNS.AuthenticateUserAsync(new NetworkCredential("operator", "fiber2024"));
        // A wrong password is answered with Authenticated false rather than an exception, and only
        // the accepted login carries a token.
        XNSAuthenticationResponse refused = await server.XNS.AuthenticateUserAsync(new NetworkCredential("operator", "wrong"));

        Assert.True(accepted.Authenticated);
        Assert.False(string.IsNullOrEmpty(accepted.Token));
        Assert.False(refused.Authenticated);
    }

    [Fact]
    public async Task StationsComeWithTheirDevicesAndPeripherals()
    {
        List<Station> stations = await server.XNS.GetStationsAsync();

        // Station A must hold exactly one RLM and one PTM, told apart by type and checked by
        // serial number, plus exactly one printer and one exporter.
        Station stationA = stations.Single(station => station.Name == "Station A");
        Assert.Equal("12345678", Assert.Single(stationA.Devices.OfType<IRLM>()).SerialNumber);
        Assert.Equal("87654321", Assert.Single(stationA.Devices.OfType<IPTM>()).SerialNumber);
        Assert.Single(stationA.Peripherals.OfType<XNSPrinter>());
        Assert.Single(stationA.Peripherals.OfType<XNSExporter>());
    }

    [Fact]
    public async Task LabelsAreMadeForATestedSerialNumberAndNeedOne()
    {
        TestPlan testPlan = await server.XNS.GetTestPlanAsync(TestPlanUUID);
        // Running End B for "LABEL-1" first stores results, so the server has something to label
        // for that serial.
        await RunnerTests.RunEndBAsync(server, "LABEL-1");

        ResultsLabels labels = await server.XNS.GetResultsLabelsAsync("LABEL-1", testPlan);

        Assert.NotEmpty(labels.PrintLabelData);
        Assert.NotEmpty(labels.ExportLabelData);
        // An empty serial number is refused with ArgumentException.
        await Assert.ThrowsAsync<ArgumentException>(() => server.XNS.GetResultsLabelsAsync(string.Empty, testPlan));
    }
}
