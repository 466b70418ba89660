/*
 * Asks the operator to confirm a repeated polarity test, choosing the message by whether the cable
 * already passed, and turns the dialog choice into a bool.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using CableAssembly.ViewModels;

using Cybevel.Core.Localization;
using Cybevel.Core.Presentation;

namespace CableAssembly.Services
{
    internal class PromptingService : IPromptingService
    {
        private readonly ICatalogProvider catalogProvider;
        private readonly IDialogService dialogService;

        public PromptingService(ICatalogProvider catalogProvider,
                                IDialogService dialogService)
        {
            this.catalogProvider = catalogProvider;
            this.dialogService = dialogService;
        }

        /// <summary>
        /// Both branches offer the same two buttons, startText and a localized Cancel. A dialog
        /// result of 1, the position of Cancel in that list, returns false, and every other result
        /// falls through to true. The cable name fills the {0} placeholder of the localized
        /// message.
        /// </summary>
        public async Task<bool> DisplayRetryPolarityCablePromptAndGetResponseAsync(PolarityCableResultViewModel polarityCableResult, string startText)
        {
            if (polarityCableResult.Passed)
            {
                if (await dialogService.ShowMessageAsync(catalogProvider.CurrentCatalog.GetString("Polarity for the {0} has already passed. Are you sure you want to test polarity again?", polarityCableResult.CableName),
                                                         new List<string> { startText, catalogProvider.CurrentCatalog.GetString("Cancel") }) == 1)
                {
                    return false;
                }
            }
            else
            {
                if (await dialogService.ShowMessageAsync(catalogProvider.CurrentCatalog.GetString("Are you sure you want to test polarity {0} again?", polarityCableResult.CableName),
                                                         new List<string> { startText, catalogProvider.CurrentCatalog.GetString("Cancel") }) == 1)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
