/*
 * Reads, writes and deletes feature flag values stored as named values under one fixed registry
 * subkey, reached through an injected registry manager that supplies the base key. The public
 * methods fix the subkey path and delegate to private workers. These workers open the base key and
 * subkey on each call and dispose them through using declarations. Reads go through a try-get that
 * reports whether a value exists, so a missing value or any exception while reading ends in the
 * caller's default. Exceptions inside the registry calls are logged and swallowed; writes report
 * success as a bool, and deletion returns nothing.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.RegistryHelper;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.FeatureFlag
{
    /// <inheritdoc/>
    public class FeatureFlagsHelper : IFeatureFlagHelper
    {
        /// <summary>
        /// Every public method reads and writes under this one path, relative to the base key the
        /// registry manager opens.
        /// </summary>
        private const string FeatureBaseRegKey = "SOFTWARE\\LANVAREN\\Feature";

        private readonly IRegistryManager registryManager;
        private readonly ILogger<FeatureFlagsHelper> logger;

        public FeatureFlagsHelper(ILogger<FeatureFlagsHelper> logger, IRegistryManager registryManager)
        {
            // Both dependencies are validated before any field is assigned.
            Validator.ValidateObject(registryManager, nameof(registryManager));
            Validator.ValidateObject(logger, nameof(logger));

            this.registryManager = registryManager;
            this.logger = logger;
        }

        public bool GetDevFeatureFlag(string featureName)
        {
            // Ignores its argument and always reports the flag as off, without reading the
            // registry.
            return false;
        }

        /// <inheritdoc/>
        public bool GetFeatureFlag(string featureKey, bool defaultValue = false)
        {
            // A flag is read as a boolean value. If the value is absent or the read fails,
            // defaultValue is returned, which is false unless the caller gives another.
            return GetFeatureKeyValue<bool>(featureKey, defaultValue);
        }

        /// <inheritdoc/>
        public T GetFeatureKeyValue<T>(string featureKey, T defaultValue = default(T))
        {
            return GetFeatureKeyValue<T>(FeatureBaseRegKey, featureKey, defaultValue);
        }

        /// <inheritdoc/>
        public bool SetFeatureKeyValue(string featureKey, object value)
        {
            return SetFeatureKeyValue(FeatureBaseRegKey, featureKey, value);
        }

        /// <inheritdoc/>
        public void DeleteFeatureKey(string featureKey)
        {
            try
            {
                using RegistryKey rootBaseKey = this.registryManager.OpenBaseKey();
                using RegistryKey? baseKey = this.registryManager.OpenSubKey(rootBaseKey, FeatureBaseRegKey);
                // Deletion opens the subkey without the create call used for writes, and removes
                // the value only when it exists, so deleting an absent flag does nothing.
                // featureKey is not validated here, unlike in set and get.
                if (this.registryManager.HasValue(baseKey, featureKey))
                {
                    this.logger.LogInformation("Deleting feature value. Path: '{baseKey}' Value name: '{featureKey}'.", FeatureBaseRegKey, featureKey);
                    this.registryManager.DeleteValue(baseKey, featureKey);
                }
            }
            catch (Exception ex)
            {
                // Any failure is only logged, and the caller gets no signal that the value may
                // remain.
                this.logger.LogError(ex, "Failed to Delete Feature flag.");
            }
        }

        /// <summary>
        /// Sets or deletes a feature value.
        /// </summary>
        /// <param name="baseKeyPath">Path to the feature registry baseKey.</param>
        /// <param name="featureKey">Value name.</param>
        /// <param name="value">
        /// Set <paramref name="value"/> to <see langword="null"/> to delete a feature value.
        /// Any other value will set or update the feature value.
        /// </param>
        /// <returns>True if success, False otherwise.</returns>
        private bool SetFeatureKeyValue(string baseKeyPath, string featureKey, object value)
        {
            // Validation runs outside the try, so anything it raises reaches the caller instead of
            // being logged.
            Validator.ValidateString(featureKey, nameof(featureKey));
            try
            {
                using RegistryKey rootBaseKey = this.registryManager.OpenBaseKey();
                using RegistryKey? baseKey = this.registryManager.CreateSubKey(rootBaseKey, baseKeyPath, true);
                // When the manager returns no key, nothing is written and the method logs an error
                // and returns false.
                if (baseKey != null)
                {
                    // A null value deletes the named value instead of writing it, and both
                    // branches count as success.
                    if (value != null)
                    {
                        this.logger.LogInformation("Setting feature value. Path: '{baseKey}' Value name: '{featureKey}'.", baseKeyPath, featureKey);
                        this.registryManager.SetValue(baseKey, featureKey, value);
                    }
                    else
                    {
                        this.logger.LogInformation("Deleting feature value. Path: '{baseKey}' Value name: '{featureKey}'.", baseKeyPath, featureKey);
                        this.registryManager.DeleteValue(baseKey, featureKey);
                    }

                    return true;
                }
                else
                {
                    this.logger.LogError("Failed to open/create base key. Path: '{baseKey}' Value name: '{featureKey}'.", baseKeyPath, featureKey);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to set feature value. Path: '{baseKey}' Value name: '{featureKey}'.", baseKeyPath, featureKey);
            }

            return false;
        }

        private T GetFeatureKeyValue<T>(string baseKeyPath, string featureKey, T defaultValue = default(T))
        {
            // The out value is used only when the try-get succeeded; otherwise the caller's
            // default is returned. Because of this, a stored value equal to the default cannot be
            // told apart from a missing one.
            if (TryGetFeatureKeyValue(baseKeyPath, featureKey, out T result))
            {
                return result;
            }
            else
            {
                return defaultValue;
            }
        }

        private bool TryGetFeatureKeyValue<T>(string baseKeyPath, string featureKey, out T value)
        {
            Validator.ValidateString(featureKey, nameof(featureKey));
            // The out parameter must be assigned on every path, including when an exception is
            // caught, so it starts at default(T).
            value = default(T);

            try
            {
                using RegistryKey rootBaseKey = this.registryManager.OpenBaseKey();
                using RegistryKey? baseKey = this.registryManager.OpenSubKey(rootBaseKey, baseKeyPath);
                if (this.registryManager.HasValue(baseKey, featureKey))
                {
                    // default(T) is passed as the manager's fallback, since value still holds it
                    // at this point.
                    value = this.registryManager.GetValue(baseKey, featureKey, value);
                    this.logger.LogDebug("FeatureKey: {featureKey}, Value: {value}", featureKey, value);
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown while opening or reading are logged and turn into false, so
                // the public callers fall back to their default.
                this.logger.LogError(ex, "Unable to get feature key value.");
            }

            return false;
        }
    }
}
