/*
 * Selects a page transition animation; Suppress is zero, so it is the default value.
 */
namespace EvviNo.IntelligentHub.GDPR.Enums
{
    public enum NavigationTransitionMode
    {
        Common = 1,
        Continuum = 2,
        DrillIn = 3,
        Entrance = 4,
        Slide = 5,
        Suppress = 0
    }
}
