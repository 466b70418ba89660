using Cybevel.Core.Globalization;
using Cybevel.Core.Localization;

namespace Cybevel.TestPlanAutomation.Factories
{
    public class CatalogProviderFactory
    {
        /// <summary>
        /// Localization domain shared by every catalog this factory creates.
        /// </summary>
        private readonly string domain = "Cybevel.TestPlanAutomation";

        /// <summary>
        /// Culture service the catalogs of a translation domain follow; null when none was supplied.
        /// </summary>
        private readonly ICultureService? applicationCultureService;

        /// <summary>
        /// The catalogs of a translation domain follow a new CultureService.
        /// </summary>
        public CatalogProviderFactory()
        {
        }

        /// <summary>
        /// A dependency injection container picks this constructor, so the catalogs of a
        /// translation domain follow the application's culture.
        /// </summary>
        public CatalogProviderFactory(ICultureService cultureService)
        {
            applicationCultureService = cultureService;
        }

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

        /// <summary>
        /// Catalog of the given translation domain (the application's own strings). It follows
        /// the culture service the factory was created with, or a new CultureService.
        /// </summary>
        public ICatalogProvider CreateCatalogProvider(string translationDomain)
        {
            return new CatalogProvider(translationDomain, applicationCultureService ?? new CultureService());
        }
    }
}
