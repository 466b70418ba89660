namespace CableAssembly.ViewModels.Test_State
{
    /// <summary>
    /// A <see cref="ITestStateViewModel"/> that also shows whether real time is active.
    /// </summary>
    internal interface ITestStateViewModelWithRealTime : ITestStateViewModel
    {
        /// <summary>
        /// Gets or sets a value indicating whether real time is active.
        /// </summary>
        bool RealTimeIsActive { get; set; }
    }
}
