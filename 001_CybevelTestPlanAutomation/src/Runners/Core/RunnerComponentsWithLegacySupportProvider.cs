/*
 * Same provider, but the base runner core must have legacy support, and the current core is
 * exposed as that type.
 */
using Castle.DynamicProxy;
using Cybevel.TestPlanAutomation.Servers;

namespace Cybevel.TestPlanAutomation.Runners.Core
{
    internal class RunnerComponentsWithLegacySupportProvider : RunnerComponentsProvider, IRunnerComponentsWithLegacySupportProvider
    {
        public RunnerComponentsWithLegacySupportProvider(IRunnerCoreWithLegacySupport baseRunnerCore, IInternalXNS baseXNS, IActionBufferProvider actionBufferProvider) : base(baseRunnerCore, baseXNS, actionBufferProvider)
        {
        }
        /// <summary>
        /// The cast holds for a replacement too, since SetRunnerCore requires it to implement every
        /// interface of the base's type, IRunnerCoreWithLegacySupport included.
        /// </summary>
        public IRunnerCoreWithLegacySupport CurrentRunnerCoreWithLegacySupport => (IRunnerCoreWithLegacySupport)CurrentRunnerCore;
    }
}
