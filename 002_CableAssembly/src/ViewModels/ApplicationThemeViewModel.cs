/*
 * Wraps one EApplicationTheme value for display and turns it into a translated label taken from
 * the current gettext catalog. It subscribes to the catalog provider, so each catalog change calls
 * Update, which raises a change notification for Text so that bindings read the label again in the
 * new language.
 */
using Cybevel.Core;
using Cybevel.Core.Localization;
using Cybevel.Core.Theming;
using Cybevel.Core.ViewModel;
using System;

namespace CableAssembly.ViewModels
{
    internal class ApplicationThemeViewModel : ViewModelBase, Cybevel.Core.IObserver<NGettext.ICatalog>
    {
        private readonly ICatalogProvider catalogProvider;
        private EApplicationTheme applicationTheme;

        public ApplicationThemeViewModel(EApplicationTheme applicationTheme, ICatalogProvider catalogProvider)
        {
            this.catalogProvider = catalogProvider;
            ApplicationTheme = applicationTheme;
            this.catalogProvider.WeakSubscribe(this);
        }

        public EApplicationTheme ApplicationTheme
        {
            get => applicationTheme;
            private set => SetProperty(ref applicationTheme, value);
        }

        public string Text
        {
            get
            {
                switch (ApplicationTheme)
                {
                    case EApplicationTheme.SameAsOS:
                        return catalogProvider.CurrentCatalog.GetString("Same As OS");
                    case EApplicationTheme.Light:
                        return catalogProvider.CurrentCatalog.GetString("Light");
                    case EApplicationTheme.Dark:
                        return catalogProvider.CurrentCatalog.GetString("Dark");
                    default:
                        // Any theme value without a case here makes Text throw, so a new
                        // EApplicationTheme member needs a matching case.
                        throw new NotImplementedException();
                }
            }
        }

        public override string Name { get => "Application Theme"; }

        public void Update(NGettext.ICatalog value)
        {
            // Text is computed on each read, so signalling its change is enough to re-translate
            // it; the passed catalog is ignored and the provider's current one is read instead.
            OnPropertyChanged(nameof(Text));
        }
    }
}
