using Cybevel.Core.Attributes;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.TestPlans.TestBlockActions
{
    /// <summary>
    /// A retry polarity cable test block action.
    /// </summary>
    public class RetryPolarityAction : ITestBlockAction
    {
        /// <summary>
        /// Retry polarity test block action initializer.
        /// </summary>
        /// <param name="polarityCableIndex">Polarity test cable index for retesting.</param>
        public RetryPolarityAction(int polarityCableIndex)
        {
            // The index is not range-checked here; the consumer must validate it.
            PolarityCableIndex = polarityCableIndex;
        }

        /// <summary>
        /// Retry polarity cable test block action type.
        /// </summary>
        [JsonIgnore]
        public ETestBlockAction Action => ETestBlockAction.RetryPolarity;

        /// <summary>
        /// Polarity test cable index for retesting.
        /// </summary>
        [Cybevel.Core.Attributes.JsonRequired]
        public int PolarityCableIndex { get; private set; }
    }
}
