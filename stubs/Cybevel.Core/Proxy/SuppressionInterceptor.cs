// Stand-in for Cybevel.Core.Proxy.SuppressionInterceptor of the maker's core library.
using Castle.DynamicProxy;
using System.Reflection;

namespace Cybevel.Core.Proxy
{
    /// <summary>
    /// Swallows the target calls: they never reach the proxy's target and return the default value (an
    /// asynchronous one a completed task). Other calls go to the target.
    /// </summary>
    public class SuppressionInterceptor : ITargetedInterceptor
    {
        private readonly List<string> targetSuppressionCalls;

        /// <param name="targetSuppressionCalls">The method names to swallow.</param>
        public SuppressionInterceptor(List<string> targetSuppressionCalls)
        {
            this.targetSuppressionCalls = targetSuppressionCalls;
        }

        public bool IsTarget(MethodInfo method)
        {
            return targetSuppressionCalls.Contains(method.Name);
        }

        public void InterceptSynchronous(IInvocation invocation)
        {
            if (!IsTarget(invocation.Method))
            {
                invocation.Proceed();
            }
            else if (invocation.Method.ReturnType != typeof(void))
            {
                invocation.ReturnValue = CallRecord.ToType(null, invocation.Method.ReturnType);
            }
        }

        public void InterceptAsynchronous(IInvocation invocation)
        {
            InterceptAsynchronous<object?>(invocation);
        }

        public void InterceptAsynchronous<TResult>(IInvocation invocation)
        {
            if (!IsTarget(invocation.Method))
            {
                invocation.Proceed();
                return;
            }

            invocation.ReturnValue = Task.FromResult(default(TResult));
        }
    }
}
