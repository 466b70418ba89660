/*
 * Maps a run-test view model to a matching WPF view, handing the stored WebView2 environment and
 * helper only to the measurement view.
 */
using System;

using Microsoft.Web.WebView2.Core;

using CableAssembly.UI;
using CableAssembly.ViewModels;

namespace CableAssembly.Views
{
    public class RunTestViewFactory
    {
        private readonly CoreWebView2Environment webEnvironment;
        private readonly WebViewHelper webViewHelper;

        public RunTestViewFactory(CoreWebView2Environment webEnvironment, WebViewHelper webViewHelper)
        {
            this.webEnvironment = webEnvironment;
            this.webViewHelper = webViewHelper;
        }

        public object CreateRunTestView(IRunTestViewModel runTestViewModel)
        {
            // Matching is by the view model's runtime type, so any other implementation throws
            // NotImplementedException, and the polarity view needs no dependencies.
            return runTestViewModel switch
            {
                RunMeasurementTestViewModel => new RunMeasurementTestView(webEnvironment, webViewHelper),
                RunPolarityTestViewModel => new RunPolarityTestView(),
                _ => throw new NotImplementedException()
            };
        }
    }
}
