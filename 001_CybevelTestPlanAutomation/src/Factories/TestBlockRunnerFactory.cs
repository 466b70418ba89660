/*
 * Creates test block runners for four setups (PTM, RLM, RLM with PTM, and RDSP), each working
 * against an IXNS server and an MS12001Database. Every plain runner receives the factory's single
 * catalog provider, built once in the constructor from a new or a supplied culture service. Each
 * WithTracingSupport method first builds the matching plain runner through its sibling method. It
 * then passes that runner, together with the factory's shared proxy generator, to the tracing
 * wrapper, so every traced runner contains a fresh plain runner.
 */
using Castle.DynamicProxy;
using Cybevel.Core.Globalization;
using Cybevel.Core.Localization;
using Cybevel.TestPlanAutomation.Legacy;
using Cybevel.TestPlanAutomation.Runners;
using Cybevel.TestPlanAutomation.Runners.Trace;
using Cybevel.TestPlanAutomation.Servers;

namespace Cybevel.TestPlanAutomation.Factories
{
    public class TestBlockRunnerFactory
    {
        private readonly ICatalogProvider catalogProvider;
        /// <summary>
        /// One Castle DynamicProxy generator per factory, reused by every tracing wrapper; the
        /// generator caches the proxy types it builds, so sharing it avoids rebuilding them.
        /// </summary>
        private readonly IProxyGenerator proxyGenerator;

        public TestBlockRunnerFactory()
        {
            var catalogProviderFactory = new CatalogProviderFactory();
            catalogProvider = catalogProviderFactory.CreateCatalogProvider();
            proxyGenerator = new ProxyGenerator();
        }

        public TestBlockRunnerFactory(ICultureService cultureService)
        {
            var catalogProviderFactory = new CatalogProviderFactory();
            catalogProvider = catalogProviderFactory.CreateCatalogProvider(cultureService);
            proxyGenerator = new ProxyGenerator();
        }

        public PTMTestBlockRunner CreatePTMTestBlockRunner(IXNS server, MS12001Database legacyDatabase)
        {
            return new PTMTestBlockRunner(server, catalogProvider, legacyDatabase);
        }

        /// <summary>
        /// Going through CreatePTMTestBlockRunner gives traced and untraced runners the same
        /// construction; the RLM, RLM with PTM and RDSP tracing methods follow the same pattern.
        /// </summary>
        public PTMTestBlockRunnerWithTracingSupport CreatePTMTestBlockRunnerWithTracingSupport(IXNS server, MS12001Database legacyDatabase)
        {
            return new PTMTestBlockRunnerWithTracingSupport(CreatePTMTestBlockRunner(server, legacyDatabase), proxyGenerator);
        }

        public RLMTestBlockRunner CreateRLMTestBlockRunner(IXNS server, MS12001Database legacyDatabase)
        {
            return new RLMTestBlockRunner(server, catalogProvider, legacyDatabase);
        }

        public RLMTestBlockRunnerWithTracingSupport CreateRLMTestBlockRunnerWithTracingSupport(IXNS server, MS12001Database legacyDatabase)
        {
            return new RLMTestBlockRunnerWithTracingSupport(CreateRLMTestBlockRunner(server, legacyDatabase), proxyGenerator);
        }

        public RLMAndPTMTestBlockRunner CreateRLMAndPTMTestBlockRunner(IXNS server, MS12001Database legacyDatabase)
        {
            return new RLMAndPTMTestBlockRunner(server, catalogProvider, legacyDatabase);
        }

        public RLMAndPTMTestBlockRunnerWithTracingSupport CreateRLMAndPTMTestBlockRunnerWithTracingSupport(IXNS server, MS12001Database legacyDatabase)
        {
            return new RLMAndPTMTestBlockRunnerWithTracingSupport(CreateRLMAndPTMTestBlockRunner(server, legacyDatabase), proxyGenerator);
        }

        public RDSPTestBlockRunner CreateRDSPTestBlockRunner(IXNS server, MS12001Database legacyDatabase)
        {
            return new RDSPTestBlockRunner(server, catalogProvider, legacyDatabase);
        }

        public RDSPTestBlockRunnerWithTracingSupport CreateRDSPTestBlockRunnerWithTracingSupport(IXNS server, MS12001Database legacyDatabase)
        {
            return new RDSPTestBlockRunnerWithTracingSupport(CreateRDSPTestBlockRunner(server, legacyDatabase), proxyGenerator);
        }
    }
}
