/*
 * Creates XNS server objects, either real or device-simulated, from an IP address converted to its
 * text form. Both kinds share the catalog provider made once in the constructor from a new or a
 * supplied culture service.
 */
using Cybevel.Core.Globalization;
using Cybevel.Core.Localization;
using Cybevel.TestPlanAutomation.Servers;
using System.Net;

namespace Cybevel.TestPlanAutomation.Factories
{
    public class XNSFactory
    {
        private readonly ICatalogProvider catalogProvider;

        public XNSFactory()
        {
            var catalogProviderFactory = new CatalogProviderFactory();
            catalogProvider = catalogProviderFactory.CreateCatalogProvider();
        }

        public XNSFactory(ICultureService cultureService)
        {
            var catalogProviderFactory = new CatalogProviderFactory();
            catalogProvider = catalogProviderFactory.CreateCatalogProvider(cultureService);
        }

        public XNS CreateXNS(IPAddress address)
        {
            // IPAddress.ToString gives dotted notation for IPv4 and compressed notation for IPv6;
            // a null address throws NullReferenceException here.
            return new XNS(address.ToString(), catalogProvider);
        }

        public DeviceSimulatedXNS CreateDeviceSimulatedXNS(IPAddress address)
        {
            return new DeviceSimulatedXNS(address.ToString(), catalogProvider);
        }
    }
}
