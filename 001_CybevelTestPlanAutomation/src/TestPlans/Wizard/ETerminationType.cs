namespace Cybevel.TestPlanAutomation.TestPlans.Wizard
{
    /// <summary>
    /// Defines options for specifying termination type.
    /// </summary>
    public enum ETerminationType
    {
        #region Termination Types

        /// <summary>
        /// Termination is not specified.
        /// </summary>
        NotSpecified,

        /// <summary>
        /// Termination is flat.
        /// </summary>
        Flat,

        /// <summary>
        /// Termination is angled.
        /// </summary>
        Angled,

        /// <summary>
        /// Termination is bare fiber.
        /// </summary>
        BareFiber

        #endregion
    }
}
