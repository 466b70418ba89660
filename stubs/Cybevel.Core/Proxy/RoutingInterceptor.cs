// Stand-in for Cybevel.Core.Proxy.RoutingInterceptor of the maker's core library.
using Castle.DynamicProxy;

namespace Cybevel.Core.Proxy
{
    /// <summary>
    /// The single interceptor of a proxy that combines several targeted interceptors: each call goes to the first
    /// interceptor, in list order, that targets it; a call that none targets goes straight to the proxy's target.
    /// </summary>
    public class RoutingInterceptor : IAsyncInterceptor
    {
        private readonly List<ITargetedInterceptor> interceptors;

        public RoutingInterceptor(List<ITargetedInterceptor> interceptors)
        {
            this.interceptors = interceptors;
        }

        public void InterceptSynchronous(IInvocation invocation)
        {
            Route(invocation, interceptor => interceptor.InterceptSynchronous(invocation));
        }

        public void InterceptAsynchronous(IInvocation invocation)
        {
            Route(invocation, interceptor => interceptor.InterceptAsynchronous(invocation));
        }

        public void InterceptAsynchronous<TResult>(IInvocation invocation)
        {
            Route(invocation, interceptor => interceptor.InterceptAsynchronous<TResult>(invocation));
        }

        private void Route(IInvocation invocation, Action<ITargetedInterceptor> intercept)
        {
            ITargetedInterceptor? interceptor = interceptors.FirstOrDefault(candidate => candidate.IsTarget(invocation.Method));
            if (interceptor == null)
            {
                invocation.Proceed();
            }
            else
            {
                intercept(interceptor);
            }
        }
    }
}
