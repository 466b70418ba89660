/*
 * Presents one CableResult. The cable's name, index and pass/retry flags come straight from the
 * result. It also builds a translated "Retry Cable {0}" caption, with the cable name passed
 * through CableNameFormatter.CapitalizeEnds. It subscribes to the catalog provider and runs Update
 * once in the constructor, so DisplayText is set at creation and rebuilt on each language change.
 */
using CableAssembly.Converters;
using Cybevel.Core;
using Cybevel.Core.Localization;
using Cybevel.Core.ViewModel;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;

namespace CableAssembly.ViewModels
{
    internal class CableResultViewModel : ViewModelBase, Cybevel.Core.IObserver<NGettext.ICatalog>
    {
        private readonly CableResult result;
        private readonly CableNameFormatter cableNameFormatter;
        private string displayText;
        private readonly ICatalogProvider catalogProvider;

        public override string Name { get => "Cable Result"; }

        public CableResultViewModel(CableResult result, CableNameFormatter cableNameFormatter, ICatalogProvider catalogProvider)
        {
            this.result = result;
            this.cableNameFormatter = cableNameFormatter;
            this.catalogProvider = catalogProvider;
            this.catalogProvider.WeakSubscribe(this);
            // Sets DisplayText at creation instead of waiting for a catalog notification.
            Update(catalogProvider.CurrentCatalog);
        }

        public string CableName
        {
            get => result.Cable.Name;
        }

        public int Index
        {
            get => result.Cable.Index;
        }

        public Cable Cable
        {
            get => result.Cable;
        }

        public string DisplayText
        {
            get => displayText;
            private set => SetProperty(ref displayText, value);
        }

        public bool Passed
        {
            get => result.Passed;
        }

        public bool AdvancedSpecificationsPassed
        {
            get => result.AdvancedSpecificationsPassed;
        }

        public bool CanRetry
        {
            get => result.CanRetry;
        }

        public void Update(NGettext.ICatalog value)
        {
            // The formatted cable name fills the {0} slot of the translated format string. The
            // value argument is ignored in favour of the provider's current catalog.
            DisplayText = catalogProvider.CurrentCatalog.GetString("Retry Cable {0}", cableNameFormatter.CapitalizeEnds(CableName));
        }
    }
}
