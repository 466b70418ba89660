using Cybevel.Core.Attributes;

namespace Cybevel.TestPlanAutomation.TestPlans.TestBlockActions
{
    /// <summary>
    /// A change fiber test block action.
    /// </summary>
    public class ChangeFiberAction : ITestBlockAction
    {
        /// <summary>
        /// Change fiber test block action initializer.
        /// </summary>
        /// <param name="fiber">New fiber to test.</param>
        public ChangeFiberAction(string fiber)
        {
            // Fiber is stored as given, without checking it against any cable.
            Fiber = fiber;
        }

        /// <summary>
        /// Change fiber test block action type.
        /// </summary>
        public ETestBlockAction Action => ETestBlockAction.ChangeFiber;

        /// <summary>
        /// New fiber to test.
        /// </summary>
        [JsonRequired]
        public string Fiber { get; private set; }
    }
}
