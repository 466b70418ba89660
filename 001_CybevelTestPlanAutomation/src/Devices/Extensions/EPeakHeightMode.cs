namespace Cybevel.TestPlanAutomation.Devices.Extensions
{


    /// <summary>
    /// Represents the radial source peak height mode.
    /// </summary>
    internal enum EPeakHeightMode
    {
        /// <summary>
        /// The height based on the imported measured image.
        /// </summary>
        Measured,

        /// <summary>
        /// The height ideally measured.
        /// </summary>
        Internal,
    }
}
