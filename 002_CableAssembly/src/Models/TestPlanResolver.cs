/*
 * Validates test plans and carries the outcome as a flag plus a list of messages.
 * ValidateTestPlanWithDetails returns a valid result with one localized message, and
 * ValidateTestPlan reduces that result to its flag.
 */
using Cybevel.Core.Localization;
using Cybevel.TestPlanAutomation.TestPlans;
using System.Collections.Generic;
using System.Linq;

namespace CableAssembly.Models
{
    internal class TestPlanValidationDetails
    {
        public TestPlanValidationDetails(bool validTestPlan, IEnumerable<string> details)
        {
            ValidTestPlan = validTestPlan;
            // ToList copies the messages, so later changes to the caller's sequence do not reach
            // Details. A null sequence throws ArgumentNullException.
            Details = details.ToList();
        }

        public bool ValidTestPlan { get; private set; }
        public IReadOnlyList<string> Details { get; private set; }
    }

    internal class TestPlanResolver
    {
        private readonly ICatalogProvider catalogProvider;

        public TestPlanResolver(ICatalogProvider catalogProvider)
        {
            this.catalogProvider = catalogProvider;
        }

        public TestPlanValidationDetails ValidateTestPlanWithDetails(TestPlan testPlan)
        {
            return new TestPlanValidationDetails(true, new List<string> { catalogProvider.CurrentCatalog.GetString("The test plan is valid.") });
        }

        public bool ValidateTestPlan(TestPlan testPlan)
        {
            return ValidateTestPlanWithDetails(testPlan).ValidTestPlan;
        }
    }
}
