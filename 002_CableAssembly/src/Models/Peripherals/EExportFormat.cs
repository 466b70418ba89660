namespace CableAssembly.Models.Peripherals
{
    /// <summary>
    /// File format of an export written by <see cref="LocalExporter"/>.
    /// </summary>
    internal enum EExportFormat
    {
        /// <summary>
        /// A PDF document (.pdf).
        /// </summary>
        PDF,

        /// <summary>
        /// An Excel workbook (.xlsx).
        /// </summary>
        Excel
    }
}
