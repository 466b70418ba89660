namespace Cybevel.TestPlanAutomation.Runners.Components
{
    /// <summary>
    /// Defines the modes of prompting for DUT connection.
    /// </summary>
    internal enum EPromptMode
    {
        #region Modes

        /// <summary>
        /// Represents waiting for prompt according to optical presence.
        /// </summary>
        Normal,

        /// <summary>
        /// Represents skipping prompting.
        /// </summary>
        SkipPrompt,

        /// <summary>
        /// Represents forcing of prompting.
        /// </summary>
        ForcePrompt

        #endregion
    }
}
