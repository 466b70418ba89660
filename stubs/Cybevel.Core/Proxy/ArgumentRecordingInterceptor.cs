// Stand-in for Cybevel.Core.Proxy.ArgumentRecordingInterceptor of the maker's core library.
using Castle.DynamicProxy;
using System.Reflection;

namespace Cybevel.Core.Proxy
{
    /// <summary>
    /// Records the arguments of the target calls into an arguments trace when they start, then sends every call
    /// on to the proxy's target.
    /// </summary>
    public class ArgumentRecordingInterceptor : ITargetedInterceptor
    {
        private readonly string id;
        private readonly CallTrace<CallArgumentsRecord> argumentsTrace;
        private readonly List<string>? targetArgumentCalls;

        /// <param name="id">The name of the proxied object in the trace.</param>
        /// <param name="argumentsTrace">The trace to record into.</param>
        /// <param name="targetArgumentCalls">The method names whose arguments are recorded; null records every call.</param>
        public ArgumentRecordingInterceptor(string id, CallTrace<CallArgumentsRecord> argumentsTrace, List<string>? targetArgumentCalls)
        {
            this.id = id;
            this.argumentsTrace = argumentsTrace;
            this.targetArgumentCalls = targetArgumentCalls;
        }

        public bool IsTarget(MethodInfo method)
        {
            return targetArgumentCalls == null || targetArgumentCalls.Contains(method.Name);
        }

        public void InterceptSynchronous(IInvocation invocation)
        {
            if (IsTarget(invocation.Method))
            {
                argumentsTrace.Enqueue(new CallArgumentsRecord(id, invocation));
            }

            invocation.Proceed();
        }

        public void InterceptAsynchronous(IInvocation invocation)
        {
            InterceptSynchronous(invocation);
        }

        public void InterceptAsynchronous<TResult>(IInvocation invocation)
        {
            InterceptSynchronous(invocation);
        }
    }
}
