/*
 * Builds result view models for cable results and polarity cable results. Each one receives the
 * formatter and catalog provider given at construction, so callers pass only the result.
 */
using CableAssembly.Converters;
using Cybevel.Core.Localization;
using Cybevel.TestPlanAutomation.TestPlans.Results;

namespace CableAssembly.ViewModels.Factories
{
    internal class CableResultViewModelFactory
    {
        private readonly CableNameFormatter cableNameFormatter;
        private readonly ICatalogProvider catalogProvider;

        public CableResultViewModelFactory(CableNameFormatter cableNameFormatter, ICatalogProvider catalogProvider)
        {
            this.cableNameFormatter = cableNameFormatter;
            this.catalogProvider = catalogProvider;
        }

        public CableResultViewModel CreateCableResultViewModel(CableResult cableResult)
        {
            return new CableResultViewModel(cableResult, cableNameFormatter, catalogProvider);
        }

        /// <summary>
        /// Unlike the plain cable result, the polarity view model receives only the catalog
        /// provider and no cable name formatter.
        /// </summary>
        public PolarityCableResultViewModel CreatePolarityCableResultViewModel(PolarityCableResult polarityCableResult)
        {
            return new PolarityCableResultViewModel(polarityCableResult, catalogProvider);
        }
    }
}
