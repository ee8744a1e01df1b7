/*
 * Keeps the system account's BITS proxy in line with the internet proxy settings. A single-slot
 * semaphore serializes ConfigureBitsProxyAsync. The method runs only when a user is logged on and
 * the BitsAdmin feature flag is on, which it is by default. It reads the current BITS proxy,
 * builds the internet proxy with GetInetProxyConfig and compares the two as JSON. When they
 * differ, it copies the internet settings for the process identity's SID and then reads the BITS
 * proxy again. It returns true only when that copy reports success.
 */
using VELVEREN.Win32.Agent.Entity.BitsAdminProxy;
using VELVEREN.Win32.Utilities;
using Bitsadmin = VELVEREN.Win32.Utilities.Bitsadmin;
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;

namespace EvviNo.WUA.DorriVel.BitsAdminProxy
{
    public class BitsAdminProxyConfiguration : IConfigureBitsProxy
    {
        private readonly Bitsadmin.IPerformBitsRegistryOperation bitsRegistryOperation;
        private readonly Bitsadmin.IExecuteBitsAdmin executeBitsAdmin;
        private readonly IFeatureHelper featureHelper;
        private readonly Bitsadmin.IGetInetProxyConfig getInetProxyConfig;
        private readonly IHelper helper;
        private readonly ILogger<BitsAdminProxyConfiguration> logger;

        /// <summary>
        /// One slot keeps overlapping agent events from running two comparisons and copies at the
        /// same time.
        /// </summary>
        private readonly SemaphoreSlim lockObject = new SemaphoreSlim(1, 1);

        public BitsAdminProxyConfiguration(Bitsadmin.IPerformBitsRegistryOperation bitsRegistryOperation,
            Bitsadmin.IExecuteBitsAdmin executeBitsAdmin,
            IFeatureHelper featureHelper,
            Bitsadmin.IGetInetProxyConfig getInetProxyConfig,
           IHelper helper,
            ILogger<BitsAdminProxyConfiguration> logger)
        {
            this.executeBitsAdmin = executeBitsAdmin;
            this.featureHelper = featureHelper;
            this.getInetProxyConfig = getInetProxyConfig;
            this.bitsRegistryOperation = bitsRegistryOperation;
            this.helper = helper;
            this.logger = logger;
        }

        public async Task<bool> ConfigureBitsProxyAsync()
        {
            await lockObject.WaitAsync().ConfigureAwait(false);

            try
            {
                // With no logged-on user the method skips everything and returns false.
                if (helper.IsLoggedOn())
                {
                    if (!featureHelper.GetFeatureKeyValue("BitsAdmin", true))
                    {
                        logger.LogDebug("Bitsadmin feature flag is off....skipping bits configuration");
                        return false;
                    }

                    var currentBitsProxy = await executeBitsAdmin.GetBitsAdminProxyAsync(VELVEREN.Win32.Agent.Entity.BitsAdminProxy.Enum.SystemAccount.System).ConfigureAwait(false);
                    var systemProxy = this.GetInetProxyConfig();
                    // If either proxy read returns null, or the two match as JSON, nothing is
                    // copied and the method returns false.
                    if (currentBitsProxy != null && systemProxy != null && !currentBitsProxy.JsonCompare(systemProxy))
                    {
                        logger.LogInformation("INet settings are changed...configuring bits admin");
                        // The SID is the current process identity's (the system account's): the
                        // logged-on user's internet settings, read through the user's process, are
                        // copied into that account's hive, whose proxy BITS reads above.
                        var securityIdentifier = WindowsIdentity.GetCurrent().User;
                        if (securityIdentifier != null)
                        {
                            var registryOperationResult = await this.bitsRegistryOperation.CopyINetSettingsAsync(securityIdentifier.ToString()).ConfigureAwait(false);
                            // A null result or a false Value falls through to the final return of
                            // false.
                            if (registryOperationResult != null && registryOperationResult.Value)
                            {
                                logger.LogInformation("Bitsadmin proxy is set.");
                                // The value returned by this second read is not used.
                                await executeBitsAdmin.GetBitsAdminProxyAsync(VELVEREN.Win32.Agent.Entity.BitsAdminProxy.Enum.SystemAccount.System).ConfigureAwait(false);
                                return true;
                            }
                        }
                        else
                        {
                            logger.LogError("Sid is null...not able to set bits");
                            return false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and give false; the finally still releases the semaphore.
                logger.LogError(e, "Error while configuring bitsadmin ");
            }
            finally
            {
                this.lockObject.Release();
            }

            return false;
        }


        /// <summary>
        /// Builds a proxy description from the internet settings and returns null if the
        /// auto-detect, auto-script or manual proxy read is null, or if any read throws. An empty
        /// or whitespace manual proxy leaves both lists empty and skips the bypass read. Otherwise
        /// the manual proxy is split on spaces, so "a:80 b:8080" becomes two entries. When a manual
        /// proxy is set, a null bypass list makes the whole result null.
        /// </summary>
        public VELVEREN.Win32.Agent.Entity.BitsAdminProxy.BitsAdminProxy GetInetProxyConfig()
        {
            try
            {
                var autoProxyConfig = this.getInetProxyConfig.GetAutoDetectProxy();
                var autoScriptProxy = this.getInetProxyConfig.GetAutoScriptProxy();
                var proxyConfiguration = this.getInetProxyConfig.GetManualProxy();
                if (autoProxyConfig != null && autoScriptProxy != null && proxyConfiguration != null)
                {
                    var proxy = new VELVEREN.Win32.Agent.Entity.BitsAdminProxy.BitsAdminProxy
                    {
                        AutoDetect = autoProxyConfig,
                        AutoDiscoveryUrl = autoScriptProxy,
                        ProxyList = new(),
                        ProxyBypassList = new()
                    };

                    if (!string.IsNullOrWhiteSpace(proxyConfiguration))
                    {
                        proxy.ProxyList = proxyConfiguration.Split(' ').ToList();

                        var proxyException = this.getInetProxyConfig.GetProxyBypass();
                        if (proxyException == null)
                        {
                            return null;
                        }

                        proxy.ProxyBypassList = proxyException;
                    }

                    return proxy;
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "Error while getting inet proxy ");
            }

            return null;
        }
    }
}
