/*
 * Wraps one EAuthenticationMode value for display as a translated label from the current catalog.
 * Text is computed on each read, and Update raises its change notification so bindings read it
 * again when Update is called with a new catalog.
 */
using Cybevel.Core;
using Cybevel.Core.Localization;
using Cybevel.Core.ViewModel;
using Cybevel.TestPlanAutomation.Legacy;
using System;

namespace CableAssembly.ViewModels
{
    internal class AuthenticationModeViewModel : ViewModelBase, Cybevel.Core.IObserver<NGettext.ICatalog>
    {
        private readonly ICatalogProvider catalogProvider;
        private EAuthenticationMode authenticationMode;

        public AuthenticationModeViewModel(EAuthenticationMode authenticationMode, ICatalogProvider catalogProvider)
        {
            this.catalogProvider = catalogProvider;
            AuthenticationMode = authenticationMode;
        }

        public EAuthenticationMode AuthenticationMode
        {
            get => authenticationMode;
            private set => SetProperty(ref authenticationMode, value);
        }

        public string Text
        {
            get
            {
                switch (AuthenticationMode)
                {
                    case EAuthenticationMode.WindowsAuthentication:
                        return catalogProvider.CurrentCatalog.GetString(catalogProvider.CurrentCatalog.GetString("Windows Authentication"));
                    case EAuthenticationMode.SQLServerAuthentication:
                        return catalogProvider.CurrentCatalog.GetString(catalogProvider.CurrentCatalog.GetString("SQL Server Authentication"));
                    default:
                        // Any mode without a case here makes Text throw, so a new
                        // EAuthenticationMode member needs a matching case.
                        throw new NotImplementedException();
                }
            }
        }

        public override string Name { get => "Authentication Mode"; }

        public void Update(NGettext.ICatalog value)
        {
            // The argument is unused; Text reads catalogProvider.CurrentCatalog when bindings
            // fetch it again.
            OnPropertyChanged(nameof(Text));
        }
    }
}
