// Stand-in for Cybevel.Core.Proxy.ArgumentValidationInterceptor of the maker's core library.
using Castle.DynamicProxy;
using System.Reflection;

namespace Cybevel.Core.Proxy
{
    /// <summary>
    /// Checks each target call against the next record of an arguments trace (same object, method and
    /// arguments) before sending it on to the proxy's target; other calls go straight to the target.
    /// </summary>
    /// <param name="id">The name of the proxied object in the trace.</param>
    /// <param name="argumentsTrace">The recorded arguments to check against, in call order.</param>
    /// <param name="targetArgumentCalls">The method names whose arguments are checked; null checks every call.</param>
    public class ArgumentValidationInterceptor(string id, CallTrace<CallArgumentsRecord> argumentsTrace, List<string>? targetArgumentCalls) : ITargetedInterceptor
    {
        public bool IsTarget(MethodInfo method)
        {
            return ITargetedInterceptor.IsNamedIn(targetArgumentCalls, method);
        }

        /// <exception cref="InvalidOperationException">The call differs from the recorded one, or none is left.</exception>
        void ITargetedInterceptor.InterceptTarget(IInvocation invocation)
        {
            CallArgumentsRecord record = argumentsTrace.Dequeue();
            if (!record.HasArgumentsOf(id, invocation))
            {
                throw new InvalidOperationException($"The call {id}.{invocation.Method.Name} does not match the recorded call {record.Id}.{record.MethodName} with its arguments.");
            }

            invocation.Proceed();
        }

        void ITargetedInterceptor.InterceptTargetAsynchronous<TResult>(IInvocation invocation)
        {
            ((ITargetedInterceptor)this).InterceptTarget(invocation);
        }
    }
}
