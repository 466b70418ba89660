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
    }
}
