/*
 * Serves as a workflow choice-value step that reads registry values from a path such as
 * "HKLM\SOFTWARE\Foo" and an optional value name. The first path segment chooses the hive. HKCU
 * reads go over IPC, and the other hives are read directly through the registry provider. If an
 * HKCR read finds nothing, the lookup is retried over IPC under SOFTWARE\Classes. Matches come
 * back as a JSON object whose "value" array lists name, type and data, with each entry's path set
 * to the path the caller passed in.
 */
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.RegistryOperation;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.RegistryProvider;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EvviNo.Hub.DeviceManagementResources.Registry
{
    /// <summary>
    /// A workflow step for reading registry key values.
    /// </summary>
    public class RegistryValueProvider : IChoiceValueProvider
    {
        private readonly IRegistryProvider registryProvider;
        /// <summary>
        /// Used only for the IPC reads, both plain HKCU reads and the HKCR fallback.
        /// </summary>
        private readonly IIpcHelper ipcHelper;
        private readonly ILogger<RegistryValueProvider> logger;

        public RegistryValueProvider(IRegistryProvider registryProvider, IIpcHelper ipcHelper, ILogger<RegistryValueProvider> logger)
        {
            this.registryProvider = registryProvider;
            this.ipcHelper = ipcHelper;
            this.logger = logger;
        }

        /// <summary>
        /// Gets the Registry details for the RegistryPath and Registry Key
        /// </summary>
        /// <param name="context">context</param>
        /// <param name="arguments">arguments should have registry path must have and should have key (registry name) value</param>
        /// <returns>Registy details</returns>
        public Task<JToken> GetValueAsync(StepExecutionContext context, params string[] arguments)
        {
            // Assumes at least one argument; an empty array throws IndexOutOfRangeException before
            // any read.
            var registryPath = arguments[0];
            // A missing second argument passes a null value name on to the provider or the IPC
            // request.
            var registryName = arguments.Length > 1 ? arguments[1] : null;
            return GetRegistryDetailsAsync(registryPath, registryName);
        }

        private async Task<JToken> GetRegistryDetailsAsync(string registryPath, string registryName)
        {
            // The hive comes from the text before the first backslash and the subkey from
            // everything after it. For "HKLM\SOFTWARE\Foo" that gives LocalMachine and
            // "SOFTWARE\Foo". A path with no backslash, such as "HKLM", gives an empty subkey.
            var registryHive = GetRegistryHive(registryPath.Split('\\')[0]);
            var separatorIndex = registryPath.IndexOf("\\", StringComparison.InvariantCulture);
            var subKeyName = separatorIndex > 0 ? registryPath.Substring(separatorIndex + 1) : string.Empty;

            IEnumerable<RegistryKeyDetails> registryKeyDetails;
            if (registryHive == RegistryHive.CurrentUser)
            {
                //read registry value from hkcu in ipc since we can not read hkcu value from service
                registryKeyDetails = await GetRegistryDetailsFromHkcuAsync(subKeyName, registryName).ConfigureAwait(false);
            }
            else
            {
                registryKeyDetails = registryProvider.GetRegistryDetails(subKeyName, registryName, registryHive);
            }

            // The fallback runs only when the direct HKCR read returns null. HKCU failures already
            // return null from the IPC helper and are not retried.
            if (registryKeyDetails == null && registryHive == RegistryHive.ClassesRoot)
            {
                //attempting to read registry value from hkcr(HKCR) in hkcu(SOFTWARE\Classes) in ipc since we can not read hkcu value from service
                subKeyName = "SOFTWARE\\Classes\\" + subKeyName;
                registryKeyDetails = await GetRegistryDetailsFromHkcuAsync(subKeyName, registryName).ConfigureAwait(false);
            }

            var resultObj = new JObject();
            if (registryKeyDetails != null)
            {
                // Each entry is rebuilt with Path set to the caller's full original path,
                // including the hive prefix, instead of the path the source reported.
                resultObj.Add("value", JToken.FromObject(registryKeyDetails.Select(x => new RegistryKeyDetails()
                {
                    Name = x.Name,
                    Type = x.Type,
                    Data = x.Data,
                    Path = registryPath
                })));
            }

            // When nothing was found, the result is an empty object with no "value" property.
            return JToken.FromObject(resultObj, new JsonSerializer { NullValueHandling = NullValueHandling.Ignore });
        }

        /// <summary>
        /// Gets the value from the hkcu based on the subkey and key
        /// </summary>
        /// <param name="subkey">subkey</param>
        /// <param name="key">key</param>
        /// <returns>value for the key</returns>
        private async Task<IEnumerable<RegistryKeyDetails>> GetRegistryDetailsFromHkcuAsync(string subkey, string key)
        {
            try
            {
                var registryObject = new IpcRegistryObject
                {
                    OperationType = IpcRegistryOperationType.GetRegistryValue,
                    SubkeyGeneral = subkey,
                    Key = key,
                };

                var entity = new IpcEntity { IpcTypes = IpcTypes.RegistryOperation, RequestObject = registryObject };

                // The request goes to another process, and the response is expected to be a JSON
                // array of RegistryKeyDetails.
                var registryResult = await ipcHelper.DelegateToIpcAsync(entity).ConfigureAwait(false);
                return JsonConvert.DeserializeObject<IEnumerable<RegistryKeyDetails>>(Convert.ToString(registryResult.Response));
            }
            catch (Exception ex)
            {
                // Any IPC or deserialization error is logged and turned into null, so a failed
                // read looks the same to the caller as a missing key.
                logger.LogError(ex, "Failed to read registry for - {key}", key);
                return null;
            }
        }

        /// <summary>
        /// Gets the registry hive for given hive string value
        /// </summary>
        /// <param name="hive">hive value</param>
        /// <returns>registry hive</returns>
        private RegistryHive GetRegistryHive(string hive)
        {
            // Matching ignores case and accepts both the short and the long hive names, so
            // "hkey_local_machine" and "HKLM" both give LocalMachine.
            switch (hive.ToLowerInvariant())
            {
                case "hkcr":
                case "hkey_classes_root":
                    return RegistryHive.ClassesRoot;

                case "hkcu":
                case "hkey_current_user":
                    return RegistryHive.CurrentUser;

                case "hku":
                case "hkey_users":
                    return RegistryHive.Users;

                case "hklm":
                case "hkey_local_machine":
                    return RegistryHive.LocalMachine;

                case "hkcc":
                case "hkey_current_config":
                    return RegistryHive.CurrentConfig;

                default:
                    return default(RegistryHive);
            }
        }
    }
}
