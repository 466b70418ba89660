/*
 * First-setup server page that acts as the password source for the new-server tag. It registers
 * with the password source manager when navigated to and unregisters when navigated away.
 * GetPassword returns a copy of the password box's secure content and then empties the box, while
 * ClearPassword only empties it. Unlike the login page, both methods throw on a null or unknown
 * tag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

using CableAssembly.Passwords;

using Cybevel.Core.Presentation;
using Cybevel.Core.Security;

namespace CableAssembly.Pages.FirstTimeSetup
{
    /// <summary>
    /// New server page for first time setup. Inherits password source interface.
    /// </summary>
    public partial class FirstTimeServerPage : WindowedControl, IPasswordSource, INavigationPage
    {
        private readonly PasswordSourceManager passwordSourceManager;
        private readonly NewServerPasswordTag newServerPasswordTag;

        #region Constructor

        public FirstTimeServerPage(PasswordSourceManager passwordSourceManager, NewServerPasswordTag newServerPasswordTag)
        {
            InitializeComponent();
            this.passwordSourceManager = passwordSourceManager;
            this.newServerPasswordTag = newServerPasswordTag;
        }

        #endregion

        #region IPasswordSource

        public System.Security.SecureString GetPassword(string tag = null)
        {
            if (tag == null)
            {
                throw new ArgumentNullException($"Password tag cannot be null.");
            }

            if (tag != newServerPasswordTag.Tag)
            {
                throw new ArgumentException($"No matching password with tag {tag}.");
            }

            // The copy is taken before Clear, so the caller keeps the entered password after the
            // box is emptied.
            System.Security.SecureString password = passwordBox.SecurePassword.Copy();
            passwordBox.Clear();
            return password;
        }

        public void ClearPassword(string tag = null)
        {
            if (tag == null)
            {
                throw new ArgumentNullException($"Settings password tag cannot be null.");
            }

            if (newServerPasswordTag.Tag != tag)
            {
                throw new ArgumentException($"No matching password with tag {tag}.");
            }


            passwordBox.Clear();
        }

        #endregion

        #region Interface Implementations

        public void HandleNavigatingFrom()
        {
            passwordSourceManager.Unregister(this, newServerPasswordTag.Tag);
        }

        public void HandleNavigatingTo()
        {
            passwordSourceManager.Register(this, newServerPasswordTag.Tag);
            // Focus goes to the server IP input rather than the password box.
            serverIPInput.Focus();
        }

        #endregion
    }
}
