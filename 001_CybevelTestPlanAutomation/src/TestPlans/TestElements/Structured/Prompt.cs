namespace Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured
{
    /// <summary>
    /// A prompt.
    /// </summary>
    public class Prompt
    {
        /// <summary>
        /// Prompt initializer with configured text.
        /// </summary>
        /// <param name="text">Prompt text.</param>
        public Prompt(string text)
        {
            // Text is stored as given; null is accepted.
            Text = text;
        }

        /// <summary>
        /// Prompt text.
        /// </summary>
        public string Text { get; private set; }
    }
}
