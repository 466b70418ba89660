/*
 * Adds trace recording and replay to an RLMAndPTMTestBlockRunner, which drives an RLM and a PTM
 * together in one test block. Actions go straight to the wrapped runner. Referencing and real-time
 * runs use only the RLM, while plain runs use both devices. All three reset the runner's
 * components provider before delegating. Recording wraps both devices in recording proxies that
 * write into one shared CallTrace, each under its own ID. The components are proxied as well, and
 * the trace is saved after the run. Playback recreates both devices as playback proxies from the
 * recorded types and reruns the block against them.
 */
using Castle.DynamicProxy;
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.TestPlanAutomation.Proxy;
using Cybevel.TestPlanAutomation.Runners.Core;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using Cybevel.TestPlanAutomation.Trace;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Cybevel.TestPlanAutomation.Runners.Trace
{
    /// <summary>
    /// Takes the RLM as the primary device and the PTM as the second device; reading results come
    /// from the first and polarity results from the second.
    /// </summary>
    public class RLMAndPTMTestBlockRunnerWithTracingSupport : IMultiDeviceTestBlockRunner<IRLM, IPTM, IReadingResult, IPolarityResult>,
        ITestBlockRunnerActions,
        ITestBlockRunnerWithReferenceSupport<IRLM, IReadingResult>,
        ITestBlockRunnerWithRealTimeSupport<IRLM, IReadingResult>
    {
        /// <summary>
        /// The runner that does the actual testing; this class only places proxies between it and
        /// its devices and components.
        /// </summary>
        private readonly RLMAndPTMTestBlockRunner rlmAndPTMTestBlockRunnerDelegate;
        private readonly DeviceProxyFactory deviceProxyFactory;
        private readonly TestBlockTraceFactory testBlockTraceFactory;
        private readonly IRunnerComponentsProvider runnerComponentsProvider;
        /// <summary>
        /// Built over the provider taken from the wrapped runner, so proxies it installs are the
        /// components the delegate uses during record and playback.
        /// </summary>
        private readonly RunnerComponentsProxyConfigurator runnerComponentsProxyConfigurator;
        private readonly TestBlockTraceSaveService testBlockTraceSaveService;

        /// <summary>
        /// Both devices write into the same CallTrace, so these two keys are what keep RLM calls
        /// and PTM calls apart; playback must use the same constants to find each device's entries.
        /// </summary>
        private const string RLM_ID = "RLM";
        private const string PTM_ID = "PTM";

        public RLMAndPTMTestBlockRunnerWithTracingSupport(RLMAndPTMTestBlockRunner rlmAndPTMTestBlockRunner, IProxyGenerator proxyGenerator)
        {
            this.rlmAndPTMTestBlockRunnerDelegate = rlmAndPTMTestBlockRunner;
            this.deviceProxyFactory = new DeviceProxyFactory(new ProxyFactory<IDevice>(proxyGenerator));
            this.testBlockTraceFactory = new TestBlockTraceFactory();

            // Reads the provider from the wrapped runner, so CurrentRunnerCore in playback and the
            // proxies set up here belong to the delegate. The cast throws InvalidCastException if
            // the runner does not implement ITestBlockRunnerWithConfigurableComponents.
            runnerComponentsProvider = ((ITestBlockRunnerWithConfigurableComponents)rlmAndPTMTestBlockRunner).RunnerComponentsProvider;
            this.runnerComponentsProxyConfigurator = new RunnerComponentsProxyConfigurator(runnerComponentsProvider, proxyGenerator);
            testBlockTraceSaveService = new TestBlockTraceSaveService();
        }

        /// <summary>
        /// Passed through unchanged; actions do not reset components.
        /// </summary>
        public IReadOnlyList<ETestBlockAction> SupportedActions => rlmAndPTMTestBlockRunnerDelegate.SupportedActions;

        public void ExecuteAction(ITestBlockAction action)
        {
            rlmAndPTMTestBlockRunnerDelegate.ExecuteAction(action);
        }

        public async Task ReferenceTestBlockAsync(IRLM device, TestPlan testPlan, TestBlock testBlock, IEnumerable<CustomFieldValue> customFields, IProgress<ITestBlockStatus> testBlockStatusProgress, IProgress<IReadingResult> resultsProgress)
        {
            // Referencing involves only the RLM. The reset matters because record and playback
            // leave the provider configured with their proxies and do not reset it.
            ResetComponents();
            await rlmAndPTMTestBlockRunnerDelegate.ReferenceTestBlockAsync(device, testPlan, testBlock, customFields, testBlockStatusProgress, resultsProgress);
        }
        public async Task RunCableRealTimeAsync(IRLM device, TestPlan testPlan, TestBlock testBlock, int cableIndex, IProgress<ITestBlockStatus> testBlockStatusProgress, IProgress<IReadingResult> resultsProgress, string fiber = "")
        {
            ResetComponents();
            // Real-time runs also use only the RLM, after the same reset; fiber and cableIndex are
            // forwarded as given.
            await rlmAndPTMTestBlockRunnerDelegate.RunCableRealTimeAsync(device, testPlan, testBlock, cableIndex, testBlockStatusProgress, resultsProgress, fiber);
        }

        public async Task RunTestBlockAsync(IRLM device, IPTM secondDevice, string dutSerialNumber, TestPlan testPlan, TestBlock testBlock, IEnumerable<CustomFieldValue> customFields, IProgress<ITestBlockStatus> testBlockStatusProgress, IProgress<IReadingResult> resultsProgress, IProgress<IPolarityResult> secondDeviceResultsProgress)
        {
            // Resets first, then runs with both real devices.
            ResetComponents();
            await rlmAndPTMTestBlockRunnerDelegate.RunTestBlockAsync(device, secondDevice, dutSerialNumber, testPlan, testBlock, customFields, testBlockStatusProgress, resultsProgress, secondDeviceResultsProgress);
        }

        public async Task RunTestBlockAndRecordTraceAsync(IRLM device, IPTM secondDevice, string dutSerialNumber, TestPlan testPlan, TestBlock testBlock, IEnumerable<CustomFieldValue> customFields, IProgress<ITestBlockStatus> testBlockStatusProgress, IProgress<IReadingResult> resultsProgress, IProgress<IPolarityResult> secondDeviceResultsProgress, string traceSavePath)
        {
            IRLM proxyDevice;
            IPTM proxySecondDevice;

            // Order matters: playback reads Devices[0] as the RLM and Devices[1] as the PTM, so
            // swapping these entries would give each playback proxy the other device's type.
            var devices = new List<IDevice>()
            {
                device,
                secondDevice
            };
            // The trace stores the run inputs next to the CallTrace, so playback can rebuild the
            // call from the trace alone.
            var testBlockTrace = testBlockTraceFactory.CreateTestBlockTrace(ETraceRunnerType.RLMAndPTMTestBlockRunner, devices, dutSerialNumber, testPlan, testBlock, customFields);
            proxyDevice = deviceProxyFactory.CreateDeviceRecordingProxy(device, RLM_ID, testBlockTrace.CallTrace);
            // Shares the CallTrace with the RLM proxy, so calls from both devices land in one
            // trace; PTM_ID tells them apart.
            proxySecondDevice = deviceProxyFactory.CreateDeviceRecordingProxy(secondDevice, PTM_ID, testBlockTrace.CallTrace);
            // Component proxies record into the same trace for the whole delegated run; no reset
            // is done first.
            runnerComponentsProxyConfigurator.SetupRecordingProxies(testBlockTrace);
            try
            {
                await rlmAndPTMTestBlockRunnerDelegate.RunTestBlockAsync(proxyDevice, proxySecondDevice, dutSerialNumber, testPlan, testBlock, customFields, testBlockStatusProgress, resultsProgress, secondDeviceResultsProgress);
            }
            finally
            {
                // The save runs even if the test throws, so a failed run still leaves a trace of
                // the calls made before the failure; the original exception propagates after the
                // save.
                await testBlockTraceSaveService.SaveTestBlockTraceAsync(testBlockTrace, traceSavePath);
            }
        }

        public async Task RunTestBlockFromTraceAsync(TestBlockTrace testBlockTrace, IProgress<ITestBlockStatus>? testBlockStatusProgress, IProgress<IReadingResult>? resultsProgress, IProgress<IPolarityResult>? secondDeviceResultsProgress)
        {
            IRLM proxyDevice;
            IPTM proxySecondDevice;

            // The recorded index selects the block from the recorded plan; a bad index throws
            // before any proxy exists.
            TestBlock testBlock = testBlockTrace.TestPlan.TestBlocks[testBlockTrace.TestBlockIndex];

            // Playback proxies are built from the recorded device types and the trace, not from
            // real devices. Each ID matches the one used when recording, so each proxy reads back
            // its own device's calls.
            proxyDevice = deviceProxyFactory.CreateDevicePlaybackProxy<IRLM>(testBlockTrace.Devices[0].DeviceType, RLM_ID, testBlockTrace.CallTrace);
            proxySecondDevice = deviceProxyFactory.CreateDevicePlaybackProxy<IPTM>(testBlockTrace.Devices[1].DeviceType, PTM_ID, testBlockTrace.CallTrace);
            // Components are switched to playback proxies over the same trace; this path does not
            // reset the provider.
            runnerComponentsProxyConfigurator.SetupPlaybackProxies(testBlockTrace);

            //Required to prevent the InvokeEventHandlersInOrder from being called on the source device events.
            //The InvokeEventHandlersInOrder will be called on the subscribers when the event is raised on the proxy device.
            testBlockTrace.CallTrace.ClearEventHandlers();

            using TracePlaybackUser tracePlaybackUser = new TracePlaybackUser(runnerComponentsProvider.CurrentRunnerCore, testBlockStatusProgress, testBlockTrace.CallTrace);
            // tracePlaybackUser, built over CurrentRunnerCore and the caller's status progress,
            // stands in for the status progress. It is disposed by the using declaration only
            // after the awaited run finishes. The result progress objects may be null per the
            // signature.
            await rlmAndPTMTestBlockRunnerDelegate.RunTestBlockAsync(proxyDevice, proxySecondDevice, testBlockTrace.DUTSerialNumber, testBlockTrace.TestPlan, testBlock, testBlockTrace.CustomFields, tracePlaybackUser, resultsProgress, secondDeviceResultsProgress);
        }

        /// <summary>
        /// Used only by the plain, reference and real-time paths; record and playback leave the
        /// provider as they configured it.
        /// </summary>
        private void ResetComponents()
        {
            ((ITestBlockRunnerWithConfigurableComponents)rlmAndPTMTestBlockRunnerDelegate).RunnerComponentsProvider.Reset();
        }
    }
}
