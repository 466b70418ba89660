/*
 * Gives a single-device RLMTestBlockRunner the ability to record a test-block run into a trace
 * file and replay it later. Actions go straight to the wrapped runner. Referencing, real-time and
 * plain runs also go to the wrapped runner, after its components provider is reset. Recording puts
 * a recording proxy around the RLM and recording proxies around the runner's components, runs the
 * block and saves the trace. Playback builds a playback proxy of the recorded device type,
 * switches components to playback proxies and runs the same block again from the trace alone.
 */
using Castle.DynamicProxy;
using Cybevel.Hardware.Devices.General;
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
    /// Offers the wrapped runner's run, reference and real-time entry points unchanged, plus
    /// RunTestBlockAndRecordTraceAsync and RunTestBlockFromTraceAsync.
    /// </summary>
    public class RLMTestBlockRunnerWithTracingSupport : ITestBlockRunner<IRLM, IReadingResult>,
        ITestBlockRunnerActions,
        ITestBlockRunnerWithReferenceSupport<IRLM, IReadingResult>,
        ITestBlockRunnerWithRealTimeSupport<IRLM, IReadingResult>
    {
        /// <summary>
        /// The runner that performs the test; this class only substitutes proxies around its device
        /// and components.
        /// </summary>
        private readonly RLMTestBlockRunner rlmTestBlockRunnerDelegate;
        private readonly DeviceProxyFactory deviceProxyFactory;
        private readonly TestBlockTraceFactory testBlockTraceFactory;
        private readonly IRunnerComponentsProvider runnerComponentsProvider;
        private readonly RunnerComponentsProxyConfigurator runnerComponentsProxyConfigurator;
        private readonly TestBlockTraceSaveService testBlockTraceSaveService;

        /// <summary>
        /// Key for the RLM's calls in the trace; recording and playback both use this constant, so
        /// replayed calls are only found under the key they were recorded with.
        /// </summary>
        private const string RLM_ID = "RLM";

        public RLMTestBlockRunnerWithTracingSupport(RLMTestBlockRunner rlmTestBlockRunner, IProxyGenerator proxyGenerator)
        {
            this.rlmTestBlockRunnerDelegate = rlmTestBlockRunner;
            this.deviceProxyFactory = new DeviceProxyFactory(new ProxyFactory<IDevice>(proxyGenerator));
            this.testBlockTraceFactory = new TestBlockTraceFactory();

            // Taken from the wrapped runner, so proxies configured through
            // runnerComponentsProxyConfigurator and CurrentRunnerCore in playback are the
            // delegate's own. The cast throws InvalidCastException if the runner does not
            // implement ITestBlockRunnerWithConfigurableComponents.
            runnerComponentsProvider = ((ITestBlockRunnerWithConfigurableComponents)rlmTestBlockRunner).RunnerComponentsProvider;
            this.runnerComponentsProxyConfigurator = new RunnerComponentsProxyConfigurator(runnerComponentsProvider, proxyGenerator);
            testBlockTraceSaveService = new TestBlockTraceSaveService();
        }

        /// <summary>
        /// Passed through unchanged; actions do not reset components.
        /// </summary>
        public IReadOnlyList<ETestBlockAction> SupportedActions => rlmTestBlockRunnerDelegate.SupportedActions;

        public void ExecuteAction(ITestBlockAction action)
        {
            rlmTestBlockRunnerDelegate.ExecuteAction(action);
        }

        public async Task ReferenceTestBlockAsync(IRLM device, TestPlan testPlan, TestBlock testBlock, IEnumerable<CustomFieldValue> customFields, IProgress<ITestBlockStatus> testBlockStatusProgress, IProgress<IReadingResult> resultsProgress)
        {
            // Record and playback configure the shared provider and never reset it, so this reset
            // is what returns a normal run to the provider's reset state.
            ResetComponents();
            await rlmTestBlockRunnerDelegate.ReferenceTestBlockAsync(device, testPlan, testBlock, customFields, testBlockStatusProgress, resultsProgress);
        }

        public async Task RunCableRealTimeAsync(IRLM device, TestPlan testPlan, TestBlock testBlock, int cableIndex, IProgress<ITestBlockStatus> testBlockStatusProgress, IProgress<IReadingResult> resultsProgress, string fiber = "")
        {
            // Same reset-then-delegate pattern; cableIndex and fiber are forwarded as given.
            ResetComponents();
            await rlmTestBlockRunnerDelegate.RunCableRealTimeAsync(device, testPlan, testBlock, cableIndex, testBlockStatusProgress, resultsProgress, fiber);
        }

        public async Task RunTestBlockAsync(IRLM device, string dutSerialNumber, TestPlan testPlan, TestBlock testBlock, IEnumerable<CustomFieldValue> customFields, IProgress<ITestBlockStatus> testBlockStatusProgress, IProgress<IReadingResult> resultsProgress)
        {
            // Resets first, then runs with the real device and reports readings to
            // resultsProgress.
            ResetComponents();
            await rlmTestBlockRunnerDelegate.RunTestBlockAsync(device, dutSerialNumber, testPlan, testBlock, customFields, testBlockStatusProgress, resultsProgress);
        }

        public async Task RunTestBlockAndRecordTraceAsync(IRLM device, string dutSerialNumber, TestPlan testPlan, TestBlock testBlock, IEnumerable<CustomFieldValue> customFields, IProgress<ITestBlockStatus> testBlockStatusProgress, IProgress<IReadingResult> resultsProgress, string traceSavePath)
        {
            IRLM proxyDevice;

            // Playback reads the device back as Devices[0], so the RLM must be the first entry.
            var devices = new List<IDevice>
            {
                device
            };
                // Keeps the run inputs together with the CallTrace, which is everything playback
                // later needs to rebuild the call.
                var testBlockTrace = testBlockTraceFactory.CreateTestBlockTrace(ETraceRunnerType.RLMTestBlockRunner, devices, dutSerialNumber, testPlan, testBlock, customFields);
                // The delegate receives this proxy rather than the real device, so its calls are
                // recorded into the trace under RLM_ID.
                proxyDevice = deviceProxyFactory.CreateDeviceRecordingProxy(device, RLM_ID, testBlockTrace.CallTrace);
                // Component proxies record into the same trace throughout the delegated run;
                // nothing is reset first.
                runnerComponentsProxyConfigurator.SetupRecordingProxies(testBlockTrace);
                try
                {
                    await rlmTestBlockRunnerDelegate.RunTestBlockAsync(proxyDevice, dutSerialNumber, testPlan, testBlock, customFields, testBlockStatusProgress, resultsProgress);
                }
                finally
                {
                    // Saving in finally writes the trace even if the run throws, holding the calls
                    // made until then; the exception propagates after the save.
                    await testBlockTraceSaveService.SaveTestBlockTraceAsync(testBlockTrace, traceSavePath);
                }

        }

        public async Task RunTestBlockFromTraceAsync(TestBlockTrace testBlockTrace, IProgress<ITestBlockStatus>? testBlockStatusProgress, IProgress<IReadingResult>? resultsProgress)
        {
            IRLM proxyDevice;

            // The recorded index picks the block from the recorded plan; an index outside
            // TestBlocks throws before any proxy is created.
            TestBlock testBlock = testBlockTrace.TestPlan.TestBlocks[testBlockTrace.TestBlockIndex];

            // Built only from the recorded device type and the trace, with no real device, and
            // keyed by RLM_ID to match the recording.
            proxyDevice = deviceProxyFactory.CreateDevicePlaybackProxy<IRLM>(testBlockTrace.Devices[0].DeviceType, RLM_ID, testBlockTrace.CallTrace);
            // Components switch to playback proxies over the same trace; this path performs no
            // reset.
            runnerComponentsProxyConfigurator.SetupPlaybackProxies(testBlockTrace);

            //Required to prevent the InvokeEventHandlersInOrder from being called on the source device events.
            //The InvokeEventHandlersInOrder will be called on the subscribers when the event is raised on the proxy device.
            testBlockTrace.CallTrace.ClearEventHandlers();

            using TracePlaybackUser tracePlaybackUser = new TracePlaybackUser(runnerComponentsProvider.CurrentRunnerCore, testBlockStatusProgress, testBlockTrace.CallTrace);

            // tracePlaybackUser, built over CurrentRunnerCore and the caller's status progress, is
            // passed where the status progress goes. The using declaration disposes it only after
            // the awaited run completes or throws.
            await rlmTestBlockRunnerDelegate.RunTestBlockAsync(proxyDevice, testBlockTrace.DUTSerialNumber, testBlockTrace.TestPlan, testBlock, testBlockTrace.CustomFields, tracePlaybackUser, resultsProgress);
        }

        /// <summary>
        /// Called by the plain, reference and real-time paths only; record and playback leave the
        /// provider as they configured it.
        /// </summary>
        private void ResetComponents()
        {
            ((ITestBlockRunnerWithConfigurableComponents)rlmTestBlockRunnerDelegate).RunnerComponentsProvider.Reset();
        }
    }
}
