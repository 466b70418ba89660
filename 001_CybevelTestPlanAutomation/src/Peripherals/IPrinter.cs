namespace Cybevel.TestPlanAutomation.Peripherals
{
    /// <summary>
    /// Interface for printer device properties.
    /// </summary>
    public interface IPrinter : IPeripheral
    {
        #region Properties

        /// <summary>
        /// Printer IP Address.
        /// </summary>
        public string Address { get; }

        #endregion
    }
}
