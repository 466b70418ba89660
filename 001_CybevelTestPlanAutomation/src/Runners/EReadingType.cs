namespace Cybevel.TestPlanAutomation.Runners
{
    /// <summary>
    /// Defines options for specifying reading type.
    /// </summary>
    public enum EReadingType
    {
        /// <summary>
        /// Kind of reading a runner takes, either insertion loss or return loss.
        /// </summary>
        IL,
        RL,
    }
}
