/*
 * User choices from the privacy flow, which PrivacySettings keeps in a settings cache: acceptance,
 * analytics choice and a configuration hash.
 */
using EvviNo.IntelligentHub.GDPR.Enums;

namespace EvviNo.IntelligentHub.GDPR
{
    public interface IPrivacySettings
    {
        bool PrivacyDetailsAccepted { get; set; }

        DataAnalyticsStates DataAnalyticsPreference { get; set; }

        string AcceptedConfigurationSHA256Hash { get; set; }
    }
}
