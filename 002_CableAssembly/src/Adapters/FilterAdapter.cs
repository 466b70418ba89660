using Cybevel.TestPlanAutomation.TestPlans;
using System.Windows.Data;

namespace CableAssembly.Adapters
{
    /// <summary>
    /// Wraps the <see cref="FilterEventArgs"/> of a test plan list, so view models can filter test plans without WPF types.
    /// </summary>
    internal class FilterAdapter
    {
        private readonly FilterEventArgs args;

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterAdapter"/> class.
        /// </summary>
        /// <param name="args">The filter event arguments.</param>
        public FilterAdapter(FilterEventArgs args)
        {
            this.args = args;
        }

        /// <summary>
        /// Gets the test plan being filtered.
        /// </summary>
        public TestPlanRecord TestPlan => (TestPlanRecord)args.Item;

        /// <summary>
        /// Sets whether the test plan is filtered out of the list.
        /// </summary>
        /// <param name="isFilteredOut">True to hide the test plan, false to show it.</param>
        public void SetFilterTestPlanResult(bool isFilteredOut)
        {
            args.Accepted = !isFilteredOut;
        }
    }
}
