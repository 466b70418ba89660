using System;
using System.Diagnostics;
using System.Security;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;

using CableAssembly.Passwords;
using Microsoft.Extensions.DependencyInjection;

using ModernWpf.Controls;

using Cybevel.Core.Presentation;
using Cybevel.Core.Security;

namespace CableAssembly.Pages
{
    public partial class SettingsPage : WindowedControl, IPasswordSource, INavigationPage
    {
        private readonly PasswordSourceManager passwordSourceManager;
        private readonly NewServerPasswordTag newServerPasswordTag;
        private readonly DatabasePasswordTag databasePasswordTag;

        #region Constructor

        public SettingsPage(
            PasswordSourceManager passwordSourceManager,
            NewServerPasswordTag newServerPasswordTag,
            DatabasePasswordTag databasePasswordTag)
        {
            InitializeComponent();

            this.passwordSourceManager = passwordSourceManager;
            this.newServerPasswordTag = newServerPasswordTag;
            this.databasePasswordTag = databasePasswordTag;

            // The database password stays registered for the page's whole lifetime. The new-server
            // password is registered only while the page is shown.
            passwordSourceManager.Register(this, this.databasePasswordTag.Tag);
        }

        #endregion

        #region IPasswordSource

        /// <summary>
        /// Tag must be either the database tag or the new-server tag. Null throws
        /// ArgumentNullException and any other value throws ArgumentException.
        /// </summary>
        public SecureString GetPassword(string tag = null)
        {
            if (tag == null)
            {
                throw new ArgumentNullException($"Settings password tag cannot be null.");
            }

            if (databasePasswordTag.Tag != tag && newServerPasswordTag.Tag != tag)
            {
                throw new ArgumentException($"No matching password with tag {tag}.");
            }

            if (tag == databasePasswordTag.Tag)
            {
                // The database password is copied without clearing the box, so it can be read
                // again.
                return databasePasswordBox.SecurePassword.Copy();
            }

            if (tag == newServerPasswordTag.Tag)
            {
                // The new-server password is read only once: the box is cleared after the copy,
                // and a second call returns an empty SecureString.
                SecureString password = passwordBox.SecurePassword.Copy();
                passwordBox.Clear();
                return password;
            }

            throw new ArgumentException($"No matching password with tag {tag}.");
        }

        /// <summary>
        /// Same tag rules as GetPassword, but it only clears the matching box.
        /// </summary>
        public void ClearPassword(string tag = null)
        {
            if (tag == null)
            {
                throw new ArgumentNullException($"Settings password tag cannot be null.");
            }

            if (databasePasswordTag.Tag != tag && newServerPasswordTag.Tag != tag)
            {
                throw new ArgumentException($"No matching password with tag {tag}.");
            }

            if (tag == databasePasswordTag.Tag)
            {
                databasePasswordBox.Clear();
                return;
            }

            if (tag == newServerPasswordTag.Tag)
            {
                passwordBox.Clear();
            }
        }

        #endregion

        #region Network
        // We have to wait before moving focus back to the text box
        // to make sure that the Flyout is gone
        // otherwise the Flyout will call Hide() when the parent window is deactivated
        // https://github.com/Kinnara/ModernWpf/issues/303

        private void IPAddressTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Focus has already moved when LostFocus fires. If it went to a FlyoutPresenter, focus
            // is handed back only once that presenter gets focus again.
            var element = FocusManager.GetFocusedElement(ParentWindow);
            if (element != null && element.GetType() == typeof(ModernWpf.Controls.FlyoutPresenter))
            {
                // The flyout is still visible here; we create a sign to check the flyout
                ((ModernWpf.Controls.FlyoutPresenter)element).GotFocus += FlyoutPresenter_GotFocus;
            }
        }

        /// <summary>
        /// Move focus back to the text box after flyout has gone
        /// </summary>
        /// <param name="sender">Flyout</param>
        private void FlyoutPresenter_GotFocus(object sender, RoutedEventArgs e)
        {
            // The flyout is gone; we move focus back to the text box
            ipAddressTextBox.Focus();

            // and remove the sign
            ((ModernWpf.Controls.FlyoutPresenter)sender).GotFocus -= FlyoutPresenter_GotFocus;
        }

        /// <summary>
        /// See <see cref="IPAddressTextBox_LostFocus"/>.
        /// </summary>
        private void ServerTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var element = FocusManager.GetFocusedElement(ParentWindow);
            if (element != null && element.GetType() == typeof(ModernWpf.Controls.FlyoutPresenter))
            {
                // The flyout is still visible here; we create a sign to check the flyout
                ((ModernWpf.Controls.FlyoutPresenter)element).GotFocus += DatabaseFlyoutPresenter_GotFocus;
            }
        }

        private void DatabaseFlyoutPresenter_GotFocus(object sender, RoutedEventArgs e)
        {
            // The flyout is gone; we move focus back to the text box
            serverTextBox.Focus();

            // and remove the sign
            ((ModernWpf.Controls.FlyoutPresenter)sender).GotFocus -= DatabaseFlyoutPresenter_GotFocus;
        }
        #endregion Network

        /// <summary>
        /// Pairs with HandleNavigatingTo, so the new-server tag is registered to this page only
        /// while it is visible.
        /// </summary>
        public void HandleNavigatingFrom()
        {
            passwordSourceManager.Unregister(this, newServerPasswordTag.Tag);
        }

        public void HandleNavigatingTo()
        {
            passwordSourceManager.Register(this, newServerPasswordTag.Tag);
        }
        
        /// <summary>
        /// Opens the clicked hyperlink in the default browser.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.ToString()) { UseShellExecute = true });
            e.Handled = true;
        }
        
    }
}
