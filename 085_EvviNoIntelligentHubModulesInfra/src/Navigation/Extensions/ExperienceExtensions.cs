namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation.Extensions;

/// <summary>
/// Defines Experience extension methods.
/// </summary>
public static class ExperienceExtensions
{
    /// <summary>
    /// Navigates to the ContentPage (experience) set to this view model. This calls an interface to custom methods so it is actually flexible about which ContentPage (experience) is really navigated to.
    /// </summary>
    /// <param name="experience">The given experience.</param>
    /// <param name="navParams">Any navigation parameters given if necessary.</param>
    /// <param name="forceNavigate">If true, a disruptive navigation action (i.e. disregard linear path) is taken.</param>
    public static void Navigate(this Experience experience, object navParams = null, bool forceNavigate = false)
    {
        // Custom method call to navigation activity is necessary due to architecture constraints.
        experience.HubNavigationService.NavigateToNextPage(experience, navParams, forceNavigate);
    }

    /// <summary>
    /// Determines if the Experience can be navigated back from.
    /// </summary>
    /// <param name="experience">The Experience.</param>
    /// <returns>True/False.</returns>
    public static bool CanGoBack(this Experience? experience)
    {
        // A null experience or an empty name answers false without touching ExperienceManager.
        // Otherwise ExperienceManager must already be set, or this throws.
        var experienceName = experience?.Name;

        if (string.IsNullOrEmpty(experienceName))
        {
            return false;
        }

        return Experience.ExperienceManager.CanGoBack(experienceName);
    }

    /// <summary>
    /// Determines if the Experience is disruptive - disruptive navigation means we need to completely clear the view stack and discard the back link.
    /// </summary>
    /// <param name="experience">The Experience.</param>
    /// <returns>True/False.</returns>
    public static bool IsDisruptive(this Experience? experience)
    {
        // Same guard as CanGoBack. A nameless experience is never disruptive.
        var experienceName = experience?.Name;

        if (string.IsNullOrEmpty(experienceName))
        {
            return false;
        }

        return Experience.ExperienceManager.IsDisruptive(experienceName);
    }

    /// <summary>
    /// Determines if the Experience is part of enrollment.
    /// </summary>
    /// <param name="experience">The Experience.</param>
    /// <returns>True/False.</returns>
    public static bool IsEnrollmentStep(this Experience? experience)
    {
        // Enrollment membership comes from the "ENROLLMENT_STEP" metadata key, which defaults to
        // false when absent.
        var experienceName = experience?.Name;

        if (string.IsNullOrEmpty(experienceName))
        {
            return false;
        }

        return Experience.ExperienceManager.HasMetadataKey(experienceName, "ENROLLMENT_STEP", false);
    }

    /// <summary>
    /// Determines if the Experience allows for the main menu to be shown.
    /// </summary>
    /// <param name="experience">The Experience.</param>
    /// <returns>True/False.</returns>
    public static bool ShowMenu(this Experience experience)
    {
        // Unlike the other checks, this dereferences experience directly, so a null experience
        // throws here.
        var experienceName = experience.Name;

        if (string.IsNullOrEmpty(experienceName))
        {
            return false;
        }

        return Experience.ExperienceManager.ShowMenu(experienceName);
    }
}
