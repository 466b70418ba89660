// Stand-in for Cybevel.Core.Security.WebView2XNSLoginService of the maker's core library.
using System.Runtime.CompilerServices;
using System.Text.Json;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;

namespace Cybevel.Core.Security
{
    /// <summary>
    /// Logs a WebView2 in to the XNS web pages with the token of an XNS login: the token is put into the page's
    /// local storage under the key <c>token</c>, for the current document and for every document loaded afterwards.
    /// </summary>
    public class WebView2XNSLoginService
    {
        private readonly ConditionalWeakTable<CoreWebView2, string> loginScripts = new ConditionalWeakTable<CoreWebView2, string>();

        public async Task LoginAsync(IWebView2 webView, string token)
        {
            await webView.EnsureCoreWebView2Async(null);
            CoreWebView2 core = webView.CoreWebView2;
            string script = $"window.localStorage.setItem('token', {JsonSerializer.Serialize(token)});";
            if (loginScripts.TryGetValue(core, out string? previousScriptId))
            {
                core.RemoveScriptToExecuteOnDocumentCreated(previousScriptId);
            }

            loginScripts.AddOrUpdate(core, await core.AddScriptToExecuteOnDocumentCreatedAsync(script));
            await core.ExecuteScriptAsync(script);
        }
    }
}
