/*
 * Replays recorded runner-core actions during playback. Each time the call trace raises
 * CallDequeued, it checks whether the next entry is an ExecuteAction call on "RunnerCore". If so,
 * it waits until the latest reported status lists that action as available, runs the action on the
 * runner core and then dequeues the entry. Status reports pass through Report, which keeps the
 * last available actions for the wait to poll. Dispose unsubscribes from the trace.
 */
using Cybevel.Core.Extensions;
using Cybevel.Core.Proxy;
using Cybevel.TestPlanAutomation.Runners.Core;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Cybevel.TestPlanAutomation.Runners.Trace
{
    internal class TracePlaybackUser : IProgress<ITestBlockStatus>, IDisposable
    {
        private readonly CallTrace<CallRecord> callTrace;
        private readonly IRunnerCore runnerCore;
        
        private IReadOnlyList<ETestBlockAction> availableActions;
        
        private readonly IProgress<ITestBlockStatus> testBlockStatusProgress;
        
        private bool disposed;
        
        public TracePlaybackUser(IRunnerCore runnerCore, IProgress<ITestBlockStatus> testBlockStatusProgress, CallTrace<CallRecord> callTrace) 
        {
            this.runnerCore = runnerCore;
            this.callTrace = callTrace;
            this.testBlockStatusProgress = testBlockStatusProgress;

            // Empty until the first Report, so any wait started before then keeps polling.
            availableActions = new List<ETestBlockAction>();

            callTrace.CallDequeued += CallTrace_CallDequeued;

            disposed = false;
        }
        
        public void Dispose()
        {
            if (disposed)
            {
                return;
            }

            callTrace.CallDequeued -= CallTrace_CallDequeued;

            disposed = true;
        }
        
        public void Report(ITestBlockStatus value)
        {
            this.ThrowExceptionIfDisposed(disposed);
            
            // Stored before forwarding; WaitForActionAsync polls this field, so a report that
            // lists the awaited action releases it within about 50 ms.
            availableActions = value.AvailableActions;
            testBlockStatusProgress.Report(value);
        }

        private async void CallTrace_CallDequeued(object sender, CallRecord e)
        {
            // Peek leaves the entry in place; entries with another ID or method are left for the
            // other proxies to consume.
            if (callTrace.Count > 0 && 
                callTrace.Peek() is CallRecord callRecord && 
                callRecord.Id == "RunnerCore" && 
                callRecord.MethodName == "ExecuteAction")
            {
                var supportedActions = (List<ETestBlockAction>)callRecord.Arguments[0];
                var action = (ITestBlockAction)callRecord.Arguments[1];
                await WaitForActionAsync(action.Action);
                runnerCore.ExecuteAction(supportedActions, action);
                // The entry is removed only after its action has been executed.
                callTrace.Dequeue();
            }
        }

        private async Task WaitForActionAsync(ETestBlockAction action)
        {
            // Polls every 50 ms with no limit: a recorded Abort waits until a reported status
            // lists Abort, and waits forever if none does.
            while (!availableActions.Contains(action))
            {
                await Task.Delay(50);
            }
        }
    }
}
