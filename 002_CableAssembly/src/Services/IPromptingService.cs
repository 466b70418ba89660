using System.Threading.Tasks;

using CableAssembly.ViewModels;

namespace CableAssembly.Services
{
    /// <summary>
    /// Asks the operator questions during a test.
    /// </summary>
    internal interface IPromptingService
    {
        /// <summary>
        /// Asks whether to test the polarity of a cable again.
        /// </summary>
        /// <param name="polarityCableResult">The polarity result of the cable.</param>
        /// <param name="startText">The text of the button that starts the test.</param>
        /// <returns>True to test again, false if the user cancels.</returns>
        Task<bool> DisplayRetryPolarityCablePromptAndGetResponseAsync(PolarityCableResultViewModel polarityCableResult, string startText);
    }
}
