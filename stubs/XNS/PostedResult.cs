// Stand-in for the XNS test server: the results bodies that instruments post to device/results.
using System.Text.Json.Nodes;

namespace TestServer
{
    /// <summary>
    /// One body posted to <c>device/results</c>: the IL/RL form carries <see cref="Tests"/>, the polarity form
    /// <see cref="DetectedMap"/> and <see cref="PolarityFibers"/>; the other members are common to both.
    /// </summary>
    internal sealed record PostedResult(
        Dictionary<string, string>? Fields,
        string? TestDut,
        string? TestPlan,
        int TestBlockId,
        int ProcedureId,
        string? SerialNum,
        bool Summary,
        string? TestStatus,
        Dictionary<string, Dictionary<string, Dictionary<string, double?>>>? Results,
        Dictionary<string, bool>? Tests,
        List<int>? DetectedMap,
        List<int>? PolarityFibers);

    /// <summary>
    /// A posted body as the server keeps it: with the test plan and test block it names, whether it is a polarity
    /// result, and when it arrived.
    /// </summary>
    internal sealed record StoredResult(PostedResult Body, JsonNode Plan, JsonNode Block, bool IsPolarity, DateTime ReceivedAt);
}
