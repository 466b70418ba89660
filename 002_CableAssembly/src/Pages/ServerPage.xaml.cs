using System;
using System.Windows;
using CableAssembly.UI;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Cybevel.Core.Presentation;
using Cybevel.Core.Security;

namespace CableAssembly.Pages
{

    public partial class ServerPage : WindowedControl, ITokenHandler, INavigationPage
    {
        /// <summary>
        /// Stays null when no CoreWebView2Environment is given. The login paths below then never
        /// reach the service.
        /// </summary>
        private readonly IWebView2 serverWebView;
        private readonly WebView2XNSLoginService webView2XNSLoginService;
        private string token;

        public ServerPage(
            CoreWebView2Environment webEnvironment,
            WebView2XNSLoginService webView2XNSLoginService,
            WebViewHelper webViewHelper)
        {
            InitializeComponent();

            token = null;
            this.webView2XNSLoginService = webView2XNSLoginService;

            if (webEnvironment != null)
            {
                serverWebView = webViewHelper.CreateWebView(serverWebViewHost, webEnvironment, "URL");
                serverWebView.NavigationStarting += ServerWebView_NavigationStarting;
            }
        }

        /// <summary>
        /// A pending token is consumed on the first navigation after it arrives. Clearing it
        /// afterwards stops later navigations from logging in again.
        /// </summary>
        private async void ServerWebView_NavigationStarting(
            object sender,
            CoreWebView2NavigationStartingEventArgs e)
        {
            // The login service depends on serverWebView.NavigationStarting to login to gDrive
            if (string.IsNullOrEmpty(token) == false)
            {
                await webView2XNSLoginService.LoginAsync(serverWebView, token);
                token = null;
            }
        }

        #region Interface Implementations

        /// <summary>
        /// Only stores the token. The login happens on the next navigation start or when this page
        /// is shown, whichever comes first.
        /// </summary>
        public void HandleToken(string token)
        {
            this.token = token;
        }

        public void HandleNavigatingFrom()
        {
            // Intentionally left blank
        }

        /// <summary>
        /// With no pending token, showing the page does nothing, so the current web session is
        /// kept.
        /// </summary>
        public async void HandleNavigatingTo()
        {
            if (string.IsNullOrEmpty(token))
            {
                return;
            }

            // The login service depends on serverWebView.NavigationStarting to login to gDrive; however,
            // NavigationStarting is not triggered by the navigation from the previous page.
            // Therefore, force a login event here.
            bool hostIsInitialized = serverWebView is FrameworkElement frameworkElement && frameworkElement.IsInitialized;
            // If the host is not initialized yet, the token stays pending, and the
            // NavigationStarting handler uses it later.
            if (hostIsInitialized && serverWebView.CoreWebView2 is not null)
            {
                await webView2XNSLoginService.LoginAsync(serverWebView, token);
                token = null;

                // Reload after login to make sure the web view displays properly
                serverWebView.Reload();
            }
        }

        #endregion

    }

}
