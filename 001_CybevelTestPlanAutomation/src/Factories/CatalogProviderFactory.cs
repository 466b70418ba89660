using Cybevel.Core.Globalization;
using Cybevel.Core.Localization;

namespace Cybevel.TestPlanAutomation.Factories
{
    internal class CatalogProviderFactory
    {
        /// <summary>
        /// Localization domain shared by every catalog this factory creates.
        /// </summary>
        private readonly string domain = "Cybevel.TestPlanAutomation";

        /// <summary>
        /// Uses a new CultureService when the caller supplies none.
        /// </summary>
        public CatalogProvider CreateCatalogProvider()
        {
            return new CatalogProvider(domain, new CultureService());
        }

        public CatalogProvider CreateCatalogProvider(ICultureService cultureService)
        {
            return new CatalogProvider(domain, cultureService);
        }
    }
}
