namespace Cybevel.TestPlanAutomation.Results
{
    /// <summary>
    /// Defines options for specifying measurement type.
    /// </summary>
    public enum EResultMeasurementType
    {
        #region Properties

        /// <summary>
        /// Kind of measurement a stored result holds; totals and length sit beside the per-reading
        /// IL and RL values.
        /// </summary>
        RL,
        IL,
        RLtotal,
        ILtotal,
        Length,

        #endregion
    }
}
