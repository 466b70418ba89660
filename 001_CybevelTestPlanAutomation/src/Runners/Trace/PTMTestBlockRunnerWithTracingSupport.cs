/*
 * Wraps a PTMTestBlockRunner so a polarity test block can run normally, be recorded to a trace
 * file, or be replayed from a saved trace. Recording swaps the device for a proxy that logs its
 * calls into the trace and installs recording proxies on the wrapped runner's components. Playback
 * swaps in a proxy that answers from the recorded calls, with matching playback proxies on the
 * components. Both modes share the "PTM" device identifier, and all three modes act on the
 * components provider taken from the wrapped runner.
 */
using Castle.DynamicProxy;
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.TestPlanAutomation.Proxy;
using Cybevel.TestPlanAutomation.Runners.Core;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using Cybevel.TestPlanAutomation.Trace;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Cybevel.TestPlanAutomation.Runners.Trace
{
    public class PTMTestBlockRunnerWithTracingSupport : ITestBlockRunner<IPTM, IPolarityResult>, ITestBlockRunnerActions
    {
        private readonly PTMTestBlockRunner ptmTestBlockRunnerDelegate;
        private readonly DeviceProxyFactory deviceProxyFactory;
        private readonly TestBlockTraceFactory testBlockTraceFactory;
        private readonly RunnerComponentsProxyConfigurator runnerComponentsProxyConfigurator;
        private readonly IRunnerComponentsProvider runnerComponentsProvider;
        private readonly TestBlockTraceSaveService testBlockTraceSaveService;

        /// <summary>
        /// The same identifier is used when recording and when replaying, so replayed device calls
        /// line up with the recorded ones.
        /// </summary>
        private const string PTM_ID = "PTM";

        public PTMTestBlockRunnerWithTracingSupport(PTMTestBlockRunner ptmTestBlockRunner, IProxyGenerator proxyGenerator)
        {
            ptmTestBlockRunnerDelegate = ptmTestBlockRunner;
            var proxyFactory = new ProxyFactory<Hardware.Devices.General.IDevice>(proxyGenerator);
            deviceProxyFactory = new DeviceProxyFactory(proxyFactory);
            testBlockTraceFactory = new TestBlockTraceFactory();
            // Requires the wrapped runner to implement ITestBlockRunnerWithConfigurableComponents,
            // or construction throws InvalidCastException. The provider obtained here is the one
            // the configurator installs proxies on.
            runnerComponentsProvider = ((ITestBlockRunnerWithConfigurableComponents)ptmTestBlockRunnerDelegate).RunnerComponentsProvider;
            runnerComponentsProxyConfigurator = new RunnerComponentsProxyConfigurator(runnerComponentsProvider, proxyGenerator);
            testBlockTraceSaveService = new TestBlockTraceSaveService();
        }

        public IReadOnlyList<TestPlans.TestBlockActions.ETestBlockAction> SupportedActions => ptmTestBlockRunnerDelegate.SupportedActions;

        public void ExecuteAction(Cybevel.TestPlanAutomation.TestPlans.TestBlockActions.ITestBlockAction action)
        {
            ptmTestBlockRunnerDelegate.ExecuteAction(action);
        }

        public async Task RunTestBlockAsync(IPTM device, string dutSerialNumber, TestPlan testPlan, TestBlock testBlock, IEnumerable<CustomFieldValue> customFields, IProgress<ITestBlockStatus> testBlockStatusProgress, IProgress<IPolarityResult> resultsProgress)
        {
            // Resets the shared components provider, on which recording or playback calls install
            // proxies, before this plain run.
            ResetComponents();
            await ptmTestBlockRunnerDelegate.RunTestBlockAsync(device, dutSerialNumber, testPlan, testBlock, customFields, testBlockStatusProgress, resultsProgress);
        }

        public async Task RunTestBlockAndRecordTraceAsync(IPTM device, string dutSerialNumber, TestPlan testPlan, TestBlock testBlock, IEnumerable<CustomFieldValue> customFields, IProgress<ITestBlockStatus> testBlockStatusProgress, IProgress<IPolarityResult> resultsProgress, string traceSavePath)
        {
            // The trace records the real device's details, while the run below receives only the
            // recording proxy.
            var devices = new List<Hardware.Devices.General.IDevice>() { device };
            var testBlockTrace = testBlockTraceFactory.CreateTestBlockTrace(ETraceRunnerType.PTMTestBlockRunner, devices, dutSerialNumber, testPlan, testBlock, customFields);
            var proxyPTMDevice = deviceProxyFactory.CreateDeviceRecordingProxy<IPTM>(device, PTM_ID, testBlockTrace.CallTrace);

            // Component proxies write into the same trace as the device proxy, so one trace
            // captures device and component calls together.
            runnerComponentsProxyConfigurator.SetupRecordingProxies(testBlockTrace);

            try
            {
                await ptmTestBlockRunnerDelegate.RunTestBlockAsync(proxyPTMDevice, dutSerialNumber, testPlan, testBlock, customFields, testBlockStatusProgress, resultsProgress);
            }
            finally
            {
                // Saving in finally keeps a partial trace when the run throws or is cancelled; the
                // run's exception still propagates after the save.
                await testBlockTraceSaveService.SaveTestBlockTraceAsync(testBlockTrace, traceSavePath);
            }
        }

        public async Task RunTestBlockFromTraceAsync(TestBlockTrace testBlockTrace, IProgress<ITestBlockStatus> testBlockStatusProgress, IProgress<IPolarityResult> resultsProgress)
        {
            // The block is looked up by its recorded index in the recorded plan; an out-of-range
            // index throws before playback starts.
            var testBlock = testBlockTrace.TestPlan.TestBlocks[testBlockTrace.TestBlockIndex];
            // Only the first recorded device's type is used, because a PTM trace records one
            // device.
            var playbackPTMDevice = deviceProxyFactory.CreateDevicePlaybackProxy<IPTM>(testBlockTrace.Devices.First().DeviceType, PTM_ID, testBlockTrace.CallTrace);

            runnerComponentsProxyConfigurator.SetupPlaybackProxies(testBlockTrace);

            // Handlers attached to the call trace are cleared before it is reused for playback.
            testBlockTrace.CallTrace.ClearEventHandlers();
            // The playback user stands in for the status progress handed to the runner. It
            // receives the caller's progress and the runner core, and it is disposed once the run
            // ends.
            using (var tracePlaybackUser = new TracePlaybackUser(runnerComponentsProvider.CurrentRunnerCore, testBlockStatusProgress, testBlockTrace.CallTrace))
            {
                await ptmTestBlockRunnerDelegate.RunTestBlockAsync(playbackPTMDevice, testBlockTrace.DUTSerialNumber, testBlockTrace.TestPlan,
                    testBlock, testBlockTrace.CustomFields, tracePlaybackUser, resultsProgress);
            }
        }

        /// <summary>
        /// Resets the wrapped runner's components provider.
        /// </summary>
        private void ResetComponents()
        {
            ((ITestBlockRunnerWithConfigurableComponents)ptmTestBlockRunnerDelegate).RunnerComponentsProvider.Reset();
        }
    }
}
