/*
 * Writes a TestBlockTrace to an indented JSON file and reads it back. Both directions use the
 * double, string-enum and test-block converters, and loading also uses a JSONObjectConverter built
 * once in the constructor from lists of concrete types and list types. After reading, the load
 * sets every block's ParentTestPlan link again, since JSON does not carry it. It walks into
 * composite blocks recursively.
 */
using Cybevel.Core.Converters;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.Hardware.Devices.Switching;
using Cybevel.TestPlanAutomation.Converters;
using Cybevel.TestPlanAutomation.Results;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace Cybevel.TestPlanAutomation.Trace
{
    /// <summary>
    /// Provides methods for saving TestBlockTrace instances to files and loading them back.
    /// </summary>
    internal class TestBlockTraceSaveService
    {
        private readonly JSONObjectConverter jsonObjectConverter;

        public TestBlockTraceSaveService()
        {
            // These lists are fixed when the service is built, and the same converter then serves
            // every load.
            var types = new List<Type>
            {
                typeof(RLReading),
                typeof(TestBlockAction),
                typeof(ChangeFiberAction),
                typeof(RetryCableAction),
                typeof(RetryPolarityAction),
                typeof(ServerRLMResults),
                typeof(ServerPolarityResults),
                typeof(CombinedDUTResults),
           };
            var listTypes = new List<Type>
            {
                typeof(List<int?>),
                typeof(List<DeviceSwitchAndChannelPair>),
                typeof(List<ETestBlockAction>),
            };
            jsonObjectConverter = new JSONObjectConverter(types, listTypes);
        }

        public async Task SaveTestBlockTraceAsync(TestBlockTrace testBlockTrace, string traceSavePath)
        {
            // The options are built anew on each save; jsonObjectConverter is added only when
            // loading.
            var options = new JsonSerializerOptions
            {
                WriteIndented = true,
                Converters =
                {
                    new JSONDoubleConverter(),
                    new JsonStringEnumConverter(),
                    new JSONTestBlockConverter()
                }
            };
            // FileMode.Create replaces any existing file. The using block closes the stream even
            // when SerializeAsync throws.
            using (var fileStream = new FileStream(traceSavePath, FileMode.Create, FileAccess.Write))
            {
                await JsonSerializer.SerializeAsync(fileStream, testBlockTrace, options);
            }
        }

        public async Task<TestBlockTrace> LoadTestBlockTraceAsync(string traceFilePath)
        {
            var options = new JsonSerializerOptions
            {
                Converters =
                {
                    new JSONDoubleConverter(),
                    new JsonStringEnumConverter(),
                    new JSONTestBlockConverter(),
                    jsonObjectConverter
                }
            };
            // FileMode.Open throws FileNotFoundException when the path does not exist.
            using (var fileStream = new FileStream(traceFilePath, FileMode.Open, FileAccess.Read))
            {
                var testBlockTrace = await JsonSerializer.DeserializeAsync<TestBlockTrace>(fileStream, options);
                // DeserializeAsync returns null when the file holds the JSON literal null, and
                // that case is turned into a JsonException naming the path.
                if (testBlockTrace == null)
                {
                    throw new JsonException($"Failed to deserialize TestBlockTrace from file: {traceFilePath}. File content is invalid.");
                }
                // Has to run before returning: ParentTestPlan is JsonIgnore, so every loaded block
                // holds null there until this call.
                RepairReferences(testBlockTrace);
                return testBlockTrace;
            }

        }

        /// <summary>
        /// Relies on TestPlan and its TestBlocks list both being present; if either is null, a
        /// NullReferenceException is thrown.
        /// </summary>
        private void RepairReferences(TestBlockTrace testBlockTrace)
        {
            var testPlan = testBlockTrace.TestPlan;
            foreach (var testBlock in testPlan.TestBlocks)
            {
                RepairTestPlanReference(testBlock, testPlan);
            }
        }

        /// <summary>
        /// Recurses with the same top-level plan, so nested blocks point at the plan rather than at
        /// their composite. For example, a composite holding one ILRL block and one Polarity block
        /// gets three assignments.
        /// </summary>
        private void RepairTestPlanReference(TestBlock testBlock, TestPlan parentTestPlan)
        {
            testBlock.ParentTestPlan = parentTestPlan;
            if (testBlock is CompositeTestBlock compositeTestBlock)
            {
                foreach (var subTestBlock in compositeTestBlock.TestBlocks)
                {
                    RepairTestPlanReference(subTestBlock, parentTestPlan);
                }
            }
        }
    }
}
