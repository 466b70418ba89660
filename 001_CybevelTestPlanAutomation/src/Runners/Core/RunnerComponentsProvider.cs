/*
 * Holds the runner core, action buffer and XNS object currently in use, each starting as a base
 * instance from construction. Each can be replaced once per Reset, only while its base is current,
 * and only by an object whose runtime type implements every interface of the base's runtime type.
 * The buffer is kept in an IActionBufferProvider, which applies the same rules to it. Reset
 * restores both the core and XNS bases here and the buffer provider's base.
 */
using Castle.Core;
using Castle.DynamicProxy;
using Cybevel.TestPlanAutomation.Proxy;
using Cybevel.TestPlanAutomation.Runners.Core;
using Cybevel.TestPlanAutomation.Servers;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using System;
using System.Linq;

namespace Cybevel.TestPlanAutomation.Runners.Core
{
    internal class RunnerComponentsProvider : IRunnerComponentsProvider
    {
        private readonly IRunnerCore baseRunnerCore;
        private IRunnerCore runnerCore;

        private readonly IActionBufferProvider actionBufferProvider;
        
        private readonly IInternalXNS baseXNS;
        private IInternalXNS xns;
        
        public RunnerComponentsProvider(IRunnerCore baseRunnerCore, IInternalXNS baseXNS, IActionBufferProvider actionBufferProvider)
        {
            this.baseRunnerCore = baseRunnerCore;
            this.baseXNS = baseXNS;
            this.actionBufferProvider = actionBufferProvider;
            
            // Sets the current fields from the bases, so the Current properties return the bases
            // before any Set call.
            Reset();
        }
        
        public IRunnerCore CurrentRunnerCore => runnerCore;
        
        /// <summary>
        /// No field of its own: the value is read from the shared buffer provider, so a buffer set
        /// or reset through that provider elsewhere shows here too.
        /// </summary>
        public IActionBuffer CurrentActionBuffer => actionBufferProvider.CurrentActionBuffer;
        
        public IInternalXNS CurrentXNS => xns;

        public void SetRunnerCore(IRunnerCore runnerCore)
        {
            if (this.runnerCore != baseRunnerCore)
            {
                throw new InvalidOperationException("Runner core can only be changed when it is the base runner core.");
            }
            
            // The check uses runtime types, so it compares the full interface sets of the concrete
            // classes, not just IRunnerCore.
            ThrowExceptionIfInterfacesDoNotMatchBaseInterfaces(baseRunnerCore.GetType(), runnerCore.GetType());
            
            this.runnerCore = runnerCore;
        }

        public void SetActionBuffer(IActionBuffer actionBuffer)
        {
            actionBufferProvider.SetActionBuffer(actionBuffer);
        }

        public void SetXNS(IInternalXNS xns)
        {
            if (this.xns != baseXNS)
            {
                throw new InvalidOperationException("XNS can only be changed when it is the base XNS.");
            }
            
            // Same rule as for the runner core: the replacement may not be set twice without a
            // Reset and must not lack any base interface.
            ThrowExceptionIfInterfacesDoNotMatchBaseInterfaces(baseXNS.GetType(), xns.GetType());
            
            this.xns = xns;
        }

        public void Reset()
        {
            runnerCore = baseRunnerCore;
            xns = baseXNS;
            
            actionBufferProvider.Reset();
        }

        /// <summary>
        /// The candidate may implement more interfaces than the base, but not fewer.
        /// </summary>
        public void ThrowExceptionIfInterfacesDoNotMatchBaseInterfaces(Type baseType, Type typeToCheck)
        {
            var baseInterfaces = baseType.GetInterfaces();
            var componentInterfaces = typeToCheck.GetInterfaces();
            if (baseInterfaces.Except(componentInterfaces).Any())
            {
                throw new InvalidOperationException("Cannot set component to a target that does not implement the interfaces of the base interface.");
            }
        }
    }
}
