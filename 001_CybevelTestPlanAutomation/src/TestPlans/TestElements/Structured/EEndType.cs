namespace Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured
{
    /// <summary>
    /// Type of the end of the cable.
    /// </summary>
    public enum EEndType
    {
        /// <summary>
        /// Which end of the cable is tested: A, B, or both ends as Dual.
        /// </summary>
        A,
        B,
        Dual
    }
}
