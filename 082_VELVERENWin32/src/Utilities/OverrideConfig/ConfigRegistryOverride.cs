/*
 * Reads, deletes and waits on configuration override values kept as named values under one fixed
 * registry subkey. Reads open the subkey read-only and turn any failure into a logged null, so
 * callers see a missing override and a broken one the same way. Deletion opens the base key first
 * and the subkey writable, and its errors are not caught here. The pause method polls the override
 * as a bool through the generic GetValue extension, which this class supports by implementing
 * IObjectMap.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.RegistryManager;
using EvviNo.Hub.Common;
using EvviNo.Hub.Common.Extensions;

namespace VELVEREN.Win32.Utilities.OverrideConfig
{
    public class ConfigRegistryOverride : IOverrideConfig, IObjectMap
    {
        private readonly IRegistryManager registryManager;
        private readonly ILogger<ConfigRegistryOverride> logger;

        public ConfigRegistryOverride(IRegistryManager registryManager, ILogger<ConfigRegistryOverride> logger)
        {
            this.registryManager = registryManager;
            this.logger = logger;
        }

        public object GetValue(string name)
        {
            // Null, empty or whitespace names return null without touching the registry.
            if(string.IsNullOrWhiteSpace(name))
            {
                return null;
            }
            const string configRegistryPath = "SOFTWARE\\LANVAREN\\ConfigOverride";

            try
            {
                // The read opens the subkey read-only and straight from the registry manager, not
                // through the base key that deletion opens.
                using(var configRegistryKey = registryManager.OpenSubKey(configRegistryPath, false))
                {
                    // A missing subkey falls through to the final null, the same result as a
                    // missing value.
                    if(configRegistryKey != null)
                    {
                        return registryManager.GetValue(configRegistryKey, name);
                    }
                }
            }
            catch(Exception e)
            {
                logger.LogError(e, "Unable to get or convert override value.");
            }

            return null;
        }

        public void DeleteValue(string name)
        {
            const string configRegistryPath = "SOFTWARE\\LANVAREN\\ConfigOverride";
            logger.LogInformation("Deleting config override: {name}", name);
            using(var localMachine = registryManager.OpenBaseKey())
            {
                using(var registryKey = registryManager.OpenSubKey(localMachine, configRegistryPath, true))
                {
                    // The value is deleted only if it exists, so deleting an override that is not
                    // set is a no-op.
                    if(registryKey != null && registryManager.HasValue(registryKey, name))
                    {
                        registryManager.DeleteValue(registryKey, name, false);
                    }
                }
            }
        }

        public async Task PauseExecutionOnOverrideAsync(string name)
        {
            // The loop polls every 500 ms while the override reads true, and stops once it is
            // false, missing or unreadable (default false). It logs on polls 0, 10, 20 and so on,
            // which is about once every 5 seconds.
            for (int count = 0; this.GetValue<bool>(name, false); count++) //If override value exists execution pauses
            {
                if (count % 10 == 0)
                {
                    logger.LogInformation("Execution paused on config override {name}", name);
                }
                await Task.Delay(TimeSpan.FromMilliseconds(500)).ConfigureAwait(false);
            }
        }
    }
}
