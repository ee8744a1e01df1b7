using System;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// Routes callback URIs to registered handlers by callback name.
    /// </summary>
    public interface IGreenBoxRedirectsHandlerService
    {
        /// <summary>
        /// Returns true only when a registered handler took the URI.
        /// </summary>
        bool HandleGbRedirects(string uri);
        /// <summary>
        /// Register a custom handler for a callback URL that has a custom format or is not in the form of an SDK callback
        /// </summary>
        /// <param name="gbCallback">callback URI string that contains a custom format (e.g. "_gbcallback_auth_wv")</param>
        /// <param name="action">action to be performed when callback URI is redirected</param>
        void AddCustomHandler(string gbCallback, Action<string> action);
        /// <summary>
        /// Add/Register an specific greenbox callback handler.
        /// </summary>
        /// <param name="gbCallback">gg callback uri string (e.g. "unenroll")</param>
        /// <param name="action"></param>
        void AddGbRedirectHandler(string gbCallback, Action<string> action);
    }
}
