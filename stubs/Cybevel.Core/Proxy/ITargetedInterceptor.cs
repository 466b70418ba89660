// Stand-in for Cybevel.Core.Proxy.ITargetedInterceptor of the maker's core library.
using Castle.DynamicProxy;
using System.Reflection;

namespace Cybevel.Core.Proxy
{
    /// <summary>
    /// An interceptor that handles only its own target calls and sends every other call on to the proxy's target,
    /// so that a <see cref="RoutingInterceptor"/> can combine several on one proxy.
    /// </summary>
    public interface ITargetedInterceptor : IAsyncInterceptor
    {
        /// <summary>
        /// Whether calls of <paramref name="method"/> are among this interceptor's target calls.
        /// </summary>
        bool IsTarget(MethodInfo method);

        /// <summary>
        /// Handles a target call of a synchronous method.
        /// </summary>
        internal void InterceptTarget(IInvocation invocation);

        /// <summary>
        /// Handles a target call of an asynchronous method; <typeparamref name="TResult"/> is object for a
        /// <see cref="Task"/> without a result.
        /// </summary>
        internal void InterceptTargetAsynchronous<TResult>(IInvocation invocation);

        void IAsyncInterceptor.InterceptSynchronous(IInvocation invocation)
        {
            InterceptOrProceed(invocation, InterceptTarget);
        }

        void IAsyncInterceptor.InterceptAsynchronous(IInvocation invocation)
        {
            InterceptOrProceed(invocation, InterceptTargetAsynchronous<object?>);
        }

        void IAsyncInterceptor.InterceptAsynchronous<TResult>(IInvocation invocation)
        {
            InterceptOrProceed(invocation, InterceptTargetAsynchronous<TResult>);
        }

        /// <summary>
        /// Whether <paramref name="method"/> is named in <paramref name="calls"/>; null names every method.
        /// </summary>
        internal static bool IsNamedIn(List<string>? calls, MethodInfo method)
        {
            return calls == null || calls.Contains(method.Name);
        }

        private void InterceptOrProceed(IInvocation invocation, Action<IInvocation> interceptTarget)
        {
            if (IsTarget(invocation.Method))
            {
                interceptTarget(invocation);
            }
            else
            {
                invocation.Proceed();
            }
        }
    }
}
