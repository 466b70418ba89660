/*
 * Base for menu pages that exposes an access flag and refreshes the page name when the language
 * changes. Every set of that flag, changed or not, also sends an access-privileges message naming
 * the page.
 */
using CableAssembly.Messages;
using Cybevel.Core;
using Cybevel.Core.Localization;
using Cybevel.Core.ViewModel;
using System;

namespace CableAssembly.ViewModels
{
    internal abstract class MenuViewModelBase : ViewModelBase, Cybevel.Core.IObserver<NGettext.ICatalog>
    {
        private bool userHasAccess;

        protected ICatalogProvider catalogProvider;

        public MenuViewModelBase(ICatalogProvider catalogProvider)
        {
            UserHasAccess = true;
            this.catalogProvider = catalogProvider;
            this.catalogProvider.WeakSubscribe(this);
        }

        public bool UserHasAccess
        {
            get { return userHasAccess; }
            protected set
            {
                SetProperty(ref userHasAccess, value);
                Messenger.Send(new AccessPrivilegesChangedMessage(this, UserHasAccess));
            }
        }

        /// <summary>
        /// Raises a change for Name only, so subclasses whose Name reads the current catalog show
        /// the new language.
        /// </summary>
        public virtual void Update(NGettext.ICatalog value)
        {
            OnPropertyChanged(nameof(Name));
        }
    }
}
