using System.Threading.Tasks;

using Cybevel.Core.ViewModel;
using Cybevel.TestPlanAutomation.TestPlans.Results;

namespace CableAssembly.ViewModels
{
    /// <summary>
    /// The view model of the test shown on the run test page, picked by the test block type.
    /// </summary>
    public interface IRunTestViewModel : IViewModel
    {
        /// <summary>
        /// Gets the measurement mode the test starts in.
        /// </summary>
        EMeasurementMode MeasurementMode { get; }

        /// <summary>
        /// Gets a value indicating whether the user must enter the DUT length before the test starts.
        /// </summary>
        bool RequiresUserInputLength { get; }

        /// <summary>
        /// Clears the results shown.
        /// </summary>
        void ClearResults();

        /// <summary>
        /// Prepares the test to start.
        /// </summary>
        Task PrepareTestStartAsync();
    }
}
