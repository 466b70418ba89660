using Cybevel.TestPlanAutomation.Analysis;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cybevel.TestPlanAutomation.Runners.Components
{
    /// <summary>
    /// Reloaded test state processor
    /// </summary>
    internal class TestReloadProcessor
    {
        /// <summary>
        /// Represents which cable to test after reloading a test
        /// </summary>
        private enum ECableToTest
        {
            /// <summary>
            /// The last cable with results will be tested
            /// </summary>
            LastCableWithResults,
            /// <summary>
            /// The next cable after the last cable with results will be tested
            /// </summary>
            NextCableAfterLastWithResults
        }

        /// <summary>
        /// Reconstructs test state. Reloaded test information is assigned to the test state information
        /// </summary>
        /// <param name="ilrlResultsStateForTestBlock">IRLR results state for the test block being reloaded</param>
        /// <param name="polarityResultsStateForTestBlock">Polarity results state for the test block being reloaded</param>
        /// <param name="testStateInformation">Test state information for reloading</param>
        /// <returns>Reconstructed test state</returns>
        public ETestState ReconstructTestState(
            ResultsStateWithDetails<Cable> ilrlResultsStateForTestBlock,
            ResultsStateWithDetails<PolarityCable> polarityResultsStateForTestBlock,
            TestStateInformation testStateInformation
            )
        {
            // This function should only ever be called when there is an existing test to reload.

            // The test cable (if a test cable exists) and polarity cable to be tested after reload are
            // both part of the test state information. It is also assumed that both of these
            // values have been set to their initial values: begin testing with the first cable
            // both cable queues containing all remaining cables. This processing method will
            // update these test parameters (cable to test and cables test queue).

            // Determine how to configure test

            var testProcedure = testStateInformation.TestBlock.Specification.Procedures[0];

            // The retest-failed-only choice comes from the first procedure's RetryFailedChannels,
            // because reload rebuilds it and does not restore it.
            testStateInformation.RetestFailedOnly = testProcedure.RetryFailedChannels;

            // Force a prompt to connect a cable. Ensures that user knows that testing will be performed
            testStateInformation.PromptMode = EPromptMode.ForcePrompt;

            // Get last IL/RL results, most recent results are known to be the highest index

            var lastIrlResultsIndex = LastIndexOfResult(ilrlResultsStateForTestBlock);

            // Handle reload for test block with at least one IL/RL (i.e., non-polarity-only testing)
            if (lastIrlResultsIndex != -1)
            {
                // When IL/RL results exist, standalone polarity is not resumed; polarity goes on
                // only through the integrated path.
                testStateInformation.PolarityCablesTestQueue.Clear();

                // Get the last IL/RL results based on full cable results
                var ilrlResults = ilrlResultsStateForTestBlock.CableResultStates[lastIrlResultsIndex];

                // Get the integrated polarity results for the same cable, if they exist
                CableResultsState<PolarityCable> polarityResults = null;
                // Integrated polarity cables are matched to IL/RL cables by index, so this only
                // applies when the IL/RL index also exists in PolarityStructure.
                if (testStateInformation.IntegratedPolarityTest && lastIrlResultsIndex < testStateInformation.PolarityStructure.Count)
                {
                    polarityResults = polarityResultsStateForTestBlock.CableResultStates[lastIrlResultsIndex];
                }

                // If polarity results of the last cable did not pass, resume from that cable
                if (polarityResults != null)
                {
                    // Partial results count only when the IL/RL results of the last cable are both
                    // partial and passing.
                    var partialResultsEnabled = ilrlResults.ResultsState == EResultsState.PartialResults && ilrlResults.PassFailState==EPassFailState.Pass;
                    // A polarity result that is not a pass forces a resume from that same cable,
                    // whatever its IL/RL state.
                    if (polarityResults.PassFailState != EPassFailState.Pass)  //if resume test from last polarity results, polarity result may be not pass.
                    {
                        (testStateInformation.CableIndex, testStateInformation.CablesTestQueue) = GenerateCableParameters(lastIrlResultsIndex, testStateInformation.TestStructure.Count, ECableToTest.LastCableWithResults);
                        // With no polarity result yet and passing partial IL/RL, the cable is
                        // measured again through TestCable. Otherwise CableFinished re-evaluates
                        // the stored results.
                        if (polarityResults.PassFailState == EPassFailState.None && partialResultsEnabled==true) //if set partial result and there are not polarity results in last cable
                        {
                            return ETestState.TestCable; // if there is not polarity result in last cable, polarity can't run. need to run IL/RL test
                        }
                        else
                        {
                            return ETestState.CableFinished; //if there are polarity results in last cable or there is no partial results, move to next cable.
                        }
                    }
                }

                // Test next cable or force retest of last cable based on results state and pass fail state
                if (ilrlResults.PassFailState == EPassFailState.Pass)
                {
                    if (ilrlResults.ResultsState == EResultsState.PartialResults)
                    {
                        // Retest last cable only (partial cable results)
                        (testStateInformation.CableIndex, testStateInformation.CablesTestQueue) = GenerateCableParameters(lastIrlResultsIndex, testStateInformation.TestStructure.Count, ECableToTest.LastCableWithResults);
                    }
                    else if (lastIrlResultsIndex == testStateInformation.TestStructure.Count - 1)
                    {
                        // No cable follows the last one, so its stored results are judged in
                        // CableFinished, which goes on to the report with the queue empty.
                        (testStateInformation.CableIndex, testStateInformation.CablesTestQueue) = GenerateCableParameters(lastIrlResultsIndex, testStateInformation.TestStructure.Count, ECableToTest.LastCableWithResults);
                        return ETestState.CableFinished;
                    }
                    else
                    {
                        // Test next cable (full cable results)
                        (testStateInformation.CableIndex, testStateInformation.CablesTestQueue) = GenerateCableParameters(lastIrlResultsIndex, testStateInformation.TestStructure.Count, ECableToTest.NextCableAfterLastWithResults);
                    }

                    // Next state should be IL/RL, all cable types can be directed to TestCable
                    return ETestState.TestCable;
                }
                else
                {
                    (testStateInformation.CableIndex, testStateInformation.CablesTestQueue) = GenerateCableParameters(lastIrlResultsIndex, testStateInformation.TestStructure.Count, ECableToTest.LastCableWithResults);

                    // A failed IL/RL cable goes to CableFinished, with CableIndex left on that
                    // cable, so its failure is handled there and not retested straight away.
                    return ETestState.CableFinished;  //test last cable if test is failed.
                }
            }

            // Handle reload for polarity test (IL/RL only test has already exited by this point)
            if (testStateInformation.PolarityCablesTestQueue.Count > 0)
            {
                // Reuses the variable for the polarity index. A non-empty queue means there is no
                // IL/RL block, so reaching this point implies a polarity result exists; if none
                // exists the index is -1 and the lookup throws.
                lastIrlResultsIndex = LastIndexOfResult(polarityResultsStateForTestBlock);

                var polarityResults = polarityResultsStateForTestBlock.CableResultStates[lastIrlResultsIndex];

                // Without partial results, polarity progress is dropped: the polarity queue is
                // emptied and the run goes straight to TestCable.
                if (!testStateInformation.TestPlan.WizardData.PartialResultsEnabled)
                {
                    (testStateInformation.CableIndex, testStateInformation.CablesTestQueue) = GenerateCableParameters(0, testStateInformation.TestStructure.Count, ECableToTest.LastCableWithResults);

                    testStateInformation.PolarityCablesTestQueue.Clear();

                    return ETestState.TestCable;
                }

                if (polarityResults.PassFailState == EPassFailState.Pass)
                {
                    // Example: with 4 polarity cables and the last result at 1, cable 2 is tested
                    // next and the queue holds 3.
                    if (lastIrlResultsIndex < (testStateInformation.PolarityStructure.Count - 1))
                    {
                        // Test next cable
                        (testStateInformation.CableIndex, testStateInformation.PolarityCablesTestQueue) = GenerateCableParameters(lastIrlResultsIndex, testStateInformation.PolarityStructure.Count, ECableToTest.NextCableAfterLastWithResults);

                        // Stay in polarity test, polarity-only (i.e., never tested with IL/RL)
                        return ETestState.TestPolarity;
                    }
                    else
                    {
                        // After the last polarity cable passes, its queue is emptied and TestCable
                        // runs; with no IL/RL cables it finishes straight away.
                        testStateInformation.PolarityCablesTestQueue.Clear();

                        (testStateInformation.CableIndex, testStateInformation.CablesTestQueue) = GenerateCableParameters(0, testStateInformation.TestStructure.Count, ECableToTest.LastCableWithResults);

                        // All cables finished and next state must be TestCable (polarity-only, no IL/RL, so next state must be test cable which will test nonexistent IL/RL cables and finish)
                        return ETestState.TestCable;
                    }
                }
                else
                {
                    // Test last cable (partial cable results)
                    (testStateInformation.CableIndex, testStateInformation.PolarityCablesTestQueue) = GenerateCableParameters(lastIrlResultsIndex, testStateInformation.PolarityStructure.Count, ECableToTest.LastCableWithResults);

                    // Finish the last polarity cable, polarity-only (i.e., never tested with IL/RL)
                    return ETestState.PolarityCableFinished;
                }
            }

            // Reached only when neither IL/RL nor polarity results exist, which breaks the rule
            // that reload needs an existing test.
            throw new InvalidOperationException("Unable to reconstruct test state. No previous results found for IL/RL or Polarity tests.");
        }

        /// <summary>
        /// Gets the last index of results in the results state
        /// </summary>
        /// <typeparam name="T">Type of results</typeparam>
        /// <param name="resultsStateWithDetails">Results state</param>
        /// <returns>Index of last result</returns>
        private int LastIndexOfResult<T>(ResultsStateWithDetails<T> resultsStateWithDetails) where T : class
        {
            // Scans from the end because the most recent results sit at the highest index; returns
            // -1 when every entry is NoResults or the list is empty.
            for (var i = resultsStateWithDetails.CableResultStates.Count - 1; i >= 0; i--)
            {
                if (resultsStateWithDetails.CableResultStates[i].ResultsState != EResultsState.NoResults)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Generates a test queue based on the start and end indices
        /// Both limits inclusive
        /// </summary>
        /// <param name="startIndex">Index to start test</param>
        /// <param name="endIndex">Index to end test</param>
        /// <returns>Test queue</returns>
        private Queue<int> GenerateTestQueue(int startIndex, int endIndex)
        {
            // An inverted range, for example 4 to 3 or 5 to 3, gives an empty queue; the
            // capacity is never negative.
            var testQueue = new Queue<int>(Math.Max(0, endIndex - startIndex + 1));

            for (var i = startIndex; i <= endIndex; i++)
            {
                testQueue.Enqueue(i);
            }

            return testQueue;
        }

        /// <summary>
        /// Generates a test queue based on the last cable with results, the count, and the test mode
        /// Both limits inclusive
        /// </summary>
        /// <param name="lastResultsIndex">Index of last results</param>
        /// <param name="cableCount">Cables in test structure</param>
        /// <param name="cableToTest">Cable to test after reload</param>
        /// <returns>Cable index to test and the test queue</returns>
        private (int testIndex, Queue<int> testQueue) GenerateCableParameters(int lastResultsIndex, int cableCount, ECableToTest cableToTest)
        {
            switch (cableToTest)
            {
                case ECableToTest.LastCableWithResults:
                    // Example: last index 2 with 5 cables gives index 2 and queue 3, 4.
                    return (lastResultsIndex, GenerateTestQueue(lastResultsIndex + 1, cableCount - 1));

                case ECableToTest.NextCableAfterLastWithResults:
                default:
                    // Example: last index 2 with 5 cables gives index 3 and queue 4. If the last
                    // index is the final cable, the index runs past the end and the queue is
                    // empty.
                    return (lastResultsIndex + 1, GenerateTestQueue(lastResultsIndex + 2, cableCount - 1));
            }
        }
    }
}
