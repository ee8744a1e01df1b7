/*
 * Acts as the agent's web proxy, choosing a proxy for each destination. A lazy, semaphore-guarded
 * initialization loads manual proxy address, port and credentials from agent settings, plus the
 * DiscoverProxy feature flag. GetProxy and GetProxyAsync run that initialization on first use.
 * They return the manual Server if one is set. Otherwise, when the flag is on, they ask the proxy
 * helper to discover one. IsBypassed and Credentials build on the same state.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.ProxyHelper;
using Core.Business;
using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.Utilities
{
    /// <summary>
    /// Perform the atom current action for proxy.
    /// </summary>
    public class AwProxy : IWebProxy, IWebProxyAsync
    {
        /// <summary>
        /// Feature Helper for checking whether DiscoverProxy feature is enabled for the tenant.
        /// </summary>
        private readonly IFeatureHelper featureHelper;

        /// <summary>
        /// The agent setting business.
        /// </summary>
        private readonly IAgentSettingBusiness agentSettingBusiness;

        /// <summary>
        /// The proxy helper.
        /// </summary>
        private readonly IProxyHelper proxyHelper;

        /// <summary>
        /// lock object
        /// </summary>
        private readonly SemaphoreSlim initializationSync;

        private readonly ILogger<AwProxy> logger;

        private string username { get; set; }

        private string password { get; set; }

        private bool initialized = false;

        private bool isAgentInitialized = false;

        private bool isProxyDetectionEnabled;

        /// <summary>
        /// Constructor to initialize name value based on constructor arguments.
        /// </summary>
        /// <param name="proxyHelper">Proxy helper</param>
        /// <param name="featureHelper">Feature helper</param>
        /// <param name="agentSettingBusiness">parameter containing agent setting business</param>
        /// <param name="logger">Parameter containing the logger instance</param>
        public AwProxy(
            IProxyHelper proxyHelper,
            IFeatureHelper featureHelper,
            IAgentSettingBusiness agentSettingBusiness,
            ILogger<AwProxy> logger)
        {
            this.agentSettingBusiness = agentSettingBusiness;
            this.proxyHelper = proxyHelper;
            this.featureHelper = featureHelper;
            this.logger = logger;
            // A count of one lets only one caller run initialization at a time; the others wait
            // and then see the initialized flag.
            this.initializationSync = new SemaphoreSlim(1, 1);
        }

        public Uri Server { get; set; }

        /// <summary>
        /// Returns this same instance, so the wrapper and its IWebProxy view share state.
        /// </summary>
        public IWebProxy WebProxy
        {
            get
            {
                return this;
            }
        }

        public async Task InitializeAsync()
        {
            this.logger.LogDebug("Initializing");

            await this.initializationSync.WaitAsync().ConfigureAwait(false);

            try
            {
                // This second check inside the lock stops waiting callers from reloading settings
                // after the first caller has finished.
                if (initialized)
                {
                    return;
                }

                this.logger.LogDebug("Initializing. Getting settings from db.");
                var settingsLoaded = true;
                try
                {
                    // Pull values from db.
                    isAgentInitialized = await agentSettingBusiness.GetSettingAsync("InitializationStatus", false).ConfigureAwait(false);
                    // Manual settings are read only when an AutoDetectProxy row exists and its
                    // value is not exactly "true" (case-sensitive). A missing row or "true" leaves
                    // Server and the credentials unset.
                    var autoDetectProxyAgentSettingModel = await this.agentSettingBusiness.GetSettingsAsync("AutoDetectProxy").ConfigureAwait(false);
                    if (autoDetectProxyAgentSettingModel != null && !autoDetectProxyAgentSettingModel.Value.Equals("true"))
                    {
                        var serverNameAgentSettingModel = await this.agentSettingBusiness.GetSettingsAsync("ProxyServerAddress").ConfigureAwait(false);
                        if (serverNameAgentSettingModel != null)
                        {
                            var portAgentSettingModel = await this.agentSettingBusiness.GetSettingsAsync("ProxyPort").ConfigureAwait(false);
                            if ((!string.IsNullOrEmpty(serverNameAgentSettingModel.Value)) && (!string.IsNullOrEmpty(portAgentSettingModel?.Value)))
                            {
                                Server = new Uri("http://" + serverNameAgentSettingModel.Value + ":" + portAgentSettingModel.Value);
                                this.logger.LogDebug("Manual Proxy Setup through Agent. Proxy Uri - {server}.", Server);
                            }
                            else
                            {
                                this.logger.LogDebug("No manual Proxy Setup through Agent.");
                            }
                        }

                        var proxyUsernameAgentSettingModel = await this.agentSettingBusiness.GetSettingsAsync("ProxyUsername").ConfigureAwait(false);
                        var proxyPasswordAgentSettingModel = await this.agentSettingBusiness.GetSettingsAsync("ProxyPassword").ConfigureAwait(false);

                        // Credentials are stored only when both values are present and non-empty.
                        // Otherwise username and password stay null.
                        if (proxyUsernameAgentSettingModel != null && proxyPasswordAgentSettingModel != null && (!string.IsNullOrEmpty(proxyUsernameAgentSettingModel.Value)) && (!string.IsNullOrEmpty(proxyPasswordAgentSettingModel.Value)))
                        {
                            username = proxyUsernameAgentSettingModel.Value;
                            password = proxyPasswordAgentSettingModel.Value;
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.logger.LogError(ex, "Failed to fetch Proxy settings from db. Reason: {failureReason}", ex.Message);
                    // Leaving settingsLoaded false keeps initialized false, so the next GetProxy
                    // or GetProxyAsync call repeats the whole initialization.
                    settingsLoaded = false;
                }

                // Pull Feature Flag from Platform.
                isProxyDetectionEnabled = await this.featureHelper.IsFeatureEnabledAsync("DiscoverProxy").ConfigureAwait(false);
                // The feature flag is fetched even when the settings failed to load. An exception
                // from that fetch is not caught here; it leaves initialized unchanged and reaches
                // the caller after the semaphore is released.
                this.logger.LogDebug("Proxy Detection Flag set to {isProxyDetectionEnabled}", isProxyDetectionEnabled);
                initialized = settingsLoaded;
            }
            finally
            {
                // Releasing in finally means a failed initialization does not block later callers
                // on the semaphore.
                this.initializationSync.Release();
            }
        }

        public Uri GetProxy(Uri destination)
        {
            if (!this.initialized)
            {
                // The synchronous path blocks the calling thread until the async initialization
                // finishes.
                this.InitializeAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            }

            var proxy = this.Server;
            // A manually set Server always takes precedence. Discovery runs only when no Server is
            // set and the DiscoverProxy flag is on; otherwise null is returned.
            if (this.Server == null && this.isProxyDetectionEnabled)
            {
                // Do proxy detection.
                proxy = this.proxyHelper.DiscoverProxy(destination, this.isAgentInitialized);
            }

            return proxy;
        }

        public async Task<Uri> GetProxyAsync(Uri destinationUri)
        {
            if (!this.initialized)
            {
                await this.InitializeAsync().ConfigureAwait(false);
            }

            var proxy = this.Server;
            if (this.Server == null && this.isProxyDetectionEnabled)
            {
                // Do proxy detection.
                proxy = await this.proxyHelper.DiscoverProxyAsync(destinationUri, isAgentInitialized).ConfigureAwait(false);
            }

            return proxy;
        }

        public bool IsBypassed(Uri host)
        {
            // A destination counts as bypassed exactly when no proxy is chosen for it, so this can
            // also trigger initialization and discovery.
            return GetProxy(host) == null;
        }

        public ICredentials Credentials
        {
            get
            {
                // Each read returns a new credential built from the stored username and password,
                // and assignments through the setter are discarded.
                return new NetworkCredential(username, password);
            }

            set
            {
            }
        }
    }
}
