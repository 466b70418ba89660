namespace CableAssembly.ViewModels.Test_State
{
    /// <summary>
    /// A view model whose test state flags are updated by <see cref="TestStateDelegate"/>.
    /// </summary>
    internal interface ITestStateViewModel
    {
        /// <summary>
        /// Gets or sets a value indicating whether a test is active.
        /// </summary>
        bool TestIsActive { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a test is running.
        /// </summary>
        bool TestIsRunning { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a test is finishing.
        /// </summary>
        bool TestIsFinishing { get; set; }
    }
}
