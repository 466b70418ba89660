namespace Cybevel.TestPlanAutomation.Peripherals
{
    /// <summary>
    /// Implementation of <see cref="IPrinter" />, for use with XFP and XNS.
    /// </summary>
    public class XNSPrinter : IPrinter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="XNSPrinter"/> class.
        /// </summary>
        /// <param name="name">The name of this peripheral.</param>
        /// <param name="address">The destination folder that the printer should use.</param>
        public XNSPrinter(string name, string address)
        {
            // Both values are stored as given, with no null check. The setters are private, so a
            // printer stays fixed after construction.
            Name = name;
            Address = address;
        }

        /// <summary>
        /// Gets the destination folder that the printer should use.
        /// </summary>
        /// <value>The destination folder that the printer should use.</value>
        public string Address { get; private set; }

        /// <summary>
        /// Gets the name of this peripheral.
        /// </summary>
        /// <value>The name of this peripheral.</value>
        public string Name { get; private set; }
    }
}
