/*
 * Creates MS12001Database objects from a server name, a database name and an authentication mode.
 * An optional SQL credential service, null by default, is passed through unchanged.
 */
using Cybevel.Core.Globalization;
using Cybevel.Core.Localization;
using Cybevel.TestPlanAutomation.Legacy;

namespace Cybevel.TestPlanAutomation.Factories
{
    public class MS12001DatabaseFactory
    {
        private readonly ICatalogProvider catalogProvider;

        public MS12001DatabaseFactory()
        {
            var catalogProviderFactory = new CatalogProviderFactory();
            catalogProvider = catalogProviderFactory.CreateCatalogProvider();
        }

        public MS12001DatabaseFactory(ICultureService cultureService)
        {
            var catalogProviderFactory = new CatalogProviderFactory();
            catalogProvider = catalogProviderFactory.CreateCatalogProvider(cultureService);
        }

        /// <summary>
        /// Each call builds a new MS12001Database; nothing is cached or shared between calls.
        /// </summary>
        public MS12001Database CreateXNS(string server, string database, EAuthenticationMode authenticationMode, ISqlCredentialService sqlCredentialService = null)
        {
            return new MS12001Database(server, database, authenticationMode, sqlCredentialService);
        }
    }
}
