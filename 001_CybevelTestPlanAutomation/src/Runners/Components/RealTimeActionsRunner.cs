/*
 * Runs live insertion-loss and return-loss readings on the RLM for one fiber at a time until an
 * action other than a fiber change arrives, and can set the RL mode back afterwards.
 * RunRealTimeAndWaitForAction turns the procedure's display settings into reading kinds and puts
 * the RLM in irregular mode. It then switches to the selected fiber's optical path and cycles over
 * wavelengths and reading kinds, reporting each value through resultsProgress. Actions come from
 * the provider's shared action buffer: a ChangeFiber action re-routes the switches and the loop
 * goes on, while any other action is returned to the caller. Hardware errors in each step go to
 * ReportErrorAndGetAction, where Abort ends the call and any other answer retries the step.
 */
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Devices.InsertionLoss;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.TestPlanAutomation.Runners.Core;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Cybevel.TestPlanAutomation.Runners.Components
{
    internal class RealTimeActionsRunner
    {
        /// <summary>
        /// Supplies the current runner core (status reports, error prompts, internal cancellation
        /// token) and the action buffer that operator actions are read from.
        /// </summary>
        private readonly IRunnerComponentsWithLegacySupportProvider runnerComponentsProvider;
        /// <summary>
        /// Used here only to set the switch channels of a fiber's optical path.
        /// </summary>
        private readonly RLMCore rlmCore;


        public RealTimeActionsRunner(IRunnerComponentsWithLegacySupportProvider runnerComponentsProvider, RLMCore rlmCore)
        {
            this.runnerComponentsProvider = runnerComponentsProvider;
            this.rlmCore = rlmCore;
        }

        /// <summary>
        /// Copied from the RealTimeStatus at the start of each run, before the real-time check, so
        /// it is set even when real time is disabled; null until the first call.
        /// </summary>
        public IReadOnlyList<string> AvailableFibers { get; private set; }

        /// <summary>
        /// Returns the first action that is not a fiber change. With real time disabled it simply
        /// waits for the next action; otherwise the action is either polled between readings or
        /// taken from the buffer after the internal token cancels an RLM call, and the acquisition
        /// loop has no other exit.
        /// </summary>
        public async Task<ITestBlockAction> RunRealTimeAndWaitForAction(IRLM rlm, TestProcedure testProcedure, IReadOnlyDictionary<string, FiberOpticalPath> fiberToOpticalPathMap,
            RealTimeStatus realTimeStatus, bool reportStatus, IProgress<ITestBlockStatus> testBlockStatusProgress, IProgress<IReadingResult> resultsProgress, CancellationToken cancellationToken)
        {
            Exception exception = null;
            ITestBlockAction actionReceived;




            // il holds the last IL read; queriedMTJ1Length stays NaN unless the current fiber's
            // path defines only a TJ2 length.
            double il = double.NaN, queriedMTJ1Length = double.NaN;
            RLReading rlResult = null;
            // initialFiberChange marks the first switch setup, which uses the fiber already held
            // in realTimeStatus instead of one taken from a ChangeFiber action.
            bool initialFiberChange = true,
                 changeFiberRequested;
            ITestBlockAction changeFiberTestBlockAction = null;
            // readingTypes decides which reads happen at each wavelength; rlMeasurementTypes
            // decides which values are taken out of each RL reading.
            List<EReadingType> readingTypes = new List<EReadingType>();
            List<EMeasurementType> rlMeasurementTypes = new List<EMeasurementType>();


            AvailableFibers = realTimeStatus.AvailableFibers;

            // Only this first status report is optional; the later status reports are
            // unconditional.
            if (reportStatus)
            {
                runnerComponentsProvider.CurrentRunnerCore.ReportStatus(testBlockStatusProgress, realTimeStatus);
            }

            if (testProcedure.RealTimeDisplaySettings != null)
            {
                // Example: Measurements {IL, RLa, RLtotal} gives readingTypes [IL, RL] and
                // rlMeasurementTypes [RLa, RLtotal]. RL is added once however many RL kinds are
                // listed, while IL is appended for each IL entry.
                foreach (EMeasurementType measurement in testProcedure.RealTimeDisplaySettings.Measurements)
                {
                    if (measurement == EMeasurementType.IL)
                    {
                        readingTypes.Add(EReadingType.IL);
                    }
                    else if (measurement != EMeasurementType.IL)
                    {
                        if (!readingTypes.Contains(EReadingType.RL))
                        {
                            readingTypes.Add(EReadingType.RL);
                        }

                        rlMeasurementTypes.Add(measurement);
                    }
                }
            }

            // Length comes out of the RL reading, so it is requested only when an RL read happens
            // at all.
            if (testProcedure.ShowDUTLength && readingTypes.Contains(EReadingType.RL))
            {
                rlMeasurementTypes.Add(EMeasurementType.Length);
            }

            // With real time off no hardware is touched; whatever action arrives next is returned.
            if (!realTimeStatus.RealTimeEnabled)
            {
                return await runnerComponentsProvider.CurrentActionBuffer.DequeueAsync();
            }

            bool retry = true;

            // Irregular mode is set before any switching or reading. A cancellation here means the
            // code takes an action from the buffer: a fiber change is kept for the switch step
            // below, and anything else ends the run at once.
            while (retry)
            {
                try
                {
                    await rlm.SetRLModeAsync(ERLMode.Irregular, runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken);

                    retry = false;
                }
                catch (OperationCanceledException)
                {
                    actionReceived = runnerComponentsProvider.CurrentActionBuffer.Dequeue();

                    if (actionReceived.Action == ETestBlockAction.ChangeFiber)
                    {
                        initialFiberChange = false;
                        changeFiberTestBlockAction = actionReceived;
                        changeFiberRequested = true;
                        retry = false;
                    }
                    else
                    {
                        return actionReceived;    // immediately stop any real time acquisition and return the temporary test block action (safe to abort or go to final results)
                    }
                }
                catch (Exception e)
                {
                    exception = e;
                }

                // Other errors ask the operator what to do: Abort is returned, and any other
                // answer re-reports the real-time status and retries setting the mode.
                if (exception != null)
                {
                    actionReceived = await runnerComponentsProvider.CurrentRunnerCore.ReportErrorAndGetAction(exception, testBlockStatusProgress);

                    if (actionReceived.Action == ETestBlockAction.Abort)
                    {
                        return actionReceived;
                    }

                    runnerComponentsProvider.CurrentRunnerCore.ReportStatus(testBlockStatusProgress, realTimeStatus);

                    exception = null;
                }
            }

            // Forces the switch step on the first pass. If a fiber change was caught above,
            // initialFiberChange is already false, so that action's fiber is applied instead of
            // the current one.
            changeFiberRequested = true;

            while (true)
            {
                if (changeFiberRequested)
                {
                    changeFiberRequested = false;

                    retry = true;

                    if (!initialFiberChange)
                    {
                        // The cast expects every ChangeFiber action to be a ChangeFiberAction; the
                        // new fiber is stored and reported before switching.
                        realTimeStatus.SetFiber(((ChangeFiberAction)changeFiberTestBlockAction).Fiber);
                        runnerComponentsProvider.CurrentRunnerCore.ReportStatus(testBlockStatusProgress, realTimeStatus);
                    }
                    else
                    {
                        initialFiberChange = false;
                    }

                    while (retry)
                    {
                        try
                        {
                            // The current fiber must have an entry in fiberToOpticalPathMap. When
                            // its path has only a TJ2 length, the RLM's RL reference is read back
                            // here and used as the TJ1 length in the RL reads below.
                            await rlmCore.ChangeSwitchChannels(rlm, fiberToOpticalPathMap[realTimeStatus.Fiber].Switches, runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken);

                            if (fiberToOpticalPathMap[realTimeStatus.Fiber].TJ1Length == null && fiberToOpticalPathMap[realTimeStatus.Fiber].TJ2Length != null)
                            {
                                queriedMTJ1Length = await rlm.GetRLReferenceAsync(runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken);
                            }

                            retry = false;
                        }
                        catch (OperationCanceledException)
                        {
                            // A fiber change arriving during switching replaces the target fiber;
                            // retry is still true, so switching runs again for the new fiber.
                            actionReceived = runnerComponentsProvider.CurrentActionBuffer.Dequeue();

                            if (actionReceived.Action == ETestBlockAction.ChangeFiber)
                            {
                                changeFiberTestBlockAction = actionReceived;
                                realTimeStatus.SetFiber(((ChangeFiberAction)changeFiberTestBlockAction).Fiber);
                                runnerComponentsProvider.CurrentRunnerCore.ReportStatus(testBlockStatusProgress, realTimeStatus);
                            }
                            else
                            {
                                return actionReceived;
                            }
                        }
                        catch (Exception e)
                        {
                            exception = e;
                        }

                        // Abort ends the run; any other answer retries switching for the fiber now
                        // held in realTimeStatus.
                        if (exception != null)
                        {
                            actionReceived = await runnerComponentsProvider.CurrentRunnerCore.ReportErrorAndGetAction(exception, testBlockStatusProgress);

                            if (actionReceived.Action == ETestBlockAction.Abort)
                            {
                                return actionReceived;
                            }

                            runnerComponentsProvider.CurrentRunnerCore.ReportStatus(testBlockStatusProgress, realTimeStatus);

                            exception = null;
                        }
                    }
                }

                // One pass reads every reading kind at every wavelength, then the outer loop
                // starts over, so readings repeat until an action ends the run. Example:
                // Wavelengths {1310, 1550} with readingTypes [IL, RL] reads IL 1310, RL 1310, IL
                // 1550, RL 1550 in each pass.
                foreach (int wavelength in testProcedure.RealTimeDisplaySettings.Wavelengths)
                {
                    foreach (EReadingType readingType in readingTypes)
                    {
                        // The buffer is polled without waiting before each read. Once a fiber
                        // change is seen, the remaining reads of this pass are skipped and the
                        // switch step runs at the top of the next pass.
                        if (runnerComponentsProvider.CurrentActionBuffer.TryDequeue(out actionReceived))
                        {
                            if (actionReceived.Action == ETestBlockAction.ChangeFiber)
                            {
                                changeFiberRequested = true;
                                changeFiberTestBlockAction = actionReceived;
                            }
                            else
                            {
                                return actionReceived;
                            }
                        }

                        if (!changeFiberRequested)
                        {
                            switch (readingType)
                            {
                                case EReadingType.IL:
                                    retry = true;

                                    while (retry)
                                    {
                                        try
                                        {
                                            // The detector comes from the current fiber's optical
                                            // path.
                                            il = await rlm.ReadILAsync(fiberToOpticalPathMap[realTimeStatus.Fiber].Detector, wavelength, runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken);

                                            retry = false;
                                        }
                                        catch (OperationCanceledException)
                                        {
                                            // A cancelled read is handled like a polled action: a
                                            // fiber change skips this report and the rest of the
                                            // pass, and anything else is returned.
                                            actionReceived = runnerComponentsProvider.CurrentActionBuffer.Dequeue();

                                            if (actionReceived.Action == ETestBlockAction.ChangeFiber)
                                            {
                                                changeFiberTestBlockAction = actionReceived;
                                                changeFiberRequested = true;
                                                retry = false;
                                            }
                                            else
                                            {
                                                return actionReceived;    // immediately stop any real time acquisition and return the temporary test block action (safe to abort or go to final results)
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            exception = e;
                                        }

                                        if (exception != null)
                                        {
                                            actionReceived = await runnerComponentsProvider.CurrentRunnerCore.ReportErrorAndGetAction(exception, testBlockStatusProgress);

                                            if (actionReceived.Action == ETestBlockAction.Abort)
                                            {
                                                return actionReceived;
                                            }

                                            runnerComponentsProvider.CurrentRunnerCore.ReportStatus(testBlockStatusProgress, realTimeStatus);

                                            exception = null;
                                        }
                                    }

                                    // Nothing is reported after an interrupted read, because il
                                    // would still hold an earlier value.
                                    if (!changeFiberRequested)
                                    {
                                        resultsProgress.Report(new RealTimeReadingResult(realTimeStatus.Fiber, EMeasurementType.IL, wavelength, ReadingValue.FromDouble(il)));
                                    }
                                    break;
                                case EReadingType.RL:
                                    retry = true;

                                    while (retry)
                                    {
                                        try
                                        {
                                            // The ReadRLAsync overload depends on which lengths
                                            // the optical path defines: both, TJ1 only, TJ2 only
                                            // (with the TJ1 length queried when the fiber was
                                            // switched), or neither.
                                            if (fiberToOpticalPathMap[realTimeStatus.Fiber].TJ1Length != null && fiberToOpticalPathMap[realTimeStatus.Fiber].TJ2Length != null)
                                            {
                                                rlResult = await rlm.ReadRLAsync(wavelength, (double)fiberToOpticalPathMap[realTimeStatus.Fiber].TJ1Length, (double)fiberToOpticalPathMap[realTimeStatus.Fiber].TJ2Length,
                                                    runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken);
                                            }
                                            else if (fiberToOpticalPathMap[realTimeStatus.Fiber].TJ1Length != null)
                                            {
                                                rlResult = await rlm.ReadRLAsync(wavelength, (double)fiberToOpticalPathMap[realTimeStatus.Fiber].TJ1Length, runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken);
                                            }
                                            else if (fiberToOpticalPathMap[realTimeStatus.Fiber].TJ2Length != null)
                                            {
                                                rlResult = await rlm.ReadRLAsync(wavelength, queriedMTJ1Length, (double)fiberToOpticalPathMap[realTimeStatus.Fiber].TJ2Length,
                                                    runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken);
                                            }
                                            else
                                            {
                                                rlResult = await rlm.ReadRLAsync(wavelength, runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken);
                                            }

                                            retry = false;
                                        }
                                        catch (OperationCanceledException)
                                        {
                                            actionReceived = runnerComponentsProvider.CurrentActionBuffer.Dequeue();

                                            if (actionReceived.Action == ETestBlockAction.ChangeFiber)
                                            {
                                                changeFiberTestBlockAction = actionReceived;
                                                changeFiberRequested = true;
                                                retry = false;
                                            }
                                            else
                                            {
                                                return actionReceived;    // immediately stop any real time acquisition and return the temporary test block action (safe to abort or go to final results)
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            exception = e;
                                        }

                                        if (exception != null)
                                        {
                                            actionReceived = await runnerComponentsProvider.CurrentRunnerCore.ReportErrorAndGetAction(exception, testBlockStatusProgress);

                                            if (actionReceived.Action == ETestBlockAction.Abort)
                                            {
                                                return actionReceived;
                                            }

                                            runnerComponentsProvider.CurrentRunnerCore.ReportStatus(testBlockStatusProgress, realTimeStatus);

                                            exception = null;
                                        }
                                    }

                                    // Each requested RL kind is taken from the same reading. An
                                    // unlisted measurement type throws InvalidOperationException
                                    // outside any try block, so it leaves the method.
                                    if (!changeFiberRequested)
                                    {
                                        foreach (EMeasurementType measurementType in rlMeasurementTypes)
                                        {
                                            ReadingValue value;

                                            switch (measurementType)
                                            {
                                                case EMeasurementType.RLa:
                                                    value = rlResult.RLa;
                                                    break;
                                                case EMeasurementType.RLb:
                                                    value = rlResult.RLb;
                                                    break;
                                                case EMeasurementType.RLtotal:
                                                    value = rlResult.RLtotal;
                                                    break;
                                                case EMeasurementType.Length:
                                                    // Length is a plain double on the reading and is
                                                    // wrapped here, while the RL kinds are already
                                                    // ReadingValues.
                                                    value = ReadingValue.FromDouble(rlResult.Length);
                                                    break;
                                                default:
                                                    throw new InvalidOperationException();
                                            }

                                            // Length is reported only at the first configured
                                            // wavelength. With Wavelengths {1310, 1550}, RLa is
                                            // reported twice per pass and Length only once, at
                                            // 1310.
                                            if (measurementType != EMeasurementType.Length || wavelength == testProcedure.RealTimeDisplaySettings.Wavelengths.First())
                                            {
                                                resultsProgress.Report(new RealTimeReadingResult(realTimeStatus.Fiber, measurementType, wavelength, value));
                                            }
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Puts the RLM back in Single mode only when the procedure uses Single; other modes leave
        /// the RLM as it is. A cancellation ends the attempt without a retry. Other errors ask the
        /// operator: Abort stops trying, and any other answer retries.
        /// </summary>
        public async Task CleanupTestRealTimeAsync(IRLM rlm, TestProcedure testProcedure, IProgress<ITestBlockStatus> testBlockStatusProgress, CancellationToken cancellationToken)
        {
            bool retry = true;

            while (retry)
            {
                try
                {
                    if (testProcedure.RLMode == ERLMode.Single)
                    {
                        await rlm.SetRLModeAsync(testProcedure.RLMode, runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken);
                    }

                    retry = false;
                }
                catch (OperationCanceledException)
                {
                    retry = false;
                }
                catch (Exception e)
                {
                    ITestBlockAction actionReceived = await runnerComponentsProvider.CurrentRunnerCore.ReportErrorAndGetAction(e, testBlockStatusProgress);

                    if (actionReceived.Action == ETestBlockAction.Abort)
                    {
                        retry = false;
                    }
                    else
                    {
                        // Unlike the real-time loop, this reports the running status before
                        // retrying.
                        runnerComponentsProvider.CurrentRunnerCore.ReportRunningStatus(testBlockStatusProgress);
                    }
                }
            }
        }
    }
}
