namespace Cybevel.TestPlanAutomation.TestPlans
{
    /// <summary>
    /// Defines options for specifying test block type.
    /// </summary>
    public enum ETestBlockType
    {
        #region Properties

        /// <summary>
        /// Kind of test block: IL and RL readings, polarity, or both in one block.
        /// </summary>
        ILRL,
        Polarity,
        PolarityAndILRL,
        /// <summary>
        /// Inspection block; the library has no inspection runner and does not read this type
        /// from a test plan.
        /// </summary>
        Inspection,

        #endregion
    }
}
