using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cybevel.TestPlanAutomation.Runners.Components
{
    /// <summary>
    /// Test state information
    /// </summary>
    internal class TestStateInformation
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dutSerialNumber">DUT serial number</param>
        /// <param name="testPlan">Test plan</param>
        /// <param name="testBlock">Test block</param>
        /// <param name="measurementMode">Measurement mode</param>
        /// <param name="testStructure">Test structure</param>
        /// <param name="fiberToOpticalPathMap">Fiber to optical path map</param>
        /// <param name="polarityStructure">Polarity structure</param>
        /// <param name="customFields">Custom field values</param>
        /// <param name="integratedPolarityTest">Whether or not to test polarity during the insertion loss/return loss test</param>
        public TestStateInformation(
            string dutSerialNumber,
            TestPlan testPlan,
            TestBlock testBlock,
            EMeasurementMode measurementMode,
            IReadOnlyList<Cable> testStructure,
            IReadOnlyDictionary<string, FiberOpticalPath> fiberToOpticalPathMap,
            IReadOnlyList<PolarityCable> polarityStructure,
            IReadOnlyList<CustomFieldValue> customFields,
            bool integratedPolarityTest
            )
        {
            DUTSerialNumber = dutSerialNumber;
            TestPlan = testPlan;
            TestBlock = testBlock;
            MeasurementMode = measurementMode;
            TestStructure = testStructure;
            FiberToOpticalPathMap = fiberToOpticalPathMap;
            PolarityStructure = polarityStructure;
            CustomFields = customFields;
            IntegratedPolarityTest = integratedPolarityTest;

            // Polarity is tested only in measurement runs; a reference run leaves this flag false
            // even for polarity block types.
            TestBlockHasPolarity = measurementMode == EMeasurementMode.Measurement ? TestBlock.Type == ETestBlockType.Polarity || TestBlock.Type == ETestBlockType.PolarityAndILRL : false;
            TestBlockHasILRL = TestBlock.Type == ETestBlockType.ILRL || TestBlock.Type == ETestBlockType.PolarityAndILRL;

            RetestsOnlyMode = false;
            RetestFailedOnly = false;

            UnreportedILRLResults = false;
            UnreportedPolarityResults = false;
            ReferenceILOnly = false;

            PromptMode = EPromptMode.Normal;
            FinishedStatusSource = EFinishedStatusSource.Test;

            PolarityAnalysisException = null;

            // Needs TestStructure to be set first, because the retry lookup is built from it.
            ClearILRLResults();
            // Needs TestBlockHasILRL and TestBlockHasPolarity to be computed first, because they
            // decide which queues are filled.
            ResetTestSequence();

            // A procedure with no polarity mapping gets an empty one, so PolarityResult is never
            // null after construction.
            PolarityResult = new PolarityResult(TestBlock.Specification.Procedures[0].PolarityMapping ?? new List<int>(), 0);

            // With no polarity cables the lookup stays null, so a polarity state reached in that
            // case would throw on the lookup.
            if ((PolarityStructure != null) && (PolarityStructure.Count > 0))
            {
                var localPolarityCableRetryCountLookup = new Dictionary<PolarityCable, int>();

                foreach (var polarityCable in PolarityStructure)
                {
                    // Add throws on a duplicate cable, so every polarity cable must be a distinct
                    // key.
                    localPolarityCableRetryCountLookup.Add(polarityCable, 0);
                }

                PolarityCableRetryCountLookup = localPolarityCableRetryCountLookup;
            }
        }

        /// <summary>
        /// DUT serial number
        /// </summary>
        public string DUTSerialNumber { get; private set; }

        /// <summary>
        /// Test plan
        /// </summary>
        public TestPlan TestPlan { get; private set; }

        /// <summary>
        /// Test block
        /// </summary>
        public TestBlock TestBlock { get; private set; }

        /// <summary>
        /// Measurement mode
        /// </summary>
        public EMeasurementMode MeasurementMode { get; private set; }

        /// <summary>
        /// Test structure
        /// </summary>
        public IReadOnlyList<Cable> TestStructure { get; private set; }

        /// <summary>
        /// Cables test queue
        /// </summary>
        public Queue<int> CablesTestQueue { get; set; }

        /// <summary>
        /// Polarity cable structure
        /// </summary>
        public IReadOnlyList<PolarityCable> PolarityStructure { get; private set; }

        /// <summary>
        /// Polarity cables test queue
        /// </summary>
        public Queue<int> PolarityCablesTestQueue { get; set; }

        /// <summary>
        /// Map of fibers to optical paths
        /// </summary>
        public IReadOnlyDictionary<string, FiberOpticalPath> FiberToOpticalPathMap { get; private set; }

        /// <summary>
        /// Custom field values
        /// </summary>
        public IReadOnlyList<CustomFieldValue> CustomFields { get; private set; }

        /// <summary>
        /// Test block has polarity
        /// </summary>
        public bool TestBlockHasPolarity { get; private set; }

        /// <summary>
        /// Test block has IL/RL
        /// </summary>
        public bool TestBlockHasILRL { get; private set; }

        /// <summary>
        /// Perform polarity test during IL/RL
        /// </summary>
        public bool IntegratedPolarityTest { get; private set; }

        /// <summary>
        /// Current cable index
        /// </summary>
        public int CableIndex { get; set; }

        /// <summary>
        /// Only retesting cables
        /// </summary>
        public bool RetestsOnlyMode { get; set; }

        /// <summary>
        /// Only retesting failed channels
        /// </summary>
        public bool RetestFailedOnly { get; set; }

        /// <summary>
        /// Only reference step required
        /// </summary>
        public bool ReferenceILOnly { get; set; }

        /// <summary>
        /// Prompt mode
        /// </summary>
        public EPromptMode PromptMode { get; set; }

        /// <summary>
        /// Full IL/RL results
        /// </summary>
        public InternalRunnerServerRLMResults FullILRLResults { get; set; }

        /// <summary>
        /// Unreported IL/RL results
        /// </summary>
        public bool UnreportedILRLResults { get; set; }

        /// <summary>
        /// Cable retry count lookup
        /// </summary>
        public Dictionary<Cable, int> CableRetryCountLookup { get; private set; }

        /// <summary>
        /// Full polarity results
        /// </summary>
        public PolarityResult PolarityResult { get; set; }

        /// <summary>
        /// Unreported polarity results
        /// </summary>
        public bool UnreportedPolarityResults { get; set; }

        /// <summary>
        /// Polarity cable retry count lookup
        /// </summary>
        public Dictionary<PolarityCable, int> PolarityCableRetryCountLookup { get; private set; }

        /// <summary>
        /// Finished status source
        /// </summary>
        public EFinishedStatusSource FinishedStatusSource { get; set; }

        /// <summary>
        /// Polarity analysis exception
        /// </summary>
        public Exception PolarityAnalysisException { get; set; }

        /// <summary>
        /// Clears IL/RL results
        /// </summary>
        public void ClearILRLResults()
        {
            var cableRetryCountLookup = new Dictionary<Cable, int>();

            FullILRLResults = new InternalRunnerServerRLMResults();

            if (TestStructure != null)
            {
                foreach (var testCable in TestStructure)
                {
                    cableRetryCountLookup.Add(testCable, 0);
                }
            }

            // Replaces the lookup with a new one, so every IL/RL retry count starts again at zero.
            CableRetryCountLookup = cableRetryCountLookup;
        }

        /// <summary>
        /// Resets the test sequence to set a new test
        /// </summary>
        public void ResetTestSequence()
        {
            // Each queue holds every index of its structure when that test type is active,
            // otherwise it is empty. Example: 3 cables gives 0, 1, 2.
            CablesTestQueue = TestBlockHasILRL ? new Queue<int>(Enumerable.Range(0, TestStructure.Count)) : new Queue<int>();
            // Polarity tested together with IL/RL does not get its own queue; it runs through the
            // IL/RL cable sequence.
            PolarityCablesTestQueue = (TestBlockHasPolarity && !TestBlock.TestPlanPolarityWithILRL) ? new Queue<int>(Enumerable.Range(0, PolarityStructure.Count)) : new Queue<int>();
            CableIndex = 0;
        }
    }
}
