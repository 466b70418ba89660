// Stand-in for Cybevel.Core.Proxy.ProxyGeneratorExtensions of the maker's core library.
using Castle.DynamicProxy;

namespace Cybevel.Core.Proxy
{
    /// <summary>
    /// Proxy creation with an asynchronous interceptor.
    /// </summary>
    public static class ProxyGeneratorExtensions
    {
        /// <summary>
        /// Creates a proxy of <paramref name="interfaceToProxy"/> with no target: <paramref name="interceptor"/>
        /// alone answers every call.
        /// </summary>
        public static object CreateInterfaceProxyWithoutTarget(this IProxyGenerator proxyGenerator, Type interfaceToProxy, IAsyncInterceptor interceptor)
        {
            return proxyGenerator.CreateInterfaceProxyWithoutTarget(interfaceToProxy, interceptor.ToInterceptor());
        }
    }
}
