/*
 * Helpers over IAgentSettingsProvider that read one stored setting by key and turn its string
 * Value into a bool, int or string, using a caller default when the record is missing. A generic
 * writer stores any value as its string form. Each reader makes one GetSettingsAsync call and
 * awaits it with ConfigureAwait(false), so it does not resume on the caller's context.
 */
using Core.Model;
using Core.Provider;
using System;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.Common.Extensions;

namespace Core.Business
{
    public static class IAgentSettingsProviderExtensions
    {
        /// <summary>
        /// Returns null when the key has no record, so callers can tell a missing setting from a
        /// false one; otherwise the result is whatever IsSet reports for the stored value.
        /// </summary>
        public static async Task<bool?> TryGetBoolSettingAsync(this IAgentSettingsProvider provider, string key)
        {
            var setting = await provider.GetSettingsAsync(key).ConfigureAwait(false);
            return setting?.Value.IsSet();
        }

        public static async Task<bool> GetSettingAsync(this IAgentSettingsProvider provider, string key, bool defaultValue)
        {
            var setting = await provider.GetSettingsAsync(key).ConfigureAwait(false);
            return setting?.Value.IsSet() ?? defaultValue;
        }

        public static async Task<int> GetSettingAsync(this IAgentSettingsProvider provider, string key, int defaultValue)
        {
            var setting = await provider.GetSettingsAsync(key).ConfigureAwait(false);
            // The default is used both when the record is missing and when the value does not
            // parse as an int, for example "abc", "" or "4294967296".
            return (setting != null && int.TryParse(setting.Value, out var value))
                ? value
                : defaultValue;
        }

        public static async Task<string> GetSettingAsync(this IAgentSettingsProvider provider, string key, string defaultValue)
        {
            var setting = await provider.GetSettingsAsync(key).ConfigureAwait(false);
            // Only a missing record yields the default; a stored null or empty value is returned
            // as it is.
            return setting != null ? setting.Value : defaultValue;
        }

        public static Task<bool> SetSettingAsync<T>(this IAgentSettingsProvider provider, string key, T value)
        {
            // The value is stored through string interpolation, so true becomes "True", 5 becomes
            // "5" and null becomes an empty string.
            return provider.SaveAgentSettingAsync(new AgentSettingModel { Key = key, Value = $"{value}" });
        }

        public static async Task<bool> IsServerFeatureEnabledAsync(this IAgentSettingsProvider provider, string featureKey)
        {
            var featureFlags = (await provider.GetSettingsAsync("EnabledFeatureFlags").ConfigureAwait(false))?.Value;
            // Matching is a case-sensitive substring test on the stored flag list, so with "A,B"
            // stored, key "B" is found but "b" is not.
            return !string.IsNullOrWhiteSpace(featureFlags) && featureFlags.Contains(featureKey);
        }

        public static async Task<bool> IsValidSignedResourceTypeAsync(this IAgentSettingsProvider provider, string signingResourceType)
        {
            var signedResourceTypes = (await provider.GetSettingsAsync("SignedResourceTypes").ConfigureAwait(false))?.Value;
            // Unlike the feature flag check, this substring search ignores case, so "script" is
            // found in "Script,File".
            return !string.IsNullOrWhiteSpace(signedResourceTypes) && signedResourceTypes.IndexOf(signingResourceType,
                    StringComparison.InvariantCultureIgnoreCase) >= 0;
        }

        public static async Task<bool> DoesAgentSetttingExistsAsync(this IAgentSettingsProvider provider, string key)
        {
            // True whenever a record exists, even if its value is empty.
            return await provider.GetSettingsAsync(key).ConfigureAwait(false) != null;
        }

    }
}
