// Stand-in for Cybevel.Core.Proxy.SuppressionInterceptor of the maker's core library.
using Castle.DynamicProxy;
using System.Reflection;

namespace Cybevel.Core.Proxy
{
    /// <summary>
    /// Swallows the target calls: they never reach the proxy's target and return the default value (an
    /// asynchronous one a completed task). Other calls go to the target.
    /// </summary>
    /// <param name="targetSuppressionCalls">The method names to swallow.</param>
    public class SuppressionInterceptor(List<string> targetSuppressionCalls) : ITargetedInterceptor
    {
        public bool IsTarget(MethodInfo method)
        {
            return targetSuppressionCalls.Contains(method.Name);
        }

        void ITargetedInterceptor.InterceptTarget(IInvocation invocation)
        {
            if (invocation.Method.ReturnType != typeof(void))
            {
                invocation.ReturnValue = CallRecord.ToType(null, invocation.Method.ReturnType);
            }
        }

        void ITargetedInterceptor.InterceptTargetAsynchronous<TResult>(IInvocation invocation)
        {
            invocation.ReturnValue = Task.FromResult(default(TResult));
        }
    }
}
