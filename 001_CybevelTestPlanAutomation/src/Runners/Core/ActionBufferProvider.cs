/*
 * Holds the action buffer currently in use, which starts as, and returns on Reset to, the base
 * buffer given at construction. SetActionBuffer accepts a replacement only while the base buffer
 * is current, so a second set without a Reset between them throws. It also requires the
 * replacement's runtime type to implement every interface of the base buffer's runtime type.
 */
using System;
using System.Linq;

namespace Cybevel.TestPlanAutomation.Runners.Core
{
    internal class ActionBufferProvider : IActionBufferProvider
    {
        private readonly IActionBuffer baseActionBuffer;
        private IActionBuffer actionBuffer;
        
        public ActionBufferProvider(IActionBuffer baseActionBuffer)
        {
            this.baseActionBuffer = baseActionBuffer;
            Reset();
        }

        public IActionBuffer CurrentActionBuffer => actionBuffer;

        public void SetActionBuffer(IActionBuffer actionBuffer)
        {
            if (this.actionBuffer != baseActionBuffer)
            {
                throw new InvalidOperationException("Action buffer can only be changed when it is the base action buffer.");
            }
            
            ThrowExceptionIfInterfacesDoNotMatchBaseInterfaces(baseActionBuffer.GetType(), actionBuffer.GetType());
            
            this.actionBuffer = actionBuffer;
        }

        public void Reset()
        {
            actionBuffer = baseActionBuffer;
        }

        public void ThrowExceptionIfInterfacesDoNotMatchBaseInterfaces(Type baseType, Type typeToCheck)
        {
            var baseActionBufferInterfaces = baseType.GetInterfaces();
            var actionBufferInterfaces = typeToCheck.GetInterfaces();
            // Except keeps the base interfaces that the candidate lacks, so extra interfaces on
            // the candidate pass and any missing one rejects it.
            if (baseActionBufferInterfaces.Except(actionBufferInterfaces).Any())
            {
                throw new InvalidOperationException("Cannot set action buffer to a target that does not implement the interfaces of the base action buffer.");
            }
        }
    }
}
