/*
 * Runs an RDSPTestBlockRunner in one of three ways: live, live while recording device and
 * component calls into a trace, or replayed from such a trace. Actions pass straight to the
 * wrapped runner. Referencing, real-time and plain runs also pass through, but first reset the
 * runner's shared components provider. Recording wraps the device in a recording proxy, switches
 * the provider's components to recording proxies, runs the block and then saves the trace.
 * Playback builds a playback proxy from the trace, switches the components to playback proxies and
 * reruns the block with no real device object.
 */
using Castle.DynamicProxy;
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Devices.Polarity;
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
    /// Offers the same run, reference and real-time entry points as the wrapped runner, plus
    /// RunTestBlockAndRecordTraceAsync and RunTestBlockFromTraceAsync for capturing a run and
    /// replaying it.
    /// </summary>
    public class RDSPTestBlockRunnerWithTracingSupport : ITestBlockRunnerWithMultipleResults<IRDSP, IReadingResult, IPolarityResult>,
         ITestBlockRunnerActions,
         ITestBlockRunnerWithReferenceSupport<IRDSP, IReadingResult>,
         ITestBlockRunnerWithRealTimeSupport<IRDSP, IReadingResult>
    {

        /// <summary>
        /// All test logic runs in this runner; this class only swaps proxies in around its device
        /// and components.
        /// </summary>
        private readonly RDSPTestBlockRunner rdspTestBlockRunnerDelegate;
        private readonly DeviceProxyFactory deviceProxyFactory;
        private readonly TestBlockTraceFactory testBlockTraceFactory;
        /// <summary>
        /// Installs recording or playback proxies into the same provider that the wrapped runner
        /// reads its components from, so the delegate picks them up without knowing about tracing.
        /// </summary>
        private readonly RunnerComponentsProxyConfigurator runnerComponentsProxyConfigurator;
        private readonly IRunnerComponentsProvider runnerComponentsProvider;
        private readonly TestBlockTraceSaveService testBlockTraceSaveService;

        /// <summary>
        /// Key that device calls are stored under in the trace. Recording and playback both use
        /// this constant, so a replay finds the recorded calls only if the two keys match.
        /// </summary>
        private const string RDSP_ID = "RD-SP";

        public RDSPTestBlockRunnerWithTracingSupport(RDSPTestBlockRunner rdspTestBlockRunner, IProxyGenerator proxyGenerator)
        {
            this.rdspTestBlockRunnerDelegate = rdspTestBlockRunner;

            this.deviceProxyFactory = new DeviceProxyFactory(new ProxyFactory<IDevice>(proxyGenerator));
            this.testBlockTraceFactory = new TestBlockTraceFactory();

            // Taken from the wrapped runner itself, so the proxies configured here and the
            // CurrentRunnerCore used in playback belong to the delegate. The cast throws
            // InvalidCastException if the runner does not implement
            // ITestBlockRunnerWithConfigurableComponents.
            runnerComponentsProvider = ((ITestBlockRunnerWithConfigurableComponents)rdspTestBlockRunner).RunnerComponentsProvider;
            this.runnerComponentsProxyConfigurator = new RunnerComponentsProxyConfigurator(runnerComponentsProvider, proxyGenerator);
            testBlockTraceSaveService = new TestBlockTraceSaveService();
        }

        /// <summary>
        /// Passed through unchanged; executing an action does not reset components.
        /// </summary>
        public IReadOnlyList<ETestBlockAction> SupportedActions => rdspTestBlockRunnerDelegate.SupportedActions;

        public void ExecuteAction(ITestBlockAction action)
        {
            rdspTestBlockRunnerDelegate.ExecuteAction(action);
        }

        public async Task ReferenceTestBlockAsync(IRDSP device, TestPlan testPlan, TestBlock testBlock, IEnumerable<CustomFieldValue> customFields, IProgress<ITestBlockStatus> testBlockStatusProgress, IProgress<IReadingResult> resultsProgress)
        {
            // Record and playback configure this same provider and never reset it afterwards, so
            // the reset here is what puts a normal run back on the provider's reset state.
            ResetComponents();
            await rdspTestBlockRunnerDelegate.ReferenceTestBlockAsync(device, testPlan, testBlock, customFields, testBlockStatusProgress, resultsProgress);
        }

        public async Task RunCableRealTimeAsync(IRDSP device, TestPlan testPlan, TestBlock testBlock, int cableIndex, IProgress<ITestBlockStatus> testBlockStatusProgress, IProgress<IReadingResult> resultsProgress, string fiber = "")
        {
            // Same reset-then-delegate pattern as referencing; cableIndex and fiber are forwarded
            // as given.
            ResetComponents();
            await rdspTestBlockRunnerDelegate.RunCableRealTimeAsync(device, testPlan, testBlock, cableIndex, testBlockStatusProgress, resultsProgress, fiber);
        }

        public async Task RunTestBlockAsync(IRDSP device, string dutSerialNumber, TestPlan testPlan, TestBlock testBlock, IEnumerable<CustomFieldValue> customFields, IProgress<ITestBlockStatus> testBlockStatusProgress, IProgress<IReadingResult> results1Progress, IProgress<IPolarityResult> results2Progress)
        {
            // Reading results go to results1Progress and polarity results go to results2Progress,
            // both coming from the single RDSP device.
            ResetComponents();
            await rdspTestBlockRunnerDelegate.RunTestBlockAsync(device, dutSerialNumber, testPlan, testBlock, customFields, testBlockStatusProgress, results1Progress, results2Progress);
        }

        public async Task RunTestBlockAndRecordTraceAsync(IRDSP device, string dutSerialNumber, TestPlan testPlan, TestBlock testBlock, IEnumerable<CustomFieldValue> customFields, IProgress<ITestBlockStatus> testBlockStatusProgress, IProgress<IReadingResult> results1Progress, IProgress<IPolarityResult> results2Progress, string traceSavePath)
        {
            IRDSP proxyDevice;

            // The order of this list is the order stored in the trace; playback reads the RDSP
            // back as Devices[0].
            var devices = new List<IDevice>
            {
                device
            };
                // The trace keeps the run's inputs (serial number, plan, block, custom fields)
                // next to the CallTrace that the proxies fill in, so playback can rebuild the same
                // call.
                var testBlockTrace = testBlockTraceFactory.CreateTestBlockTrace(ETraceRunnerType.RDSPTestBlockRunner, devices, dutSerialNumber, testPlan, testBlock, customFields);
                // The delegate receives this proxy instead of the real device, so its device calls
                // go into testBlockTrace.CallTrace under RDSP_ID.
                proxyDevice = deviceProxyFactory.CreateDeviceRecordingProxy(device, RDSP_ID, testBlockTrace.CallTrace);
                runnerComponentsProxyConfigurator.SetupRecordingProxies(testBlockTrace);
                try
                {
                    await rdspTestBlockRunnerDelegate.RunTestBlockAsync(proxyDevice, dutSerialNumber, testPlan, testBlock, customFields, testBlockStatusProgress, results1Progress, results2Progress);
                }
                finally
                {
                    // Because saving happens in finally, the trace is written even when the run
                    // throws, holding the calls made so far; the run's exception propagates once
                    // the save completes.
                    await testBlockTraceSaveService.SaveTestBlockTraceAsync(testBlockTrace, traceSavePath);
                }

        }

        public async Task RunTestBlockFromTraceAsync(TestBlockTrace testBlockTrace, IProgress<ITestBlockStatus>? testBlockStatusProgress, IProgress<IReadingResult>? resultsProgress, IProgress<IPolarityResult>? secondDeviceResultsProgress)
        {
            IRDSP proxyDevice;

            // The block to replay is looked up by its recorded index into the recorded plan; an
            // index outside TestBlocks throws before any proxy is built.
            TestBlock testBlock = testBlockTrace.TestPlan.TestBlocks[testBlockTrace.TestBlockIndex];

            // Built only from the recorded device type and the trace, with no real device, and
            // keyed by RDSP_ID so it matches the entries written during recording.
            proxyDevice = deviceProxyFactory.CreateDevicePlaybackProxy<IRDSP>(testBlockTrace.Devices[0].DeviceType, RDSP_ID, testBlockTrace.CallTrace);
            // Components are switched to playback proxies over the same trace; no reset happens on
            // this path.
            runnerComponentsProxyConfigurator.SetupPlaybackProxies(testBlockTrace);

            //Required to prevent the InvokeEventHandlersInOrder from being called on the source device events.
            //The InvokeEventHandlersInOrder will be called on the subscribers when the event is raised on the proxy device.
            testBlockTrace.CallTrace.ClearEventHandlers();

            using TracePlaybackUser tracePlaybackUser = new TracePlaybackUser(runnerComponentsProvider.CurrentRunnerCore, testBlockStatusProgress, testBlockTrace.CallTrace);

            // tracePlaybackUser wraps CurrentRunnerCore and the caller's status progress, and it
            // is passed where the status progress goes. The using declaration disposes it only
            // after the awaited run completes or throws.
            await rdspTestBlockRunnerDelegate.RunTestBlockAsync(proxyDevice, testBlockTrace.DUTSerialNumber, testBlockTrace.TestPlan, testBlock, testBlockTrace.CustomFields, tracePlaybackUser, resultsProgress, secondDeviceResultsProgress);
        }

        /// <summary>
        /// Called at the start of each plain, reference and real-time run, but not by record or
        /// playback.
        /// </summary>
        private void ResetComponents()
        {
            ((ITestBlockRunnerWithConfigurableComponents)rdspTestBlockRunnerDelegate).RunnerComponentsProvider.Reset();
        }
    }
}
