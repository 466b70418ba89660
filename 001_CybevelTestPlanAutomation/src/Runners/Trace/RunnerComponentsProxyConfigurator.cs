/*
 * Wraps the runner components in proxies that record calls into a TestBlockTrace, or that replay
 * them from one. Each setup first resets the provider, so the proxies wrap the base components and
 * the provider's once-per-reset rule lets every set succeed. Recording wraps the runner core,
 * action buffer and XNS. Playback wraps only the buffer and XNS and leaves the base runner core in
 * place, which TracePlaybackUser then drives from the trace.
 */
using Castle.DynamicProxy;
using Cybevel.Core.Proxy;
using Cybevel.TestPlanAutomation.Proxy;
using Cybevel.TestPlanAutomation.Runners.Core;
using Cybevel.TestPlanAutomation.Servers;
using Cybevel.TestPlanAutomation.Trace;
using System.Collections.Generic;

namespace Cybevel.TestPlanAutomation.Runners.Trace
{
    internal class RunnerComponentsProxyConfigurator
    {
        private readonly ProxyFactory<IRunnerCore> runnerCoreProxyFactory;
        private readonly ProxyFactory<IActionBuffer> actionBufferProxyFactory;
        private readonly ProxyFactory<IInternalXNS> xnsProxyFactory;

        private readonly IRunnerComponentsProvider runnerComponentsProvider;
        
        /// <summary>
        /// These IDs label the entries in the call trace; TracePlaybackUser matches the literal
        /// "RunnerCore", so the two must stay equal.
        /// </summary>
        private const string RUNNER_CORE_ID = "RunnerCore";
        private const string ACTION_BUFFER_ID = "ActionBuffer";
        private const string XNS_ID = "XNS";
        
        public RunnerComponentsProxyConfigurator(IRunnerComponentsProvider runnerComponentsProvider, IProxyGenerator proxyGenerator)
        {
            this.runnerComponentsProvider = runnerComponentsProvider;

            runnerCoreProxyFactory = new ProxyFactory<IRunnerCore>(proxyGenerator);
            actionBufferProxyFactory = new ProxyFactory<IActionBuffer>(proxyGenerator);
            xnsProxyFactory = new ProxyFactory<IInternalXNS>(proxyGenerator);
        }
        
        public void SetupRecordingProxies(TestBlockTrace testBlockTrace)
        {
            // Without this reset a second setup would throw, because the Set methods accept a
            // replacement only while the base component is current; it also stops new proxies
            // wrapping earlier ones.
            runnerComponentsProvider.Reset();
            
            // With a legacy-support provider the proxy is created for
            // IRunnerCoreWithLegacySupport, the type that CurrentRunnerCoreWithLegacySupport casts
            // the current core to.
            if (runnerComponentsProvider is IRunnerComponentsWithLegacySupportProvider runnerComponentsWithLegacySupportProvider)
            {
                // Only ExecuteAction is listed for the core; TracePlaybackUser reads such an
                // entry's first two arguments back as the supported-action list and the action.
                runnerComponentsProvider.SetRunnerCore(
                runnerCoreProxyFactory.CreateRecordingProxy<IRunnerCoreWithLegacySupport>(
                        runnerComponentsWithLegacySupportProvider.CurrentRunnerCoreWithLegacySupport, 
                        RUNNER_CORE_ID, 
                        testBlockTrace.CallTrace,
                        new List<string>{ "ExecuteAction" }));
            }
            else
            {
                runnerComponentsProvider.SetRunnerCore(
                runnerCoreProxyFactory.CreateRecordingProxy(
                        runnerComponentsProvider.CurrentRunnerCore,
                        RUNNER_CORE_ID,
                        testBlockTrace.CallTrace,
                        new List<string>{ "ExecuteAction" }));
            }
            
            
            
            // The three dequeue methods are listed under ACTION_BUFFER_ID, the same ID and list
            // the playback proxy uses, so recorded entries match what playback expects.
            runnerComponentsProvider.SetActionBuffer(
                actionBufferProxyFactory.CreateRecordingProxy(runnerComponentsProvider.CurrentActionBuffer,
                    ACTION_BUFFER_ID,
                    testBlockTrace.CallTrace,
                    new List<string> { "Dequeue", "TryDequeue", "DequeueAsync" }));

            // GetLatestResultsForDUTAsync goes to the call trace and the two send methods to the
            // arguments trace, matching the lists the playback proxy uses.
            runnerComponentsProvider.SetXNS(
                xnsProxyFactory.CreateCallAndArgumentsRecordingProxy(runnerComponentsProvider.CurrentXNS,
                        XNS_ID,
                        testBlockTrace.CallTrace,
                        new List<string>{ "GetLatestResultsForDUTAsync" },
                        testBlockTrace.ArgumentsTrace,
                        new List<string> { "SendServerRLMResults", "SendServerPolarityResults" }));
        }
        
        public void SetupPlaybackProxies(TestBlockTrace testBlockTrace)
        {
            // After this reset the runner core stays the base one, since playback sets no core
            // proxy.
            runnerComponentsProvider.Reset();

            // EnqueueAsync is passed as the suppression list, apart from the dequeue methods
            // played back from the call trace.
            runnerComponentsProvider.SetActionBuffer(
                actionBufferProxyFactory.CreatePlaybackAndSuppressionProxy(runnerComponentsProvider.CurrentActionBuffer,
                    ACTION_BUFFER_ID,
                    testBlockTrace.CallTrace,
                    new List<string> { "Dequeue", "TryDequeue", "DequeueAsync" },
                    new List<string>{ "EnqueueAsync" }));

            // The same method lists as in recording keep the played-back and validated calls in
            // line with what was recorded.
            runnerComponentsProvider.SetXNS(
                xnsProxyFactory.CreatePlaybackAndArgumentsValidationProxy(runnerComponentsProvider.CurrentXNS,
                    XNS_ID,
                    testBlockTrace.CallTrace,
                    new List<string>{ "GetLatestResultsForDUTAsync" },
                    testBlockTrace.ArgumentsTrace,
                    new List<string> { "SendServerRLMResults", "SendServerPolarityResults" }));
        }
    }
}
