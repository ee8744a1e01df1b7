using System;
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.Utilities.FeatureHelper
{
    /// <summary>
    /// Reads and writes the agent's feature values: named values under HKLM\SOFTWARE\LANVAREN\Feature
    /// (or under another base key that the caller names).
    /// </summary>
    public class FeatureHelperInternal : IFeatureHelperInternal
    {
        public const string FeatureBaseRegKey = "SOFTWARE\\LANVAREN\\Feature";

        private readonly IRegistryManager registryManager;
        private readonly ILogger<FeatureHelperInternal> logger;

        public FeatureHelperInternal(IRegistryManager registryManager, ILogger<FeatureHelperInternal> logger)
        {
            Enforce.NotNull(registryManager, nameof(registryManager));
            this.registryManager = registryManager;
            this.logger = logger;
        }

        public bool TryGetFeatureKeyValue<T>(string featureKey, out T value) => TryGetFeatureKeyValue(FeatureBaseRegKey, featureKey, out value);

        public bool SetFeatureKeyValue(string featureKey, object value) => SetFeatureKeyValue(FeatureBaseRegKey, featureKey, value);

        /// <summary>
        /// Sets the value; a null value deletes it. False when the registry could not be written.
        /// </summary>
        public bool SetFeatureKeyValue(string baseKeyPath, string featureKey, object value)
        {
            Enforce.NotNullOrEmpty(featureKey, nameof(featureKey));
            try
            {
                using (RegistryKey baseKey = registryManager.CreateSubKey(baseKeyPath, true))
                {
                    if (value == null)
                    {
                        logger.LogInformation("Deleting feature value. Path: '{baseKey}' Value name: '{featureKey}'.", baseKeyPath, featureKey);
                        registryManager.DeleteValue(baseKey, featureKey, false);
                    }
                    else
                    {
                        logger.LogInformation("Setting feature value. Path: '{baseKey}' Value name: '{featureKey}'.", baseKeyPath, featureKey);
                        registryManager.SetValue(baseKey, featureKey, value);
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to set feature value. Path: '{baseKey}' Value name: '{featureKey}'.", baseKeyPath, featureKey);
            }

            return false;
        }

        public T GetFeatureKeyValue<T>(string featureKey, T defaultValue = default) => GetFeatureKeyValue(FeatureBaseRegKey, featureKey, defaultValue);

        public T GetFeatureKeyValue<T>(string baseKeyPath, string featureKey, T defaultValue = default) =>
            TryGetFeatureKeyValue(baseKeyPath, featureKey, out T value) ? value : defaultValue;

        private bool TryGetFeatureKeyValue<T>(string baseKeyPath, string featureKey, out T value)
        {
            Enforce.NotNullOrEmpty(featureKey, nameof(featureKey));
            value = default;
            try
            {
                using (RegistryKey baseKey = registryManager.OpenSubKey(baseKeyPath, false))
                {
                    if (registryManager.HasValue(baseKey, featureKey))
                    {
                        value = registryManager.GetValue<T>(baseKey, featureKey);
                        logger.LogDebug("FeatureKey: {featureKey}, Value: {value}", featureKey, value);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Unable to get feature key value {featureKey}.", featureKey);
            }

            return false;
        }
    }
}
