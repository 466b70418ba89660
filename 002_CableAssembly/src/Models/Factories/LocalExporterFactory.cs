using CableAssembly.Models.Peripherals;
using Cybevel.Core.Localization;

namespace CableAssembly.Models.Factories
{
    /// <summary>
    /// <see cref="LocalExporter"/> factory
    /// </summary>
    internal class LocalExporterFactory
    {
        /// <summary>
        /// The one catalog provider given at construction is shared by every exporter this factory
        /// creates. Callers only supply the export path.
        /// </summary>
        private readonly ICatalogProvider catalogProvider;

        /// <summary>
        /// <see cref="LocalExporterFactory"/> constructor.
        /// </summary>
        /// <param name="catalogProvider">Catalog provider</param>
        public LocalExporterFactory(ICatalogProvider catalogProvider)
        {
            this.catalogProvider = catalogProvider;
        }

        /// <summary>
        /// Creates a new <see cref="LocalExporter"/> instance.
        /// </summary>
        /// <param name="exportPath">Export directory path</param>
        /// <returns>New <see cref="LocalExporter"/> instance</returns>
        public LocalExporter CreateLocalExporter(string exportPath)
        {
            // Each call returns a new exporter; nothing is cached, so equal paths still give
            // separate instances.
            return new LocalExporter(exportPath, catalogProvider);
        }
    }
}
