/*
 * Per-navigation page choices that GdprNavigationService builds and passes as the navigation
 * parameter; it never sets the mode, so that stays Suppress.
 */
using EvviNo.IntelligentHub.GDPR.Enums;

namespace EvviNo.IntelligentHub.GDPR
{
    public class GdprViewConfig
    {
        public bool ShowCoverPage { get; set; }

        public bool ShowPrivacyDetailsPage { get; set; }

        public bool ShowDataAnalyticsPage { get; set; }

        public NavigationTransitionMode NavigationTransitionMode { get; set; }
    }
}
