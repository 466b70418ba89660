 namespace Cybevel.TestPlanAutomation.Peripherals
{
    /// <summary>
    /// Defines options for specifying the peripheral type ID.
    /// </summary>
    internal enum EPeripheralTypeID
    {
        #region Options

        /// <summary>
        /// The peripheral is for a printer device.
        /// </summary>
        Printer = 7,

        /// <summary>
        /// The peripheral is for an exporter device.
        /// </summary>
        Exporter = 8

        #endregion
    }
}
