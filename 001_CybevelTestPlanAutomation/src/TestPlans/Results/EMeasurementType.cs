namespace Cybevel.TestPlanAutomation.TestPlans.Results
{
    /// <summary>
    /// Kind of single reading. RLa and RLb are kept apart from RL and RLtotal; Length is a measured
    /// length, not a loss value.
    /// </summary>
    public enum EMeasurementType
    {
        #region Options

        /// <summary>
        /// IL (Insertion Loss).
        /// </summary>
        IL,

        /// <summary>
        /// RL (Return Loss).
        /// </summary>
        RL,

        /// <summary>
        /// RLa.
        /// </summary>
        RLa,

        /// <summary>
        /// RLb.
        /// </summary>
        RLb,

        /// <summary>
        /// Total RL.
        /// </summary>
        RLtotal,

        /// <summary>
        /// Measured cable length.
        /// </summary>
        Length,
        /// <summary>
        /// Cable length from a polarity test; the library does not measure it.
        /// </summary>
        PolarityLength

        #endregion
    }
}
