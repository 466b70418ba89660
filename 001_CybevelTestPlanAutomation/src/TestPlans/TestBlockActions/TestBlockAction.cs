using Cybevel.Core.Attributes;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.TestPlans.TestBlockActions
{
    /// <summary>
    /// A test block action.
    /// </summary>
    [JsonDisallowUnmapped]
    public class TestBlockAction : ITestBlockAction
    {
        /// <summary>
        /// Test block action initializer.
        /// </summary>
        /// <param name="action">Test block action type.</param>
        public TestBlockAction(ETestBlockAction action)
        {
            // Generic action for types with no extra data; any enum value is accepted.
            Action = action;
        }

        /// <summary>
        /// Test block action type.
        /// </summary>
        public ETestBlockAction Action { get; private set; }
    }
}
