/*
 * Reports the current user's internet proxy settings in two ways. The first four getters send a
 * ProxyConfiguration request over IPC, naming the wanted ProxyUsage where one applies, and convert
 * the response text. The FromHkcu getters read the Internet Settings keys under HKEY_CURRENT_USER
 * directly, and only when the helper reports user context. Null means the value could not be
 * determined: no response, unusable data, not user context, or an exception. For the HKCU readers,
 * an empty string or list means the setting was read and is not set. Exceptions are logged, never
 * propagated.
 */
using System;
using System.Collections.Generic;
using VELVEREN.Win32.Agent.Entity.BitsAdminProxy.Enum;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Newtonsoft.Json;
using EvviNo.Hub.Logging;

namespace VELVEREN.Win32.Utilities.Bitsadmin
{
    public class InetProxyConfigHandler : IGetInetProxyConfig
    {
        #region instance members

        /// <summary>
        /// Carries the ProxyConfiguration requests for the IPC-based getters.
        /// </summary>
        private readonly IIpcHelper ipcHelper;

        private readonly IRegistryManager registryManager;

        /// <summary>
        /// Its IsUserContext flag gates every HKCU read in this class.
        /// </summary>
        private readonly IHelper helper;

        private readonly ILogger<InetProxyConfigHandler> logger;

        public InetProxyConfigHandler(IIpcHelper ipcHelper, IRegistryManager registryManager, IHelper helper)
            : this(ipcHelper, registryManager, helper, Log.CreateLogger<InetProxyConfigHandler>())
        {
        }

        public InetProxyConfigHandler(IIpcHelper ipcHelper, IRegistryManager registryManager, IHelper helper, ILogger<InetProxyConfigHandler> logger)
        {
            this.ipcHelper = ipcHelper;
            this.registryManager = registryManager;
            this.helper = helper;
            this.logger = logger;
        }

        #endregion

        /// <summary>
        ///     Method to get the autodetect proxy from ipc.
        /// </summary>
        /// <returns>The value whether autodetect or not.</returns>
        public bool? GetAutoDetectProxy()
        {
            try
            {
                // The response is converted to text. A missing response or Response gives null,
                // which TryParse then rejects.
                string autoDetectValue = ipcHelper.DelegateToIpc(
                                                      new IpcEntity()
                                                      {
                                                          IpcTypes = IpcTypes.ProxyConfiguration,
                                                          RequestObject = ProxyUsage.AUTODETECT
                                                      })
                                                 ?.Response?.ToString();
                // bool.TryParse accepts "True" or "false" in any letter case. Any other text,
                // including null, falls through to the null return.
                if (bool.TryParse(autoDetectValue, out bool autoDetect))
                {
                    return autoDetect;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while getting auto detect proxy");
            }

            return null;
        }

        /// <summary>
        ///  Method to get the auto script proxy from ipc.
        /// </summary>
        /// <returns>The auto script proxy.</returns>
        public string GetAutoScriptProxy()
        {
            try
            {
                // The response text is returned as is, so an empty string from IPC passes through
                // unchanged and a missing response gives null.
                return ipcHelper.DelegateToIpc(
                                            new IpcEntity()
                                            {
                                                IpcTypes = IpcTypes.ProxyConfiguration,
                                                RequestObject = ProxyUsage.AUTOSCRIPT
                                            })
                                        ?.Response?.ToString();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while getting auto script proxy");
            }

            return null;
        }

        /// <summary>
        ///  Method to get the manual proxy from ipc.
        /// </summary>
        /// <returns>The manual proxy.</returns>
        public string GetManualProxy()
        {
            try
            {
                // Same request shape as the auto script getter, with MANUAL as the request object.
                return ipcHelper.DelegateToIpc(
                                            new IpcEntity()
                                            {
                                                IpcTypes = IpcTypes.ProxyConfiguration,
                                                RequestObject = ProxyUsage.MANUAL
                                            })
                                        ?.Response?.ToString();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while getting manual proxy");
            }

            return null;
        }

        /// <summary>
        ///  Method to get the proxy bypass option.
        /// </summary>
        /// <returns>List of proxy bypass urls.</returns>
        public List<string> GetProxyBypass()
        {
            try
            {
                // This request sets only the IPC type and no RequestObject, and its response is
                // treated as a JSON array of strings.
                var bypassResponse = ipcHelper.DelegateToIpc(
                    new IpcEntity()
                    {
                        IpcTypes = IpcTypes.ProxyConfiguration
                    });

                if (bypassResponse?.Response != null)
                {
                    // A JSON array such as ["a","b"] becomes a two-item list. The text null
                    // deserializes to null, and malformed JSON throws into the catch, which also
                    // gives null.
                    return JsonConvert.DeserializeObject<List<string>>(bypassResponse.Response.ToString());
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while getting bypass for proxy");
            }

            return null;
        }

        /// <summary>
        ///     Method to get the autodetect proxy from hkcu.
        /// </summary>
        /// <returns>The value whether autodetect or not.</returns>
        public bool? GetAutoDetectProxyFromHkcu()
        {
            // Stays null outside user context, so that case looks the same to callers as a read
            // failure.
            bool? autoDetect = null;
            try
            {
                if (helper.IsUserContext)
                {
                    // In a user-context process HKEY_CURRENT_USER is that user's hive, and the
                    // view follows OS bitness as elsewhere.
                    RegistryView registryView = Environment.Is64BitOperatingSystem
                                                    ? RegistryView.Registry64
                                                    : RegistryView.Registry32;
                    using RegistryKey baseKey = registryManager.OpenBaseKey(RegistryHive.CurrentUser, registryView);
                    using RegistryKey subKey = registryManager.OpenSubKey(
                        baseKey,
                        @"Software\Microsoft\Windows\CurrentVersion\Internet Settings\Connections");
                    // The cast throws if the value exists but is not a byte array, and the catch
                    // turns that into null.
                    var connectionSetting = (byte[])registryManager.GetValue(subKey, "DefaultConnectionSettings");

                    // Index 8 is read below, so at least nine bytes are required; a shorter or
                    // missing value returns null.
                    if (connectionSetting == null || connectionSetting.Length < 9)
                    {
                        logger.LogDebug(
                            "Default connection settings value :{ConnString}. Connection Setting string is null or too short.",
                            connectionSetting);
                        return null;
                    }

                    // Only these four values at index 8 count as autodetect on, and every other
                    // value gives false.
                    switch (connectionSetting[8])
                    {
                        case 0x09:
                        case 0x0F:
                        case 0x0D:
                        case 0x0B:
                            {
                                logger.LogDebug(
                                        "Default connection settings value :{ConnString}. Autodetect is set in inet.",
                                        connectionSetting[8]);
                                autoDetect = true;
                                break;
                            }

                        default:
                            {
                                logger.LogDebug(
                                        "Default connection settings value :{ConnString}. Autodetect is not set in inet.",
                                        connectionSetting[8]);
                                autoDetect = false;
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error occured while getting autodetect config from hkcu.");
            }

            return autoDetect;
        }

        /// <summary>
        ///  Method to get the auto script proxy from hkcu.
        /// </summary>
        /// <returns>The auto script proxy.</returns>
        public string GetAutoScriptProxyFromHkcu()
        {
            // Stays null until a user-context read completes; an empty string means the value was
            // read and no script is set.
            string autoScript = null;

            try
            {
                if (helper.IsUserContext)
                {
                    RegistryView registryView = Environment.Is64BitOperatingSystem
                                                    ? RegistryView.Registry64
                                                    : RegistryView.Registry32;
                    using RegistryKey baseKey = registryManager.OpenBaseKey(RegistryHive.CurrentUser, registryView);
                    using RegistryKey subKey = registryManager.OpenSubKey(
                        baseKey,
                        @"Software\Microsoft\Windows\CurrentVersion\Internet Settings\Connections");
                    var connectionSetting = (byte[])registryManager.GetValue(subKey, "DefaultConnectionSettings");

                    if (connectionSetting == null || connectionSetting.Length < 9)
                    {
                        logger.LogDebug(
                            "Default connection settings value :{ConnString}. Connection Setting string is null or too short.",
                            connectionSetting);
                        return null;
                    }

                    // A different set of values at index 8 enables the script lookup. 0x0F and
                    // 0x0D appear both here and in the autodetect set, so both readers can report
                    // a setting for the same byte.
                    switch (connectionSetting[8])
                    {
                        case 0x05:
                        case 0x0F:
                        case 0x0D:
                        case 0x07:
                            {
                                using RegistryKey settingsKey = registryManager.OpenSubKey(
                                    baseKey,
                                    @"Software\Microsoft\Windows\CurrentVersion\Internet Settings");
                                // AutoConfigURL is read from the parent Internet Settings key, not
                                // from Connections, and a missing value gives an empty string.
                                var autoScriptValue = registryManager.GetValue(settingsKey, "AutoConfigURL");
                                autoScript = autoScriptValue != null ? autoScriptValue.ToString() : string.Empty;
                                logger.LogDebug("Autoscript is set in inet : {autoScript}", autoScript);
                                break;
                            }

                        // Values outside the set mean no script is configured, which is reported
                        // as an empty string.
                        default:
                            {
                                autoScript = string.Empty;
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error occured while getting autoscript config from hkcu.");
            }

            return autoScript;
        }

        /// <summary>
        ///  Method to get the manual proxy from hkcu.
        /// </summary>
        /// <returns>The manual proxy.</returns>
        public string GetManualProxyFromHkcu()
        {
            string manualProxy = null;

            try
            {
                if (helper.IsUserContext)
                {
                    RegistryView registryView = Environment.Is64BitOperatingSystem
                                                    ? RegistryView.Registry64
                                                    : RegistryView.Registry32;
                    using RegistryKey baseKey = registryManager.OpenBaseKey(RegistryHive.CurrentUser, registryView);
                    using RegistryKey subKey = registryManager.OpenSubKey(
                        baseKey,
                        @"Software\Microsoft\Windows\CurrentVersion\Internet Settings");

                    // ProxyEnable is compared through its text form, so a DWORD of 1 matches "1".
                    // A missing value or any other number leaves the manual proxy empty.
                    var proxyPowerFlag = registryManager.GetValue(subKey, "ProxyEnable")?.ToString();
                    if (proxyPowerFlag != null && proxyPowerFlag.Equals("1"))
                    {
                        // ProxyServer is returned as stored, without parsing, and a missing value
                        // gives an empty string.
                        var manualProxyValue = registryManager.GetValue(subKey, "ProxyServer");
                        manualProxy = manualProxyValue != null ? manualProxyValue.ToString() : string.Empty;
                        logger.LogDebug("Manual is set in inet : {manualProxy}", manualProxy);
                    }
                    else
                    {
                        manualProxy = string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error occured while getting manual proxy config from hkcu");
            }

            return manualProxy;
        }

        /// <summary>
        ///  Method to get the proxy bypass option.
        /// </summary>
        /// <returns>List of proxy bypass urls.</returns>
        public List<string> GetProxyBypassFromHkcu()
        {
            try
            {
                if (helper.IsUserContext)
                {
                    // Returned empty when ProxyOverride is missing or blank, unlike the null
                    // returned outside user context or on error.
                    List<string> bypass = new List<string>();
                    RegistryView registryView = Environment.Is64BitOperatingSystem
                                                    ? RegistryView.Registry64
                                                    : RegistryView.Registry32;
                    using RegistryKey baseKey = registryManager.OpenBaseKey(RegistryHive.CurrentUser, registryView);
                    using RegistryKey subKey = registryManager.OpenSubKey(
                        baseKey,
                        @"Software\Microsoft\Windows\CurrentVersion\Internet Settings");

                    string bypassUrls = registryManager.GetValue(subKey, "ProxyOverride")?.ToString();
                    if (!string.IsNullOrWhiteSpace(bypassUrls))
                    {
                        // Entries are not trimmed and empty pieces are kept, so "a;b;" yields a, b
                        // and an empty string.
                        string[] bypassValues = bypassUrls.Split(';');
                        bypass.AddRange(bypassValues);
                    }

                    return bypass;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error occured while getting bypass proxy from hkcu ");
            }

            return null;
        }
    }
}
