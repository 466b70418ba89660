/*
 * Produces the localized display text for each test block action by looking up a fixed English key
 * in the current catalog.
 */
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using System;
using Cybevel.Core.Localization;

namespace Cybevel.TestPlanAutomation.Converters
{
    public class TestBlockActionToStringConverter
    {
        /// <summary>
        /// The provider is kept rather than a single catalog, so CurrentCatalog is read on every
        /// call and a change of catalog applies to the next conversion without rebuilding this
        /// object.
        /// </summary>
        private readonly ICatalogProvider catalogProvider;

        public TestBlockActionToStringConverter(ICatalogProvider catalogProvider)
        {
            this.catalogProvider = catalogProvider;
        }

        public string Convert(ETestBlockAction action)
        {
            // Each of the fifteen actions has its own key, and that key is exactly what GetString
            // receives, so key strings must stay in step with the catalog entries; an action
            // missing from this switch throws NotImplementedException.
            return action switch
            {
                ETestBlockAction.Start => catalogProvider.CurrentCatalog.GetString("Start"),
                ETestBlockAction.Continue => catalogProvider.CurrentCatalog.GetString("Continue"),
                ETestBlockAction.Retry => catalogProvider.CurrentCatalog.GetString("Retry"),
                ETestBlockAction.RetryPolarity => catalogProvider.CurrentCatalog.GetString("Retry Polarity"),
                ETestBlockAction.RetryCable => catalogProvider.CurrentCatalog.GetString("Retry Cable"),
                ETestBlockAction.RetryAll => catalogProvider.CurrentCatalog.GetString("Retry All"),
                ETestBlockAction.RetryFailed => catalogProvider.CurrentCatalog.GetString("Retry Failed"),
                ETestBlockAction.End => catalogProvider.CurrentCatalog.GetString("End"),
                ETestBlockAction.SavePartialResults => catalogProvider.CurrentCatalog.GetString("Save Partial Results"),
                ETestBlockAction.Abort => catalogProvider.CurrentCatalog.GetString("Abort"),
                ETestBlockAction.ChangeFiber => catalogProvider.CurrentCatalog.GetString("Change Fiber"),
                ETestBlockAction.LoadExistingResults => catalogProvider.CurrentCatalog.GetString("Load Existing Results"),
                ETestBlockAction.SkipLoadingExistingResults => catalogProvider.CurrentCatalog.GetString("Skip Loading Existing Results"),
                ETestBlockAction.ReferenceILOnly => catalogProvider.CurrentCatalog.GetString("Reference IL Only"),
                ETestBlockAction.Pause => catalogProvider.CurrentCatalog.GetString("Pause"),
                _ => throw new NotImplementedException("Unimplemented test plan action."),
            };
        }
    }
}
