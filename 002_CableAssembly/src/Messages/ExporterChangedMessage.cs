using Cybevel.TestPlanAutomation.Peripherals;
using CableAssembly.ViewModels;

namespace CableAssembly.Messages
{
    /// <summary>
    /// This message is sent when the exporter changes.
    /// </summary>
    /// <param name="newExporter">The new exporter.</param>
    /// <param name="exporter">The exporter source.</param>
    internal class ExporterChangedMessage
    {
        /// <summary>
        /// Carries both the instance and its EExporter kind, so receivers can tell which exporter
        /// changed without inspecting the instance.
        /// </summary>
        public ExporterChangedMessage(IExporter newExporter, EExporter exporter)
        {
            NewExporter = newExporter;
            Exporter = exporter;
        }

        /// <summary>
        /// Gets the new exporter.
        /// </summary>
        public IExporter NewExporter { get; private set; }

        /// <summary>
        /// Gets the source of the exporter changed message.
        /// </summary>
        public EExporter Exporter { get; private set; }
    }
}
