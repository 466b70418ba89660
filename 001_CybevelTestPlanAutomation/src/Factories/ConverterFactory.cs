/*
 * Builds TestBlockActionToStringConverter instances that all share one catalog provider, created
 * at construction for the Cybevel.TestPlanAutomation domain. That provider is tied either to a new
 * CultureService or to the culture service passed in, so the converted text follows that culture.
 */
using Cybevel.Core.Globalization;
using Cybevel.Core.Localization;
using Cybevel.TestPlanAutomation.Converters;

namespace Cybevel.TestPlanAutomation.Factories
{
    public class ConverterFactory
    {
        private readonly ICatalogProvider catalogProvider;

        public ConverterFactory()
        {
            var catalogProviderFactory = new CatalogProviderFactory();
            catalogProvider = catalogProviderFactory.CreateCatalogProvider();
        }

        public ConverterFactory(ICultureService cultureService)
        {
            var catalogProviderFactory = new CatalogProviderFactory();
            catalogProvider = catalogProviderFactory.CreateCatalogProvider(cultureService);
        }

        public TestBlockActionToStringConverter CreateTestBlockActionToStringConverter()
        {
            return new TestBlockActionToStringConverter(catalogProvider);
        }
    }
}
