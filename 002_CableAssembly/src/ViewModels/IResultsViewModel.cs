namespace CableAssembly.ViewModels
{
    /// <summary>
    /// The results table of a test.
    /// </summary>
    internal interface IResultsViewModel : IActivateableTestViewModel
    {
        /// <summary>
        /// Clears the results.
        /// </summary>
        void ClearResults();
    }
}
