namespace Cybevel.TestPlanAutomation.Peripherals
{
    /// <summary>
    /// Interface for peripheral device properties.
    /// </summary>
    public interface IPeripheral
    {
        #region Properties

        /// <summary>
        /// Peripheral device name.
        /// </summary>
        public string Name { get; }

        #endregion
    }
}
