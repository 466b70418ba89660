namespace Cybevel.TestPlanAutomation.Runners.Core
{
    /// <summary>
    /// Component provider that also gives the runner core with legacy database support.
    /// </summary>
    internal interface IRunnerComponentsWithLegacySupportProvider : IRunnerComponentsProvider
    {
        #region Properties

        /// <summary>
        /// Gets the current runner core with legacy support.
        /// </summary>
        IRunnerCoreWithLegacySupport CurrentRunnerCoreWithLegacySupport { get; }
        #endregion
    }
}
