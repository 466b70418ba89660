namespace Cybevel.TestPlanAutomation.Peripherals
{
    /// <summary>
    /// Interface for exporter device properties.
    /// </summary>
    public interface IExporter : IPeripheral
    {
        #region Properties

        /// <summary>
        /// Path where the exporter is located at.
        /// </summary>
        public string Path { get; }

        #endregion
    }
}
