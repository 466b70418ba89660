/*
 * Drives test selection by reacting to messenger notifications and moving the "test" navigation
 * region between screens. A server change clears the test, opens a change transaction and goes to
 * test plan selection. A new plan is validated and then either leads to block selection or puts
 * its first block into the transaction. A new block must pass the advanced specification and
 * hardware checks before the changes are committed, and a changed non-null block opens the run
 * screen. Each check method shows an error dialog with one OK button and returns false when its
 * check fails, so handlers chain them with &&.
 */
using CableAssembly.Messages;
using CableAssembly.Models;
using CableAssembly.Models.Servers;
using CableAssembly.Models.Testing;
using Cybevel.Core.Localization;
using Cybevel.Core.Navigation;
using Cybevel.Core.Presentation;
using Cybevel.TestPlanAutomation.TestPlans;
using System.Linq;
using System.Threading.Tasks;

namespace CableAssembly.ViewModels
{
    internal class TestViewModel: MenuViewModelBase
    {
        private readonly Server server;
        private readonly ITest test;
        private readonly IHardwareResolver hardwareResolver;
        private readonly AdvancedSpecificationResolver advancedSpecificationResolver;
        private readonly TestPlanResolver testPlanResolver;
        private readonly TestStation testStation;
        private readonly INavigationService navigationService;
        private readonly IDialogService dialogService;

        public TestViewModel(Server server, ITest test, TestStation testStation, IHardwareResolver hardwareResolver, TestPlanResolver testPlanResolver,
           AdvancedSpecificationResolver advancedSpecificationResolver, ICatalogProvider catalogProvider, INavigationService navigationService, 
            IDialogService dialogService) : base(catalogProvider)
        {
            this.server = server;
            this.test = test;
            this.testStation = testStation;
            this.hardwareResolver=hardwareResolver;
            this.testPlanResolver=testPlanResolver;
            this.advancedSpecificationResolver=advancedSpecificationResolver;
            this.catalogProvider = catalogProvider;
            this.navigationService = navigationService;
            this.dialogService = dialogService;
           
            // The handlers are async void, so each message starts its work without the sender
            // waiting for dialogs or navigation to finish.
            Messenger.Register<TestViewModel, ServerChangedMessage>(this, (r, m) => r.HandleServerChangedMessage(m));
            Messenger.Register<TestViewModel, TestBlockChangedMessage>(this, (r, m) => r.HandleTestBlockChangedMessage(m));
            Messenger.Register<TestViewModel, TestPlanChangingMessage>(this, (r, m) => r.HandleTestPlanChangingMessage(m));
            Messenger.Register<TestViewModel, TestBlockChangingMessage>(this, (r, m) => r.HandleTestBlockChangingMessage(m));
            Messenger.Register<TestViewModel, TestChangesCancelledMessage>(this, (r, m) => r.HandleTestChangesCancelledMessage(m));
            Messenger.Register<TestViewModel, SelectTestGoBackMessage>(this, (r, m) => r.HandleSelectTestGoBackMessage(m));
        }

        public override string Name => catalogProvider.CurrentCatalog.GetString("Test");

        /// <summary>
        /// Builds one dialog text from the summary, then each sub-detail, then one line per device,
        /// with a blank line between entries. Example: summary "X", sub-detail "a" and device "D"
        /// with serial "1" and detail "busy" give X, a blank line, a, a blank line, then "D-1:
        /// busy".
        /// </summary>
        private async Task<bool> CheckAndNotifyUserIfStationCannotRunTestBlock(TestStation testStation, TestBlock testBlock)
        {
            CanStationRunTestBlockDetails details = hardwareResolver.DetailedCanStationRunTestBlock(testStation, testBlock);

            if (!details.StationCanRunTestBlock)
            {
                string message = details.Details;

                foreach (string subDetail in details.SubDetails)
                {
                    message += System.Environment.NewLine + System.Environment.NewLine + subDetail;
                }

                foreach (CanDeviceRunTestBlockDetails deviceDetail in details.CanDevicesRunTestBlockDetails)
                {
                    message += System.Environment.NewLine + System.Environment.NewLine + deviceDetail.Device.Name + "-" + deviceDetail.Device.SerialNumber + ": " + deviceDetail.Details;
                }

                await dialogService.ShowErrorAsync(message, new System.Collections.Generic.List<string> { catalogProvider.CurrentCatalog.GetString("OK") });
                
                return false;
            }

            return true;
        }

        private async Task<bool> CheckAndNotifyUserIfTestBlockHasInvalidAdvancedSpecifications(TestBlock testBlock)
        {
            // The resolver call runs as a thread-pool task, so the calling thread is not held
            // while the specifications are evaluated.
            CanEvaluateTestBlockAdvancedSpecificationsDetails detail = await Task.Run(() => advancedSpecificationResolver.DetailedCanEvaluateTestBlockAdvancedSpecifications(testBlock));

            if (!detail.CanEvaluateTestBlockAdvancedSpecifications)
            {
                // The two heading lines are separated by a blank line, while the listed
                // specifications follow one per line.
                string message = catalogProvider.CurrentCatalog.GetString("Test block contains one or more additional specifications that cannot be evaluated.") + System.Environment.NewLine
                    + System.Environment.NewLine + catalogProvider.CurrentCatalog.GetString("The following additional specifications cannot be evaluated:");

                foreach (string specification in detail.AdvancedSpecificationsThatCannotBeEvaluated)
                {
                    message += System.Environment.NewLine + specification;
                }

                await dialogService.ShowErrorAsync(message, new System.Collections.Generic.List<string> { catalogProvider.CurrentCatalog.GetString("OK") });

                return false;
            }

            return true;
        }

        private async Task<bool> CheckAndNotifyUserIfTestPlanIsNotValid(TestPlan testPlan)
        {
            TestPlanValidationDetails details = testPlanResolver.ValidateTestPlanWithDetails(testPlan);

            if (!details.ValidTestPlan)
            {
                // Each validation detail is preceded by a blank line under the translated heading.
                string message = catalogProvider.CurrentCatalog.GetString("Test plan is not valid:");
                foreach (string line in details.Details)
                {
                    message += System.Environment.NewLine + System.Environment.NewLine + line;
                }

                await dialogService.ShowErrorAsync(message, new System.Collections.Generic.List<string> { catalogProvider.CurrentCatalog.GetString("OK") });
                
                return false;
            }

            return true;
        }

        private async void HandleServerChangedMessage(ServerChangedMessage message)
        {
            test.ClearTest();
            // StartChanges is called before navigating to plan selection; the plan and block
            // handlers below act only while test.ChangeTransactionInProgress is true.
            test.StartChanges();
            
            await navigationService.NavigateToAsync<SelectTestPlanViewModel>("test");
            
        }

        private async void HandleTestPlanChangingMessage(TestPlanChangingMessage message)
        {
            
            // The plan is validated first, so an invalid plan shows its dialog even when no change
            // transaction is open, and && then skips the rest.
            if (await CheckAndNotifyUserIfTestPlanIsNotValid(message.NewTestPlan) && test.ChangeTransactionInProgress)
            {
                // With more than one block the user picks one on the select test screen; otherwise
                // the first block goes into the transaction directly and that screen is skipped.
                if (message.NewTestPlan.TestBlocks.Count() > 1)
                {
                    await navigationService.NavigateToAsync<SelectTestViewModel>("test");
                }
                else
                {
                    test.SetTestBlockForChangeTransaction(message.NewTestPlan.TestBlocks[0]);
                }
            }
        }

        private async void HandleTestBlockChangingMessage(TestBlockChangingMessage message)
        {
            // The specification check runs before the hardware check, so at most one error dialog
            // is shown per block.
            if (await CheckAndNotifyUserIfTestBlockHasInvalidAdvancedSpecifications(message.NewTestBlock))
            {
                if (await CheckAndNotifyUserIfStationCannotRunTestBlock(testStation, message.NewTestBlock) && test.ChangeTransactionInProgress)
                {
                    // Reached only when both checks pass and a change transaction is open.
                    test.CommitChanges();
                }
            }
        }

        private async void HandleTestBlockChangedMessage(TestBlockChangedMessage message)
        {
            // A null block does not navigate to the run screen.
            if (message.NewTestBlock != null)
            {
                await navigationService.NavigateToAsync<RunTestViewModel>("test");
            }
        }
        private async void HandleTestChangesCancelledMessage(TestChangesCancelledMessage message)
        {
            // Cancelling changes and going back from test selection both call GoBackAsync on the
            // "test" region.
            await navigationService.GoBackAsync("test");
        }

        private async void HandleSelectTestGoBackMessage(SelectTestGoBackMessage message)
        {
            
            await navigationService.GoBackAsync("test");
        }
    }
}
