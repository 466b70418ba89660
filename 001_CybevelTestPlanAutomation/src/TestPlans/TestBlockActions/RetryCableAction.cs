using Cybevel.Core.Attributes;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.TestPlans.TestBlockActions
{
    /// <summary>
    /// A retry cable test block action.
    /// </summary>
    public class RetryCableAction : ITestBlockAction
    {
        /// <summary>
        /// Retry cable test block action initializer.
        /// </summary>
        /// <param name="cableIndex">Cable index for testing.</param>
        public RetryCableAction(int cableIndex)
        {
            // The index is not range-checked here; the consumer must validate it.
            CableIndex = cableIndex;
        }

        /// <summary>
        /// Retry cable test block action type.
        /// </summary>
        [JsonIgnore]
        public ETestBlockAction Action => ETestBlockAction.RetryCable;

        /// <summary>
        /// Cable index for testing.
        /// </summary>
        [Cybevel.Core.Attributes.JsonRequired]
        public int CableIndex { get; private set; }
    }
}
