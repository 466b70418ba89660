using Cybevel.TestPlanAutomation.Servers;

namespace Cybevel.TestPlanAutomation.Runners.Core
{
    /// <summary>
    /// Holds the runner core, action buffer and XNS a runner uses now. Each can be replaced by its
    /// setter, and Reset puts all of them back to the initial state together.
    /// </summary>
    internal interface IRunnerComponentsProvider
    {
        #region Properties

        /// <summary>
        /// Gets the current runner core.
        /// </summary>
        IRunnerCore CurrentRunnerCore { get; }

        /// <summary>
        /// Gets the current actions buffer.
        /// </summary>
        IActionBuffer CurrentActionBuffer { get; }

        /// <summary>
        /// Gets the current XNS.
        /// </summary>
        IInternalXNS CurrentXNS { get; }
        #endregion

        #region Methods

        /// <summary>
        /// Sets the runner core.
        /// </summary>
        public void SetRunnerCore(IRunnerCore runnerCore);

        /// <summary>
        /// Sets the action buffer.
        /// </summary>
        public void SetActionBuffer(IActionBuffer actionBuffer);

        /// <summary>
        /// Sets the XNS.
        /// </summary>
        public void SetXNS(IInternalXNS xns);

        /// <summary>
        /// Resets the components.
        /// </summary>
        public void Reset();
        #endregion
    }
}
