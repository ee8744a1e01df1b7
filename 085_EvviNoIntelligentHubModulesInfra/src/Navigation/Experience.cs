namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;

using System;

using EvviNo.Hub.Sdk.Navigation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

/// <summary>
/// Represents an Experience to be navigated by UIFlowService.
/// </summary>
public class Experience : NavigableItemsEnumeration
{
    /// <summary>
    /// Holds the previous page.
    /// </summary>
    private Experience? previousPage;

    /// <summary>
    /// Gets or sets the current experience.
    /// </summary>
    public static Experience? CurrentPage { get; set; }

    /// <summary>
    /// Gets or sets the experience manager.
    /// </summary>
    public static IExperienceManager? ExperienceManager { get; set; }

    /// <summary>
    /// Goes back to the previous page in a disruptive flow or if the experience can go back.
    /// </summary>
    public static void GoBack()
    {
        if (CurrentPage == null)
        {
            return;
        }

        // Back is allowed only from pages that allow it or from disruptive pages. Other pages
        // ignore the request.
        if (!CurrentPage.CanGoBack() && !CurrentPage.IsDisruptive())
        {
            return;
        }

        var previousPageTemp = CurrentPage.PreviousPage;
        if (previousPageTemp != null)
        {
            // Forces the navigation so the disruptive/linear checks do not block the return. With
            // no recorded back link, PreviousPage yields ExtendedSplash.
            previousPageTemp.Navigate(null, true);
        }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Experience"/> class.
    /// </summary>
    /// <param name="type">The Type.</param>
    /// <param name="hubNavigationService">The hubnavigationservice.</param>
    /// <param name="name">The name.</param>
    public Experience(Type type, IHubNavigationService hubNavigationService, string name = "")
        : base(type)
    {
        this.HubNavigationService = hubNavigationService;
        this.Name = string.IsNullOrEmpty(name) ? type.Name : name;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Experience"/> class.
    /// </summary>
    /// <param name="type">The Type.</param>
    /// <param name="action">The Action</param>
    /// <param name="hubNavigationService">The hubnavigationservice.</param>
    /// <param name="name">The name.</param>
    public Experience(Type type, Action<System.Type, object?> action, IHubNavigationService hubNavigationService, string name = "")
        : base(type, action)
    {
        this.HubNavigationService = hubNavigationService;
        this.Name = string.IsNullOrEmpty(name) ? type.Name : name;
    }

    /// <summary>
    /// Gets the Experience name.
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// Gets Hub Navigation Service
    /// </summary>
    public IHubNavigationService HubNavigationService { get; }

    /// <summary>
    /// Gets or sets helper to view's navigation events.
    /// </summary>
    public IViewNavigationAware? PageNavigationHelper { get; set; }

    /// <summary>
    /// Gets or sets navigation parameters passed for feature.
    /// </summary>
    public object? NavigationParameters { get; set; }

    /// <summary>
    /// Gets the previous page.
    /// </summary>
    public Experience PreviousPage
    {
        get
        {
            // Falls back to the splash experience when no back link is recorded, so this getter is
            // non-null as long as ExtendedSplash has been assigned.
            return this.previousPage ?? HubExperiences.ExtendedSplash;
        }
    }

    /// <summary>
    /// Determines if the Experience can navigate.
    /// </summary>
    /// <returns>True/False.</returns>
    public bool CanNavigate()
    {
        // A disruptive page can always take over. A normal page cannot replace a disruptive
        // current page.
        return this.IsDisruptive() || CurrentPage == null || !CurrentPage.IsDisruptive();
    }

    /// <summary>
    /// Sets the current experience to the current page. Also sets the previous experience.
    /// </summary>
    public void SetAsCurrentPage()
    {
        // Moving to the current page's previous page counts as going back. The page being left
        // drops its back link and parameters, and this page keeps its own chain.
        if (this.Id == CurrentPage?.PreviousPage?.Id)
        {
            CurrentPage.Reset();
            CurrentPage = this;
            return;
        }

        // A disruptive page is not kept in the back chain. The page before it becomes this page's
        // previous page.
        if (CurrentPage != null && CurrentPage.IsDisruptive())
        {
            CurrentPage.previousPage?.SetAsPreviousExperience(this);
            CurrentPage.Reset();
        }
        else
        {
            CurrentPage?.SetAsPreviousExperience(this);
        }

        CurrentPage = this;
    }

    /// <summary>
    /// Gets the previous experience.
    /// </summary>
    /// <returns>Experience or null.</returns>
    public Experience? GetPreviousExperience()
    {
        return this.previousPage;
    }

    /// <summary>
    /// Resets the previous page and the navigation params.
    /// </summary>
    public void Reset()
    {
        this.previousPage = null;
        this.NavigationParameters = null;
    }

    private void SetAsPreviousExperience(Experience? page)
    {
        // Nothing is linked onto a null page or behind a disruptive one. A page that can neither
        // go back nor is disruptive never gets a back link.
        if (page == null || this.IsDisruptive() || (!page.CanGoBack() && !page.IsDisruptive()))
        {
            return;
        }

        if (page.previousPage == null)
        {
            page.previousPage = this;
        }
        else
        {
            // An enrollment step, or a pair of pages neither of which can go back, is inserted
            // directly before the page. The old previous page is pushed one step further back.
            if (this.IsEnrollmentStep() || (!this.CanGoBack() && !page.PreviousPage.CanGoBack()))
            {
                page.previousPage.SetAsPreviousExperience(this);
                page.previousPage = this;
            }
            else
            {
                // Otherwise this page walks down the existing chain recursively until it finds a
                // slot that accepts it.
                this.SetAsPreviousExperience(page.previousPage);
            }
        }
    }

    /// <summary>
    /// Tries to set the experience as the previous page and if cannot, follows the previous page recursively to set. If the experience cannot be called to navigate, this should not be set as previous.
    /// </summary>
    public void SetAsPrevious()
    {
        this.SetAsPreviousExperience(CurrentPage);
    }
}
