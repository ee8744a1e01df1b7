/*
 * Process-wide static settings for which privacy pages to show and which transition to use; the
 * flags start false and the mode starts as Suppress.
 */
using EvviNo.IntelligentHub.GDPR.Enums;

namespace EvviNo.IntelligentHub.GDPR
{
    public static class GdprModuleConfig
    {
        public static bool ShowCoverPage { get; set; }

        public static bool ShowPrivacyDetailsPage { get; set; }

        public static bool ShowDataAnalyticsPage { get; set; }

        public static NavigationTransitionMode NavigationTransitionMode { get; set; }
    }
}
