using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;

namespace CableAssembly.UI
{
    /// <summary>
    /// Provides a helper handler of creating and constructing the right WebView based on the current OS version.
    /// </summary>
    public class WebViewHelper
    {
        private readonly bool webView2CompositionControlSupported;

        /// <summary>
        /// The OS check runs once per helper; every view it creates uses the same control type.
        /// </summary>
        public WebViewHelper()
        {
            // https://learn.microsoft.com/en-us/microsoft-edge/webview2/how-to/visualhosting#windows-versions
            // WebView2CompositionControl for Windows Server 2019 is available from Microsoft.Web.WebView2 version 1.0.2651
            webView2CompositionControlSupported = Environment.OSVersion.Version >= new Version(10, 0, 17763);
        }

        /// <summary>
        /// Creates a WebView, sets its binding, adds it to the host, and returns it.
        /// </summary>
        /// <param name="host">The WebView host.</param>
        /// <param name="webEnvironment">The WebView environment.</param>
        /// <param name="bindingPath">The binding path for the WebView's source.</param>
        /// <returns>A WebView.</returns>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="webEnvironment"/> is null.</exception>
        public IWebView2 CreateWebView(Panel host, CoreWebView2Environment webEnvironment, string bindingPath)
        {
            if (webEnvironment is null)
            {
                throw new ArgumentNullException(nameof(webEnvironment));
            }

            IWebView2 webView;

            // A null or unresolvable source shows about:blank instead of leaving the view without
            // a page.
            Binding binding = new(bindingPath)
            {
                Mode = BindingMode.OneWay,
                TargetNullValue = "about:blank",
                FallbackValue = "about:blank"
            };

            // Sharing the environment's user data folder keeps every created view on the same
            // browser profile.
            CoreWebView2CreationProperties creationProperties = new CoreWebView2CreationProperties
            {
                UserDataFolder = webEnvironment.UserDataFolder
            };

            if (webView2CompositionControlSupported)
            {
                webView = new WebView2CompositionControl
                {
                    CreationProperties = creationProperties
                };

                // The binding must target the concrete control type, since the interface does not
                // expose a dependency property.
                _ = BindingOperations.SetBinding(webView as WebView2CompositionControl, WebView2CompositionControl.SourceProperty, binding);
            }
            else
            {
                webView = new WebView2
                {
                    CreationProperties = creationProperties
                };

                _ = BindingOperations.SetBinding(webView as WebView2, WebView2.SourceProperty, binding);
            }

            // Zoom is reset to 100% whichever control type was chosen.
            webView.ZoomFactor = 1;

            // The host must not be null; it is not checked and would throw here, after the view
            // was created.
            _ = host.Children.Add(webView as UIElement);

            return webView;
        }

        /// <summary>
        /// Clears the binding of a WebView's source.
        /// </summary>
        /// <param name="webView">The WebView.</param>
        public void ClearWebViewBinding(IWebView2 webView)
        {
            // Navigating to about:blank first stops the current page before the binding is
            // removed.
            try
            {
                webView.Source = new Uri("about:blank");
            }
            catch (ObjectDisposedException)
            {
                // The WebView may already be disposed when closing, so this can be ignored.
                // The window isn't going to be shown to the user again anyway.
            }

            // Only the two known control types have their binding cleared; any other
            // implementation just gets the blank page.
            if (webView is WebView2CompositionControl webView2CompositionControl)
            {
                BindingOperations.ClearBinding(webView2CompositionControl, WebView2CompositionControl.SourceProperty);
            }
            else if (webView is WebView2 webView2)
            {
                BindingOperations.ClearBinding(webView2, WebView2.SourceProperty);
            }
        }
    }
}
