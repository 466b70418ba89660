namespace CableAssembly.ViewModels
{
    /// <summary>
    /// Which panel the measurement run view shows.
    /// </summary>
    internal enum ETestDisplayState
    {
        /// <summary>
        /// The reference being taken.
        /// </summary>
        Reference,

        /// <summary>
        /// The measurement of the DUT.
        /// </summary>
        Measurement,

        /// <summary>
        /// The summary of the finished test.
        /// </summary>
        Summary,

        /// <summary>
        /// The label to print.
        /// </summary>
        PrintLabel,

        /// <summary>
        /// The label exported to the first export location.
        /// </summary>
        ExportLabel,

        /// <summary>
        /// The label exported to the second export location.
        /// </summary>
        SecondExportLabel
    }
}
