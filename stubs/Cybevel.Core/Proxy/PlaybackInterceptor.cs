// Stand-in for Cybevel.Core.Proxy.PlaybackInterceptor of the maker's core library.
using Castle.DynamicProxy;
using System.Reflection;

namespace Cybevel.Core.Proxy
{
    /// <summary>
    /// Answers the target calls from a recorded call trace, without the proxy's target: each call waits until the
    /// head of the trace is a record of its own object and method, dequeues it, sets its <c>out</c> arguments and
    /// returns the recorded value (or throws the recorded exception). Synchronous calls wait blocking, asynchronous
    /// ones return a task that completes once the record has been dequeued. Other calls go to the target.
    /// </summary>
    /// <param name="id">The name of the proxied object in the trace.</param>
    /// <param name="callTrace">The trace to answer from.</param>
    /// <param name="targetCalls">The method names to answer; null answers every call.</param>
    public class PlaybackInterceptor(string id, CallTrace<CallRecord> callTrace, List<string>? targetCalls) : ITargetedInterceptor
    {
        public bool IsTarget(MethodInfo method)
        {
            return ITargetedInterceptor.IsNamedIn(targetCalls, method);
        }

        void ITargetedInterceptor.InterceptTarget(IInvocation invocation)
        {
            CallRecord record = callTrace.DequeueNext(call => call.IsCallOf(id, invocation));
            invocation.ReturnValue = record.Replay(invocation, invocation.Method.ReturnType);
        }

        void ITargetedInterceptor.InterceptTargetAsynchronous<TResult>(IInvocation invocation)
        {
            invocation.ReturnValue = ReplayAsync<TResult>(invocation);
        }

        private async Task<TResult> ReplayAsync<TResult>(IInvocation invocation)
        {
            CallRecord record = await callTrace.DequeueNextAsync(call => call.IsCallOf(id, invocation));
            return (TResult)record.Replay(invocation, typeof(TResult))!;
        }
    }
}
