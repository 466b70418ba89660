namespace Cybevel.TestPlanAutomation.Peripherals
{
    /// <summary>
    /// Implementation of <see cref="IExporter" />, for use with XFP and XNS.
    /// </summary>
    public class XNSExporter : IExporter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="XNSExporter"/> class.
        /// </summary>
        /// <param name="name">The name of this peripheral.</param>
        /// <param name="path">The destination folder that the exporter should use.</param>
        public XNSExporter(string name, string path)
        {
            // Both values are stored as given, with no null or path check. The setters are
            // private, so an exporter stays fixed after construction.
            Name = name;
            Path = path;
        }

        /// <summary>
        /// Gets the name of this peripheral.
        /// </summary>
        /// <value>The name of this peripheral.</value>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the destination folder that the exporter should use.
        /// </summary>
        /// <value>The destination folder that the exporter should use.</value>
        public string Path { get; private set; }
    }
}
