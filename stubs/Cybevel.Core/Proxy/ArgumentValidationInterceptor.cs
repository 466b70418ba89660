// Stand-in for Cybevel.Core.Proxy.ArgumentValidationInterceptor of the maker's core library.
using Castle.DynamicProxy;
using System.Reflection;

namespace Cybevel.Core.Proxy
{
    /// <summary>
    /// Checks each target call against the next record of an arguments trace (same object, method and
    /// arguments) before sending it on to the proxy's target; other calls go straight to the target.
    /// </summary>
    public class ArgumentValidationInterceptor : ITargetedInterceptor
    {
        private readonly string id;
        private readonly CallTrace<CallArgumentsRecord> argumentsTrace;
        private readonly List<string>? targetArgumentCalls;

        /// <param name="id">The name of the proxied object in the trace.</param>
        /// <param name="argumentsTrace">The recorded arguments to check against, in call order.</param>
        /// <param name="targetArgumentCalls">The method names whose arguments are checked; null checks every call.</param>
        public ArgumentValidationInterceptor(string id, CallTrace<CallArgumentsRecord> argumentsTrace, List<string>? targetArgumentCalls)
        {
            this.id = id;
            this.argumentsTrace = argumentsTrace;
            this.targetArgumentCalls = targetArgumentCalls;
        }

        public bool IsTarget(MethodInfo method)
        {
            return targetArgumentCalls == null || targetArgumentCalls.Contains(method.Name);
        }

        /// <exception cref="InvalidOperationException">The call differs from the recorded one, or none is left.</exception>
        public void InterceptSynchronous(IInvocation invocation)
        {
            if (IsTarget(invocation.Method))
            {
                CallArgumentsRecord record = argumentsTrace.Dequeue();
                if (!record.HasArgumentsOf(id, invocation))
                {
                    throw new InvalidOperationException($"The call {id}.{invocation.Method.Name} does not match the recorded call {record.Id}.{record.MethodName} with its arguments.");
                }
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
