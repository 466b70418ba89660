/*
 * First-setup login page that supplies the content of its password box to the password source
 * manager under the login tag. It registers with the manager when navigated to and unregisters
 * when navigated away. GetPassword hands back a copy of the secure password and then clears the
 * box, so each entry can be read only once.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using CableAssembly.Passwords;

using Cybevel.Core.Presentation;
using Cybevel.Core.Security;

namespace CableAssembly.Pages.FirstTimeSetup
{
    /// <summary>
    /// Login page for first time setup. Implements the password source interface.
    /// </summary>
    public partial class FirstTimeLoginPage : WindowedControl, IPasswordSource, INavigationPage
    {
        private readonly LoginPasswordTag loginPasswordTag;
        private readonly PasswordSourceManager passwordSourceManager;

        #region Constructor

        public FirstTimeLoginPage(
            PasswordSourceManager passwordSourceManager,
            LoginPasswordTag loginPasswordTag)
        {
            InitializeComponent();

            this.passwordSourceManager = passwordSourceManager;
            this.loginPasswordTag = loginPasswordTag;
        }

        #endregion

        #region IPasswordSource

        public System.Security.SecureString GetPassword(string tag = null)
        {
            if (tag == null)
            {
                throw new ArgumentNullException($"Password tag cannot be null.");
            }

            // Only the login tag is served, and any other tag throws, whereas ClearPassword
            // accepts any tag, including null.
            if (tag != loginPasswordTag.Tag)
            {
                throw new ArgumentException($"No matching password with tag {tag}.");
            }


            // Copying before Clear keeps the returned string intact after the box is emptied. A
            // second call returns an empty password until the user types again.
            System.Security.SecureString password = loginPasswordBox.SecurePassword.Copy();
            loginPasswordBox.Clear();
            return password;
        }

        public void ClearPassword(string tag = null)
        {
            // Don't check tag since there's only one password source manaully handled here
            loginPasswordBox.Clear();
        }

        #endregion

        #region Interface Implementations

        public void HandleNavigatingFrom()
        {
            passwordSourceManager.Unregister(this, loginPasswordTag.Tag);
        }

        public void HandleNavigatingTo()
        {
            passwordSourceManager.Register(this, loginPasswordTag.Tag);

            loginPasswordBox.Focus();
        }

        #endregion
    }
}
