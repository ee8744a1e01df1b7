/*
 * Stores the user's privacy choices in an ISettingsCache. Every property get and set goes straight
 * to the cache under a constant key from PrivacySettingsKeys. Nothing is held in the object
 * itself, so two PrivacySettings over the same cache read the same stored values.
 */
using System.Collections.Generic;
using EvviNo.Hub.Sdk.Settings;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.GDPR.Enums;

namespace EvviNo.IntelligentHub.GDPR
{
    public class PrivacySettings : IPrivacySettings
    {
        private ISettingsCache settingsCache { get; }

        public bool PrivacyDetailsAccepted
        {
            get { return settingsCache.Get<bool>(PrivacySettingsKeys.PrivacyTermsAccepted); }
            set { settingsCache.Set(PrivacySettingsKeys.PrivacyTermsAccepted, value); }
        }

        /// <summary>
        /// Stored as the enum type, so Optin and NotNow are saved as the same values as Enabled and
        /// Disabled.
        /// </summary>
        public DataAnalyticsStates DataAnalyticsPreference
        {
            get { return settingsCache.Get<DataAnalyticsStates>(PrivacySettingsKeys.DataSharingUserPreference); }
            set { settingsCache.Set(PrivacySettingsKeys.DataSharingUserPreference, value); }
        }

        public string AcceptedConfigurationSHA256Hash
        {
            get { return settingsCache.Get<string>(PrivacySettingsKeys.AcceptedConfigurationSHA256Hash); }
            set { settingsCache.Set(PrivacySettingsKeys.AcceptedConfigurationSHA256Hash, value); }
        }

        public PrivacySettings(
            ISettingsCache settingsCache)
        {
            Validator.ValidateObject(settingsCache, nameof(settingsCache));

            this.settingsCache = settingsCache;
        }
    }

    /// <summary>
    /// Key names for the settings cache; changing a value here loses access to whatever was stored
    /// under the old name.
    /// </summary>
    internal static class PrivacySettingsKeys
    {
        public const string PrivacyTermsAccepted = "PrivacyTermsAccepted";

        public const string DataSharingUserPreference = "DataSharingUserPreference";

        public const string AcceptedConfigurationHash = "AWAcceptedConfigurationHash";

        public const string AcceptedConfigurationSHA256Hash = "AcceptedConfigurationSHA256Hash";

        /// <summary>
        /// Builds a new list on each call, so a caller may change it without affecting other
        /// callers.
        /// </summary>
        public static List<string> GetAllKeys()
        {
            return new List<string>(new string[]
            {
                PrivacySettingsKeys.PrivacyTermsAccepted,
                PrivacySettingsKeys.DataSharingUserPreference,
                PrivacySettingsKeys.AcceptedConfigurationHash,
                PrivacySettingsKeys.AcceptedConfigurationSHA256Hash,
            });
        }
    }
}
