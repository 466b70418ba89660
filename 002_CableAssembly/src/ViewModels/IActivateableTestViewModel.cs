using System.Threading.Tasks;

using Cybevel.TestPlanAutomation.TestPlans;

namespace CableAssembly.ViewModels
{
    /// <summary>
    /// A view model of a test that is activated for a test block and inactivated when it is no longer shown.
    /// </summary>
    internal interface IActivateableTestViewModel
    {
        /// <summary>
        /// Activates the view model for the test block.
        /// </summary>
        /// <param name="testBlock">The test block.</param>
        Task ActivateAsync(TestBlock testBlock);

        /// <summary>
        /// Inactivates the view model.
        /// </summary>
        Task InactivateAsync();
    }
}
