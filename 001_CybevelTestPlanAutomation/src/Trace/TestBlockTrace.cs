/*
 * Holds the inputs of one test block run: the DUT serial number, the plan, the block's index
 * within it, the custom field values, the runner type, the devices, and two new call traces. The
 * public constructor builds a fresh trace, and the parameterless one is for JSON only, which fills
 * the private setters through JsonInclude. Saving and loading both go through one shared static
 * TestBlockTraceSaveService.
 */
using Cybevel.Core.Proxy;
using Cybevel.TestPlanAutomation.TestPlans;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace Cybevel.TestPlanAutomation.Trace
{
    public class TestBlockTrace
    {
        public TestBlockTrace(string dutSerialNumber, TestPlan testPlan, TestBlock testBlock, IReadOnlyList<CustomFieldValue> customFields, 
            ETraceRunnerType traceRunnerType, IReadOnlyList<TraceDeviceRecord> devices)
        {
            DUTSerialNumber = dutSerialNumber;
            TestPlan = testPlan;
            // Storing an index keeps the block in the serialized plan only once. List.IndexOf
            // gives -1 when testBlock is not in TestPlan.TestBlocks.
            TestBlockIndex = TestPlan.TestBlocks.IndexOf(testBlock);
            CustomFields = customFields;
            TraceRunnerType = traceRunnerType;
            Devices = devices;
            CallTrace = new CallTrace<CallRecord>();
            ArgumentsTrace = new CallTrace<CallArgumentsRecord>();
        }

        /// <summary>
        /// With error: true, any call from code fails to compile, while the serializer can still
        /// reach the constructor through reflection.
        /// </summary>
        [Obsolete("For deserialization only", error: true)]
        public TestBlockTrace()
        {
        }
        /// <summary>
        /// Static, so every trace shares one service and the JSONObjectConverter it builds in its
        /// constructor.
        /// </summary>
        private static readonly TestBlockTraceSaveService testBlockTraceSaveService = new TestBlockTraceSaveService();

        [JsonInclude]
        public string DUTSerialNumber { get; private set; }

        [JsonInclude]
        public TestPlan TestPlan { get; private set; }

        [JsonInclude]
        public int TestBlockIndex { get; private set; }

        [JsonInclude]
        public IReadOnlyList<CustomFieldValue> CustomFields { get; private set; }

        [JsonInclude]
        public ETraceRunnerType TraceRunnerType { get; private set; }

        [JsonInclude]
        public IReadOnlyList<TraceDeviceRecord> Devices { get; private set; }

        [JsonInclude]
        public CallTrace<CallRecord> CallTrace { get; private set; }

        [JsonInclude]
        public CallTrace<CallArgumentsRecord> ArgumentsTrace { get; private set; }

        public static async Task<TestBlockTrace> LoadFromFileAsync(string filePath)
        {
            return await testBlockTraceSaveService.LoadTestBlockTraceAsync(filePath);
        }

        public async Task SaveToFileAsync(string filePath)
        {
            await testBlockTraceSaveService.SaveTestBlockTraceAsync(this, filePath);
        }
    }
}
