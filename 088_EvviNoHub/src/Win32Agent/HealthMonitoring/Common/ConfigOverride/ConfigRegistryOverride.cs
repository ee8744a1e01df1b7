/*
 * Reads a configuration override from the registry. It opens the base key, then the subkey at
 * Constants.OverrideConfigKeyPath, and returns the value named by the requested key, converted to
 * a string. A null or empty key, a missing subkey and any exception all give an empty string, and
 * the exception is logged first. Callers therefore cannot tell an absent override from an empty
 * one.
 */
using System;
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Entity;
using Microsoft.Win32;
namespace EvviNo.Hub.Win32Agent.HealthMonitoring.Common.ConfigOverride
{
    public class ConfigRegistryOverride : IOverrideConfig
    {
        private readonly IRegistryManager registryWrapper;
        private readonly ILogger<ConfigRegistryOverride> logger;

        public ConfigRegistryOverride(IRegistryManager registryWrapper, ILogger<ConfigRegistryOverride> logger)
        {
            this.registryWrapper = registryWrapper;
            this.logger = logger;
        }

        public string GetConfigOverrideValue(string configKey)
        {
            string value = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(configKey))
                {
                    // Both using blocks dispose their keys even when the inner return leaves
                    // early.
                    using (RegistryKey basekey = registryWrapper.OpenBaseKey())
                    {
                        using (RegistryKey subKey = registryWrapper.OpenSubKey(basekey, Constants.OverrideConfigKeyPath))
                        {
                            if (subKey != null)
                            {
                                return Convert.ToString(registryWrapper.GetValue(subKey, configKey));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Unable to get feature key value.");
            }

            return value;
        }
    }
}
