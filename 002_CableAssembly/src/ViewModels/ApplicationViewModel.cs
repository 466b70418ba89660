/*
 * Main shell view model. It holds the side menu (the test page) and the footer menu (logs, server,
 * settings), navigates when a menu item is chosen, and keeps SelectedItem in step with navigations
 * reported over the messenger. It also keeps the Login/Logout caption matched to the current user
 * and the catalog language, and sends the user back to the test page when the shown page loses
 * access. It turns hardware and configuration warning messages into a translated dialog. Message
 * handlers are registered in the constructor, and then the caption is set once from the injected
 * user.
 */
using Cybevel.Core;
using Cybevel.Core.API;
using Cybevel.Core.Localization;
using Cybevel.Core.Messages;
using Cybevel.Core.Navigation;
using Cybevel.Core.Presentation;
using Cybevel.Core.ViewModel;
using CableAssembly.Messages;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.Requirements;
using System.Collections.Generic;

namespace CableAssembly.ViewModels
{
    internal class ApplicationViewModel : ViewModelBase, Cybevel.Core.IObserver<NGettext.ICatalog>
    {
        private readonly IDialogService dialogService;
        private readonly INavigationService navigationService;
        private AsyncRelayCommand<MenuViewModelBase> navigateCommand;
        private readonly List<MenuViewModelBase> menuItems;
        private readonly List<MenuViewModelBase> footerMenuItems;
        private MenuViewModelBase selectedItem;
        private readonly TestViewModel testViewModel;
        private UserViewModel user;
        private string loginOrLogoutText;
        private readonly ICatalogProvider catalogProvider;

        public ApplicationViewModel(
            TestViewModel testViewModel,
            LogsViewModel logsViewModel,
            ServerViewModel serverViewModel,
            SettingsViewModel settingsViewModel,
            UserViewModel userViewModel,
            ICatalogProvider catalogProvider,
            IDialogService dialogService,
            INavigationService navigationService)
        {
            this.dialogService = dialogService;
            this.navigationService = navigationService;
            this.catalogProvider = catalogProvider;
            // The subscription happens before User is assigned. Update returns early while User is
            // still null, so a catalog change in that window does nothing.
            this.catalogProvider.WeakSubscribe(this);

            menuItems = new List<MenuViewModelBase>();
            footerMenuItems = new List<MenuViewModelBase>();

            menuItems.Add(testViewModel);
            this.testViewModel = testViewModel;

            footerMenuItems.Add(logsViewModel);
            footerMenuItems.Add(serverViewModel);
            footerMenuItems.Add(settingsViewModel);

            // Each handler casts the recipient r back to this type and forwards to a private
            // method, instead of capturing this.
            Messenger.Register<NavigatedMessage>(this, (r, m) => (r as ApplicationViewModel).HandleNavigatedMessage(m));
            Messenger.Register<AccessPrivilegesChangedMessage>(this, (r, m) => (r as ApplicationViewModel).HandleAccessPrivilegesChangedMessage(m));
            Messenger.Register<UserChangedMessage>(this, (r, m) => (r as ApplicationViewModel).HandleUserChangedMessage(m));
            Messenger.Register<RDPMissingCybevelHardwareMessage>(this, (r, m) => (r as ApplicationViewModel).HandleRDPMissingCybevelHardwareMessage(m));
            Messenger.Register<SystemConfigurationErrorMessage>(this, (r, m) => (r as ApplicationViewModel).HandleSystemConfigurationErrorMessage(m));

            User = userViewModel;
            // Runs the user handler once by hand, so LoginOrLogoutText has a value before any
            // UserChangedMessage arrives.
            HandleUserChangedMessage(new UserChangedMessage(User.User));
        }

        public override string Name
        {
            get => "Cable Assembly";
        }

        public string LoginOrLogoutText
        {
            get => loginOrLogoutText;
            private set => SetProperty(ref loginOrLogoutText, value);
        }

        public UserViewModel User
        {
            get => user;
            private set => SetProperty(ref user, value);
        }

        public List<MenuViewModelBase> MenuItems
        {
            get => menuItems;
        }

        public List<MenuViewModelBase> FooterMenuItems
        {
            get => footerMenuItems;
        }

        public MenuViewModelBase SelectedItem
        {
            get => selectedItem;
            set => SetProperty(ref selectedItem, value);
        }

        public AsyncRelayCommand<MenuViewModelBase> NavigateCommand
        {
            get
            {
                // Created on first read and reused afterwards. It can always execute and passes
                // the clicked menu item straight to the navigation service.
                if (navigateCommand is null)
                {
                    navigateCommand = new AsyncRelayCommand<MenuViewModelBase>(
                        async viewModel => await navigationService.NavigateToAsync(viewModel),
                        viewModel => true);
                }
                return navigateCommand;
            }
        }



        private void HandleNavigatedMessage(NavigatedMessage message)
        {
            // Only navigations tagged "default" move the menu highlight. A destination that is not
            // a MenuViewModelBase sets SelectedItem to null through the as cast.
            if (message.Tag == "default")
            {
                SelectedItem = message.Destination as MenuViewModelBase;
            }
        }

        private async void HandleAccessPrivilegesChangedMessage(AccessPrivilegesChangedMessage message)
        {
            // Acts only when the page that lost access is the selected one, and then navigates to
            // the test page. Changes for other pages, and any gain of access, are ignored.
            if (message.Source == SelectedItem && !message.HasAccess)
            {
                await navigationService.NavigateToAsync<TestViewModel>();
            }
        }

        private void HandleUserChangedMessage(UserChangedMessage message)
        {
            // Only the Admin user sees Logout; every other user value shows Login.
            if (message.NewUser == EUser.Admin)
                LoginOrLogoutText = catalogProvider.CurrentCatalog.GetString("Logout");
            else
                LoginOrLogoutText = catalogProvider.CurrentCatalog.GetString("Login");
        }

        private async void HandleRDPMissingCybevelHardwareMessage(RDPMissingCybevelHardwareMessage message)
        {
            string messageStr = catalogProvider.CurrentCatalog.GetString("The system has an RD-P/RD-SP camera but no RLMs that meet the corresponding hardware requirements.");
            // With no evaluation results, the dialog gets one fixed extra line; otherwise each
            // device adds a block. For example, devices A (serial 1, two failures) and B (serial
            // 2, one failure) give the header, a blank line, "A-1:" with its two failure lines,
            // another blank line, then "B-2:" with its single failure line.
            if (message.RDPHardwareRequirementsEvaluationResults.Count == 0)
            {
                messageStr += System.Environment.NewLine + System.Environment.NewLine + catalogProvider.CurrentCatalog.GetString("No RLMs or PTMs are connected.");
            }
            else
            {
                foreach (HardwareRequirementsEvaluationResult<ERDPRequirementFailureReason> result in message.RDPHardwareRequirementsEvaluationResults)
                {
                    messageStr += System.Environment.NewLine + System.Environment.NewLine + result.Device.Name + "-" + result.Device.SerialNumber + ":";
                    foreach (HardwareRequirementFailure<ERDPRequirementFailureReason> failure in result.RequirementFailures)
                    {
                        messageStr += System.Environment.NewLine + failure.Message;
                    }
                }
            }
            // The dialog offers a single translated OK button and a translated Warning! title; the
            // returned choice is not used.
            await dialogService.ShowMessageAsync(messageStr, new List<string>() { catalogProvider.CurrentCatalog.GetString("OK") }, catalogProvider.CurrentCatalog.GetString("Warning!"));
        }

        private async void HandleSystemConfigurationErrorMessage (SystemConfigurationErrorMessage message)
        {
            string messageStr = catalogProvider.CurrentCatalog.GetString("The system has cameras that are not associated with any RD-SP detector.");
            
            // Each failure message follows the fixed header, with a blank line before each one.
            // With no failures, only the header is shown.
            foreach (HardwareRequirementFailure<ERDSPSystemHardwareRequirementsFailureReason> failure in message.SystemHardwareRequirementsEvaluationResult.RequirementFailures)
            {
                messageStr += System.Environment.NewLine + System.Environment.NewLine + failure.Message;
            }
    
            await dialogService.ShowMessageAsync(messageStr, new List<string>() { catalogProvider.CurrentCatalog.GetString("OK") }, catalogProvider.CurrentCatalog.GetString("Warning!"));
        }

        public void Update(NGettext.ICatalog value)
        {
            // Covers the window before the constructor assigns User.
            if ((object)User is null)
            {
                return;
            }
            // Same Admin-to-Logout rule as HandleUserChangedMessage, run again so the caption
            // comes from the new catalog.
            if (User.User == EUser.Admin)
            {
                LoginOrLogoutText = catalogProvider.CurrentCatalog.GetString("Logout");
            }
            else
            {
                LoginOrLogoutText = catalogProvider.CurrentCatalog.GetString("Login");
            }
        }
    }
}
