// Stand-in for Cybevel.Core.Proxy.ArgumentRecordingInterceptor of the maker's core library.
using Castle.DynamicProxy;
using System.Reflection;

namespace Cybevel.Core.Proxy
{
    /// <summary>
    /// Records the arguments of the target calls into an arguments trace when they start, then sends every call
    /// on to the proxy's target.
    /// </summary>
    /// <param name="id">The name of the proxied object in the trace.</param>
    /// <param name="argumentsTrace">The trace to record into.</param>
    /// <param name="targetArgumentCalls">The method names whose arguments are recorded; null records every call.</param>
    public class ArgumentRecordingInterceptor(string id, CallTrace<CallArgumentsRecord> argumentsTrace, List<string>? targetArgumentCalls) : ITargetedInterceptor
    {
        public bool IsTarget(MethodInfo method)
        {
            return ITargetedInterceptor.IsNamedIn(targetArgumentCalls, method);
        }

        void ITargetedInterceptor.InterceptTarget(IInvocation invocation)
        {
            argumentsTrace.Enqueue(new CallArgumentsRecord(id, invocation));
            invocation.Proceed();
        }

        void ITargetedInterceptor.InterceptTargetAsynchronous<TResult>(IInvocation invocation)
        {
            ((ITargetedInterceptor)this).InterceptTarget(invocation);
        }
    }
}
