namespace Cybevel.TestPlanAutomation.Trace
{
    /// <summary>
    /// Defines options for specifying the device type for tracing purposes.
    /// </summary>
    public enum ETraceDeviceType
    {
        #region Properties

        /// <summary>
        /// Device type written to trace output, one value per instrument kind.
        /// </summary>
        RLM,
        PTM,
        RDP,
        RDSP,

        #endregion
    }
}
