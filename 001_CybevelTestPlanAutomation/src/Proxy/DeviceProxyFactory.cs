/*
 * Wraps a ProxyFactory<IDevice> so callers get playback or recording proxies for IRLM, IPTM, IRDP
 * and IRDSP devices through one generic method per mode. Playback chooses the interface from an
 * ETraceDeviceType value, because there is no target object to inspect. Recording chooses it from
 * the runtime type of the target. Both paths cast the proxy back to TInterface, and any other
 * device type raises NotSupportedException.
 */
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.TestPlanAutomation.Trace;
using Cybevel.Core.Proxy;
using System;
using System.Collections.Generic;

namespace Cybevel.TestPlanAutomation.Proxy
{
    internal class DeviceProxyFactory
    {
        private readonly ProxyFactory<IDevice> factory;

        public DeviceProxyFactory(ProxyFactory<IDevice> factory)
        {
            this.factory = factory;
        }

        /// <summary>
        /// The proxy is built for the interface the enum names, so asking for IRDP with
        /// ETraceDeviceType.PTM builds an IPTM proxy, and the cast throws InvalidCastException
        /// unless that proxy also implements IRDP.
        /// </summary>
        public TInterface CreateDevicePlaybackProxy<TInterface>(ETraceDeviceType traceDeviceType, string id, CallTrace<CallRecord> callTrace, List<string> targetCalls = null)
            where TInterface : class, IDevice
        {
            switch (traceDeviceType)
            {
                case ETraceDeviceType.RLM:
                    return (TInterface)factory.CreatePlaybackProxy<IRLM>(id, callTrace, targetCalls);
                case ETraceDeviceType.PTM:
                    return (TInterface)factory.CreatePlaybackProxy<IPTM>(id, callTrace, targetCalls);
                case ETraceDeviceType.RDP:
                    return (TInterface)factory.CreatePlaybackProxy<IRDP>(id, callTrace, targetCalls);
                case ETraceDeviceType.RDSP:
                    return (TInterface)factory.CreatePlaybackProxy<IRDSP>(id, callTrace, targetCalls);
                default:
                    throw new NotSupportedException($"The trace device type '{traceDeviceType}' is not supported for device playback proxies.");
            }
        }

        public TInterface CreateDeviceRecordingProxy<TInterface>(TInterface target, string id, CallTrace<CallRecord> callTrace, List<string> targetCalls = null)
            where TInterface : class, IDevice
        {
            // Cases are tested in order, so a target that implements several of these interfaces
            // takes the first match. A null target falls to default, where target.GetType() throws
            // NullReferenceException.
            switch (target)
            {
                case IRDSP rdsp:
                    return (TInterface)factory.CreateRecordingProxy(rdsp, id, callTrace, targetCalls);
                case IRDP rdp:
                    return (TInterface)factory.CreateRecordingProxy(rdp, id, callTrace, targetCalls);
                case IPTM ptm:
                    return (TInterface)factory.CreateRecordingProxy(ptm, id, callTrace, targetCalls);
                case IRLM rlm:
                    return (TInterface)factory.CreateRecordingProxy(rlm, id, callTrace, targetCalls);
                default:
                    throw new NotSupportedException($"The target device type '{target.GetType().Name}' is not supported for device recording proxies.");
            }
        }
    }
}
