using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Cybevel.Core.Presentation;
using Cybevel.Core.Security;
using CableAssembly.Passwords;

namespace CableAssembly.Pages
{
    /// <summary>
    /// Interaction logic for ApplicationPage.xaml
    /// </summary>
    public partial class ApplicationPage : WindowedControl, IPresenter<WindowedControl>, IPasswordSource, INavigationPage
    {
        /// <summary>
        /// Shared manager through which this page offers the login password box while it is shown.
        /// </summary>
        private readonly PasswordSourceManager passwordSourceManager;
        private readonly LoginPasswordTag loginPasswordTag;
        public WindowedControl CurrentContent { get; private set; }

        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr SetFocus(IntPtr hWnd);

        public ApplicationPage(PasswordSourceManager passwordSourceManager, LoginPasswordTag loginPasswordTag)
        {
            InitializeComponent();
            this.passwordSourceManager = passwordSourceManager;
            this.loginPasswordTag = loginPasswordTag;
        }

        public void Present(WindowedControl content)
        {
            CurrentContent = content;
            navContent.Content = content;
        }

        public void GoBack(WindowedControl previousContent)
        {
            // Do nothing for now
        }

        /// <summary>
        /// Returns a copy and then clears the box, so each entered password can be read only once.
        /// </summary>
        public SecureString GetPassword(string tag = null)
        {
            if (tag == null)
                throw new ArgumentNullException("Password tag cannot be null.");
            if (tag != loginPasswordTag.Tag)
                throw new ArgumentException("No matching password with tag " + tag + ".");
            // Copy first, because clearing the box afterwards would otherwise empty the returned
            // value.
            SecureString result = loginPasswordBox.SecurePassword.Copy();
            loginPasswordBox.Clear();
            return result;
        }

        /// <summary>
        /// Nothing is kept beyond the box, so this only validates the tag.
        /// </summary>
        public void ClearPassword(string tag = null)
        {
            if (tag == null)
                throw new ArgumentNullException("Password tag cannot be null.");
            if (tag != loginPasswordTag.Tag)
                throw new ArgumentException("No matching password with tag " + tag + ".");
        }

        /// <summary>
        /// Clears both fields so credentials never remain in the flyout after it closes.
        /// </summary>
        private void Flyout_Closed(object sender, object e)
        {
            loginUsernameTextBox.Clear();
            loginPasswordBox.Clear();
        }

        private void LoginUsernameTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // The check below is an attempt to resolve the issue with the focus on the login flyout after closing and reopening
            // Check to see if the item which has just been focused is the flyout presenter (if it focused an actual item in the flyout then don't fix focus)
            IInputElement item = FocusManager.GetFocusedElement(ParentWindow);
            // Only when focus landed on the presenter itself; focus on a real child is left alone.
            if (item != null && item.GetType() == typeof(global::ModernWpf.Controls.FlyoutPresenter))
            {
                // If the flyout presenter is focused then set an event after it gets focus to bring focus to the usernameTextBox instead
                ((global::ModernWpf.Controls.FlyoutPresenter)item).GotFocus += FlyoutPresenter_GotFocus;
            }
        }

        /// <summary>
        /// One-shot handler: it detaches itself so focus is redirected only once per reopen.
        /// </summary>
        private void FlyoutPresenter_GotFocus(object sender, RoutedEventArgs e)
        {
            global::ModernWpf.Controls.FlyoutPresenter fp = (global::ModernWpf.Controls.FlyoutPresenter)sender;
            // Remove the event
            fp.GotFocus -= FlyoutPresenter_GotFocus;

            // Have the window take the focus
            SetFocus(((System.Windows.Interop.HwndSource)PresentationSource.FromVisual(fp)).Handle);
            // Focus the username textbox
            loginUsernameTextBox.Focus();
        }

        /// <summary>
        /// Must pair with HandleNavigatingTo; unregistering without a prior register throws.
        /// </summary>
        public void HandleNavigatingFrom()
        {
            // Remove this application page as the password source for the LoginPasswordTag
            passwordSourceManager.Unregister(this, loginPasswordTag.Tag);
        }

        /// <summary>
        /// Registering twice without navigating away throws in the manager.
        /// </summary>
        public void HandleNavigatingTo()
        {
            // Add this application page as the password source for the LoginPasswordTag
            passwordSourceManager.Register(this, loginPasswordTag.Tag);
        }
    }
}
