/*
 * Maps a NavigationTransitionMode to a WinUI transition object for a page navigation, creating a
 * fresh instance on each call.
 */
using Microsoft.UI.Xaml.Media.Animation;
using EvviNo.IntelligentHub.GDPR.Enums;

namespace EvviNo.IntelligentHub.GDPR
{
    public static class NavigationTransitionInfoFactory
    {
        public static NavigationTransitionInfo GetTransitionInfo(NavigationTransitionMode navigationTransitionMode)
        {
            // Values outside the enum, such as (NavigationTransitionMode)9, fall to the discard
            // arm and get the same suppressed transition as Suppress, so an unknown mode never
            // fails the navigation.
            return navigationTransitionMode switch
            {
                NavigationTransitionMode.Common => new CommonNavigationTransitionInfo(),
                NavigationTransitionMode.Continuum => new ContinuumNavigationTransitionInfo(),
                NavigationTransitionMode.DrillIn => new DrillInNavigationTransitionInfo(),
                NavigationTransitionMode.Entrance => new EntranceNavigationTransitionInfo(),
                NavigationTransitionMode.Slide => new SlideNavigationTransitionInfo(),
                NavigationTransitionMode.Suppress => new SuppressNavigationTransitionInfo(),
                _ => new SuppressNavigationTransitionInfo(),
            };
        }
    }
}
