using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using EvviNo.Hub.Logging;

namespace VELVEREN.Win32.Utilities.ProxyHelper
{
    /// <summary>
    /// Discovers the proxy for a destination (Inet, WinHttp, PAC) and caches it per host in the registry.
    /// </summary>
    public class ProxyHelper : IProxyHelper
    {
        // Registry key holding one value per host: the proxy last discovered for it.
        private const string ProxyCacheKey = @"SOFTWARE\LANVAREN\Proxy";

        private const int WinHttpAccessTypeNoProxy = 1;

        private const int WinHttpAutoProxyConfigUrl = 0x00000002;

        private readonly ISystemProxyWrapper systemProxyWrapper;

        private readonly IRegistryManager registryManager;

        private readonly IIpcHelper ipcHelper;

        private readonly IHelper helper;

        private readonly ILogger<ProxyHelper> logger;

        public ProxyHelper(ISystemProxyWrapper systemProxyWrapper, IRegistryManager registryManager, IIpcHelper ipcHelper, IHelper helper)
            : this(systemProxyWrapper, registryManager, ipcHelper, helper, Log.CreateLogger<ProxyHelper>())
        {
        }

        public ProxyHelper(ISystemProxyWrapper systemProxyWrapper, IRegistryManager registryManager, IIpcHelper ipcHelper, IHelper helper, ILogger<ProxyHelper> logger)
        {
            this.systemProxyWrapper = systemProxyWrapper;
            this.registryManager = registryManager;
            this.ipcHelper = ipcHelper;
            this.helper = helper;
            this.logger = logger;
        }

        public Uri DiscoverProxy(Uri destinationUrl, bool isLoadCacheProxy = true)
        {
            if (isLoadCacheProxy)
            {
                var cachedProxy = GetHostProxyFromRegistry(destinationUrl.Host);
                if (!string.IsNullOrEmpty(cachedProxy))
                {
                    return ToProxyUri(cachedProxy);
                }
            }

            var proxy = helper.IsSystemContext ? GetINetProxyThroughIpc(destinationUrl) : GetInetProxy(destinationUrl);
            return StoreDiscoveredProxy(destinationUrl, proxy);
        }

        public async Task<Uri> DiscoverProxyAsync(Uri destinationUrl, bool isLoadCacheProxy = true)
        {
            if (isLoadCacheProxy)
            {
                var cachedProxy = GetHostProxyFromRegistry(destinationUrl.Host);
                if (!string.IsNullOrEmpty(cachedProxy))
                {
                    return ToProxyUri(cachedProxy);
                }
            }

            var proxy = helper.IsSystemContext
                ? await GetINetProxyThroughIpcAsync(destinationUrl).ConfigureAwait(false)
                : await GetInetProxyAsync(destinationUrl).ConfigureAwait(false);
            return StoreDiscoveredProxy(destinationUrl, proxy);
        }

        public string GetInetProxy(Uri destinationUri)
        {
            try
            {
                var proxy = systemProxyWrapper.GetProxy(systemProxyWrapper.GetSystemWebProxy(), destinationUri);
                return ProxyOrNull(proxy, destinationUri);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to get the Inet proxy for {destinationUri}", destinationUri);
            }

            return null;
        }

        public async Task<string> GetInetProxyAsync(Uri destinationUri)
        {
            try
            {
                var proxy = await systemProxyWrapper.GetProxyAsync(systemProxyWrapper.GetSystemWebProxy(), destinationUri).ConfigureAwait(false);
                return ProxyOrNull(proxy, destinationUri);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to get the Inet proxy for {destinationUri}", destinationUri);
            }

            return null;
        }

        public Uri GetWinHttpProxy()
        {
            var proxyInfo = new WinHttpEntity.WinhttpProxyInfo();
            try
            {
                if (!systemProxyWrapper.WinHttpGetDefaultProxyConfiguration(ref proxyInfo))
                {
                    logger.LogError("WinHttpGetDefaultProxyConfiguration failed with error {errorCode}", systemProxyWrapper.GetLastError());
                    return null;
                }

                var proxy = proxyInfo.lpszProxy == IntPtr.Zero ? null : Marshal.PtrToStringUni(proxyInfo.lpszProxy);
                logger.LogDebug("WinHttp proxy : {proxy}", proxy);

                // The list may hold several entries ("http=host:port;https=host:port"): the first one is used.
                var firstProxy = proxy?.Split(';')[0].Trim();
                if (firstProxy != null && firstProxy.Contains("=") && !firstProxy.Contains("://"))
                {
                    firstProxy = firstProxy.Substring(firstProxy.IndexOf('=') + 1);
                }

                return string.IsNullOrEmpty(firstProxy) ? null : ToProxyUri(firstProxy);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to get the WinHttp proxy");
            }
            finally
            {
                FreeWinHttpString(proxyInfo.lpszProxy);
                FreeWinHttpString(proxyInfo.lpszProxyBypass);
            }

            return null;
        }

        public string GetProxyForUrlUsingPac(string destinationUrl, string pacUri)
        {
            var session = IntPtr.Zero;
            var proxyInfo = new WinHttpEntity.WinhttpProxyInfo();
            try
            {
                session = systemProxyWrapper.WinHttpOpen("ProxyHelper", WinHttpAccessTypeNoProxy, IntPtr.Zero, IntPtr.Zero, 0);
                if (session == IntPtr.Zero)
                {
                    logger.LogError("WinHttpOpen failed with error {errorCode}", systemProxyWrapper.GetLastError());
                    return null;
                }

                var options = new WinHttpEntity.WinhttpAutoproxyOptions
                {
                    dwFlags = WinHttpAutoProxyConfigUrl,
                    lpszAutoConfigUrl = pacUri,
                    fAutoLogonIfChallenged = true
                };

                if (!systemProxyWrapper.WinHttpGetProxyForUrl(session, destinationUrl, ref options, ref proxyInfo))
                {
                    logger.LogError("WinHttpGetProxyForUrl failed for {destinationUrl} with error {errorCode}", destinationUrl, systemProxyWrapper.GetLastError());
                    return null;
                }

                return proxyInfo.lpszProxy == IntPtr.Zero ? null : Marshal.PtrToStringUni(proxyInfo.lpszProxy);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to get the proxy from the PAC file {pacUri}", pacUri);
            }
            finally
            {
                FreeWinHttpString(proxyInfo.lpszProxy);
                FreeWinHttpString(proxyInfo.lpszProxyBypass);
                if (session != IntPtr.Zero)
                {
                    systemProxyWrapper.WinHttpCloseHandle(session);
                }
            }

            return null;
        }

        public string GetINetProxyThroughIpc(Uri destinationUri)
        {
            try
            {
                return ipcHelper.DelegateToIpc(CreateProxyRequest(destinationUri))?.Response?.ToString();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to get the Inet proxy through ipc for {destinationUri}", destinationUri);
            }

            return null;
        }

        public async Task<string> GetINetProxyThroughIpcAsync(Uri destinationUri)
        {
            try
            {
                var response = await ipcHelper.DelegateToIpcAsync(CreateProxyRequest(destinationUri)).ConfigureAwait(false);
                return response?.Response?.ToString();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to get the Inet proxy through ipc for {destinationUri}", destinationUri);
            }

            return null;
        }

        public string GetHostProxyFromRegistry(string hostName)
        {
            try
            {
                using (var baseKey = registryManager.OpenBaseKey())
                using (var proxyKey = registryManager.OpenSubKey(baseKey, ProxyCacheKey))
                {
                    return proxyKey == null ? null : registryManager.GetValue(proxyKey, hostName)?.ToString();
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to read the cached proxy of {hostName}", hostName);
            }

            return null;
        }

        public void CacheHostProxyToRegistry(string hostName, string proxy)
        {
            try
            {
                using (var baseKey = registryManager.OpenBaseKey())
                using (var proxyKey = registryManager.OpenSubKey(baseKey, ProxyCacheKey, true) ?? registryManager.CreateSubKey(baseKey, ProxyCacheKey))
                {
                    registryManager.SetValue(proxyKey, hostName, proxy);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to cache the proxy of {hostName}", hostName);
            }
        }

        public async Task RefreshRegistryProxyAsync(string destinationUri = "")
        {
            try
            {
                string[] hostNames;
                if (!string.IsNullOrEmpty(destinationUri))
                {
                    hostNames = new[] { new Uri(destinationUri).Host };
                }
                else
                {
                    using (var baseKey = registryManager.OpenBaseKey())
                    using (var proxyKey = registryManager.OpenSubKey(baseKey, ProxyCacheKey))
                    {
                        hostNames = proxyKey == null ? new string[0] : registryManager.GetValueNames(proxyKey);
                    }
                }

                foreach (var hostName in hostNames)
                {
                    var proxy = await DiscoverProxyAsync(new Uri("https://" + hostName), false).ConfigureAwait(false);
                    if (proxy == null)
                    {
                        // No proxy any more for this host: drop the stale entry.
                        registryManager.DeleteValue(ProxyCacheKey, hostName, false);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to refresh the registry proxy");
            }
        }

        private Uri StoreDiscoveredProxy(Uri destinationUrl, string proxy)
        {
            var proxyUri = string.IsNullOrEmpty(proxy) ? GetWinHttpProxy() : ToProxyUri(proxy);
            logger.LogDebug("Proxy discovered for {host} : {proxy}", destinationUrl.Host, proxyUri);
            if (proxyUri != null)
            {
                CacheHostProxyToRegistry(destinationUrl.Host, proxyUri.ToString());
            }

            return proxyUri;
        }

        private static IpcEntity CreateProxyRequest(Uri destinationUri)
        {
            return new IpcEntity
            {
                IpcTypes = IpcTypes.ProxyInformation,
                RequestObject = destinationUri.ToString()
            };
        }

        // The system proxy hands back the destination itself when it is reached directly.
        private static string ProxyOrNull(Uri proxy, Uri destinationUri)
        {
            return proxy == null || proxy == destinationUri ? null : proxy.ToString();
        }

        private static Uri ToProxyUri(string proxy)
        {
            return new Uri(proxy.Contains("://") ? proxy : "http://" + proxy);
        }

        private static void FreeWinHttpString(IntPtr value)
        {
            if (value != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(value);
            }
        }
    }
}
