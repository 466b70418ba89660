namespace Cybevel.TestPlanAutomation.TestPlans.Wizard
{
    /// <summary>
    /// Defines options for specifying MTJ mode.
    /// </summary>
    /// <remarks>
    /// There are preset modes corresponding to different MTJ setups such as the selected MTJ port.
    /// For more details, refer to the MTJ user's and setup manual for the way to choose the port and more configuration.
    /// </remarks>
    public enum EMTJMode
    {
        #region Modes

        /// <summary>
        /// Extra MTJ unit is not used in a measurement.
        /// Returns an error if the reference IL is smaller than the threshold defined in the actions INI file.
        /// </summary>
        Measure,

        /// <summary>
        /// Extra MTJ unit is used in a measurement and the IL is calculated automatically.
        /// </summary>
        Manual,

        /// <summary>
        /// Extra MTJ unit is used in a measurement and the IL is calculated using a reference IL threshold.
        /// </summary>
        /// <remarks>
        /// In this mode, the actual threshold used by a test block runner is written as 0.01 * referenceILThreshold.
        /// For example, the actual threshold will be 0.05dB when referenceILThreshold is 5dB.
        /// </remarks>
        Auto,

        /// <summary>
        /// Extra MTJ unit is used in a measurement and the IL is calculated manually by using a user input length.
        /// </summary>
        UserInput
        #endregion
    }
}
