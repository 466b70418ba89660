using Cybevel.Core.Proxy;
using Castle.DynamicProxy;
using System.Collections.Generic;

namespace Cybevel.TestPlanAutomation.Proxy
{
    /// <summary>
    /// Generic proxy factory for creating Castle.DynamicProxy proxies around <typeparamref name="TBaseInterface"/>.
    /// </summary>
    /// <typeparam name="TBaseInterface">An interface of the object the proxy wraps.</typeparam>
    internal class ProxyFactory<TBaseInterface>
        where TBaseInterface : class
    {
        /// <summary>
        /// Shared generator for every proxy this factory builds.
        /// </summary>
        private readonly IProxyGenerator proxyGenerator;

        public ProxyFactory(IProxyGenerator proxyGenerator)
        {
            this.proxyGenerator = proxyGenerator;
        }

        /// <summary>
        /// Creates a proxy using a provided async interceptor with a given target object.
        /// </summary>
        /// <typeparam name="TInterface">The interface that the given <paramref name="target"/> object has.</typeparam>
        /// <param name="target">The object to send calls to.</param>
        /// <param name="interceptor">The <see cref="IAsyncInterceptor"/> to route calls.</param>
        public TInterface CreateAsyncProxy<TInterface>(TInterface target, IAsyncInterceptor interceptor)
            where TInterface : class, TBaseInterface
        {
            // Only typeof(TInterface) is proxied, so the proxy exposes that interface and the cast
            // back to TInterface succeeds.
            return (TInterface)proxyGenerator.CreateInterfaceProxyWithTarget(typeof(TInterface), target, interceptor);
        }

        /// <summary>
        /// Creates a proxy using a provided async interceptor with no target object.
        /// </summary>
        /// <typeparam name="TInterface">The interface to create a proxy for.</typeparam>
        /// <param name="interceptor">The <see cref="IAsyncInterceptor"/> to route calls.</param>
        public TInterface CreateAsyncProxy<TInterface>(IAsyncInterceptor interceptor)
            where TInterface : class, TBaseInterface
        {
            // Called by its full static name so the Cybevel.Core extension is the method that
            // binds. The proxy has no target, so the interceptor alone must answer every call.
            return (TInterface)Cybevel.Core.Proxy.ProxyGeneratorExtensions.CreateInterfaceProxyWithoutTarget(proxyGenerator, typeof(TInterface), interceptor);
        }

        /// <summary>
        /// Creates a proxy which forwards all calls to the given target, while recording interaction.
        /// </summary>
        /// <typeparam name="TInterface">The interface that the given <paramref name="target"/> object has.</typeparam>
        /// <param name="target">The object that the call trace is recording interactions on.</param>
        /// <param name="id">The ID of the test or TP to associate the call trace on.</param>
        /// <param name="callTrace">The <see cref="CallTrace"/> to use for recording.</param>
        public TInterface CreateRecordingProxy<TInterface>(TInterface target, string id, CallTrace<CallRecord> callTrace, List<string> targetCalls = null)
            where TInterface : class, TBaseInterface
        {
            // targetCalls may be null and is passed on unchanged. The interceptor decides what a
            // null list means.
            var interceptor = new RecordingInterceptor(id, callTrace, targetCalls);
            // Every call still goes to the target. The interceptor only adds recording around it.
            return CreateAsyncProxy(target, interceptor);
        }

        /// <summary>
        /// Creates a proxy which forwards all calls to the given target, while recording interactions and arguments.
        /// </summary>
        /// <typeparam name="TInterface">The interface to create the proxy around.</typeparam>
        /// <param name="target">The object that the call trace is recording interactions on.</param>
        /// <param name="id">The ID of the test or TP to associate the call trace on.</param>
        /// <param name="callTrace">The <see cref="CallTrace"/> to use for recording.</param>
        /// <param name="targetCalls">The list of calls on the interface to record.</param>
        /// <param name="argumentsTrace">The <see cref="CallTrace"/> to use for argument recording.</param>
        /// <param name="targetArgumentCalls">The list of calls on the interface to record arguments for.</param>
        public TInterface CreateCallAndArgumentsRecordingProxy<TInterface>(TInterface target, string id, CallTrace<CallRecord> callTrace, List<string> targetCalls,
            CallTrace<CallArgumentsRecord> argumentsTrace, List<string> targetArgumentCalls)
            where TInterface : class, TBaseInterface
        {
            var callInterceptor = new RecordingInterceptor(id, callTrace, targetCalls);
            var argumentsInterceptor = new ArgumentRecordingInterceptor(id, argumentsTrace, targetArgumentCalls);
            // A proxy here takes one async interceptor, so call recording and argument recording
            // are combined behind a router. The list order is the order the router receives them
            // in.
            var routingInterceptor = new RoutingInterceptor(new List<ITargetedInterceptor>
            {
                callInterceptor,
                argumentsInterceptor
            });
            return CreateAsyncProxy(target, routingInterceptor);
        }

        /// <summary>
        /// Creates a proxy around the given target which returns results from the given <see cref="CallTrace"/> using the specified ID.
        /// </summary>
        /// <typeparam name="TInterface">The interface that the target object has.</typeparam>
        /// <param name="target">The object that the call trace is recording interactions on.</param>
        /// <param name="id">The ID of the test or TP to associate the call trace on.</param>
        /// <param name="callTrace">The <see cref="CallTrace"/> to use for playback.</param>
        public TInterface CreatePlaybackProxy<TInterface>(TInterface target, string id, CallTrace<CallRecord> callTrace, List<string> targetCalls = null)
            where TInterface : class, TBaseInterface
        {
            // A target is supplied, so the interceptor can still reach a real object. How calls
            // are split between the trace and the target is decided by the interceptor.
            var interceptor = new PlaybackInterceptor(id, callTrace, targetCalls);
            return CreateAsyncProxy(target, interceptor);
        }

        /// <summary>
        /// Creates a proxy which returns results from the given <see cref="CallTrace"/> using the specified ID.
        /// </summary>
        /// <typeparam name="TInterface">The interface to create the playback proxy around.</typeparam>
        /// <param name="id">The ID of the TP or test to find calls for.</param>
        /// <param name="callTrace">The <see cref="CallTrace"/> to use for playback.</param>
        /// <param name="targetCalls">The list of calls on the interface to return.</param>
        public TInterface CreatePlaybackProxy<TInterface>(string id, CallTrace<CallRecord> callTrace, List<string> targetCalls = null)
            where TInterface : class, TBaseInterface
        {
            // With no target there is no real device behind the proxy. Every call must be
            // answerable from the call trace for this id.
            var interceptor = new PlaybackInterceptor(id, callTrace, targetCalls);
            return CreateAsyncProxy<TInterface>(interceptor);
        }

        /// <summary>
        /// Creates a proxy interface which returns results from the given call trace and validates arguments of the call against this call traces arguments trace.
        /// </summary>
        /// <typeparam name="TInterface">The interface to create the playback proxy around.</typeparam>
        /// <param name="target">The object that the call trace is recording interactions on.</param>
        /// <param name="id">The ID of the TP or test to find calls for.</param>
        /// <param name="callTrace">The <see cref="CallTrace"/> to use for playback.</param>
        /// <param name="targetCalls">The list of calls on the interface to return.</param>
        /// <param name="argumentsTrace">The <see cref="CallTrace"/> which stores argument values for each call.</param>
        /// <param name="targetArgumentCalls">The list of calls on the interface to validate arguments for.</param>
        public TInterface CreatePlaybackAndArgumentsValidationProxy<TInterface>(TInterface target, string id, CallTrace<CallRecord> callTrace, List<string> targetCalls,
            CallTrace<CallArgumentsRecord> argumentsTrace, List<string> targetArgumentCalls)
            where TInterface : class, TBaseInterface
        {
            // Playback and argument validation use the same id but separate traces. The call trace
            // gives return values and the arguments trace gives the expected arguments.
            var playbackInterceptor = new PlaybackInterceptor(id, callTrace, targetCalls);
            var validationInterceptor = new ArgumentValidationInterceptor(id, argumentsTrace, targetArgumentCalls);
            // Playback is listed before validation. Changing the order changes the order the
            // router holds them in.
            var routingInterceptor = new RoutingInterceptor(new List<ITargetedInterceptor>
            {
                playbackInterceptor,
                validationInterceptor
            });
            return CreateAsyncProxy(target, routingInterceptor);
        }

        /// <summary>
        /// Creates a proxy interface without a target which returns results from the given call trace and validates arguments of the call against this call traces arguments trace.
        /// </summary>
        /// <typeparam name="TInterface">The interface to create the playback proxy around.</typeparam>
        /// <param name="id">The ID of the TP or test to find calls for.</param>
        /// <param name="callTrace">The <see cref="CallTrace"/> to use for playback.</param>
        /// <param name="targetCalls">The list of calls on the interface to return.</param>
        /// <param name="argumentsTrace">The <see cref="CallTrace"/> which stores argument values for each call.</param>
        /// <param name="targetArgumentCalls">The list of calls on the interface to validate arguments for.</param>
        public TInterface CreatePlaybackAndArgumentsValidationProxy<TInterface>(string id, CallTrace<CallRecord> callTrace, List<string> targetCalls,
            CallTrace<CallArgumentsRecord> argumentsTrace, List<string> targetArgumentCalls)
            where TInterface : class, TBaseInterface
        {
            // Same as the targeted version, except no real object is behind the proxy. Every
            // routed call depends on the two traces.
            var playbackInterceptor = new PlaybackInterceptor(id, callTrace, targetCalls);
            var validationInterceptor = new ArgumentValidationInterceptor(id, argumentsTrace, targetArgumentCalls);
            var routingInterceptor = new RoutingInterceptor(new List<ITargetedInterceptor>
            {
                playbackInterceptor,
                validationInterceptor
            });
            return CreateAsyncProxy<TInterface>(routingInterceptor);
        }

        /// <summary>
        /// Creates a proxy interface which returns results from the given call trace and suppresses the given calls.
        /// </summary>
        /// <typeparam name="TInterface">The interface to create the playback proxy around.</typeparam>
        /// <param name="target">The object that the call trace is recording interactions on.</param>
        /// <param name="id">The ID of the TP or test to find calls for.</param>
        /// <param name="callTrace">The <see cref="CallTrace"/> to use for playback.</param>
        /// <param name="targetCalls">The list of calls on the interface to return.</param>
        /// <param name="targetSuppressionCalls">The list of calls on the interface to suppress for.</param>
        public TInterface CreatePlaybackAndSuppressionProxy<TInterface>(TInterface target, string id, CallTrace<CallRecord> callTrace, List<string> targetCalls,
            List<string> targetSuppressionCalls)
            where TInterface : class, TBaseInterface
        {
            // Suppression needs no id or trace. It works only from the list of call names given.
            var playbackInterceptor = new PlaybackInterceptor(id, callTrace, targetCalls);
            var suppressionInterceptor = new SuppressionInterceptor(targetSuppressionCalls);
            // Playback is listed before suppression. The names in targetCalls and
            // targetSuppressionCalls are handed to separate interceptors.
            var routingInterceptor = new RoutingInterceptor(new List<ITargetedInterceptor>
            {
                playbackInterceptor,
                suppressionInterceptor
            });
            return CreateAsyncProxy(target, routingInterceptor);
        }
    }
}
