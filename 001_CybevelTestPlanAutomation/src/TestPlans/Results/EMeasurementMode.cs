namespace Cybevel.TestPlanAutomation.TestPlans.Results
{
    /// <summary>
    /// Tells whether a reading comes from a measurement or from the reference taken before
    /// measuring.
    /// </summary>
    public enum EMeasurementMode
    {
        #region Options

        /// <summary>
        /// The measurement result is from a measurement.
        /// </summary>
        Measurement,

        /// <summary>
        /// The measurement result is from a reference.
        /// </summary>
        Reference,
        /// <summary>
        /// A polarity-only run; the runners only run in Measurement or Reference mode.
        /// </summary>
        PolarityOnly

        #endregion
    }
}
