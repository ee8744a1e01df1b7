/*
 * Serializes page navigation behind one process-wide semaphore and runs the actual frame
 * navigation on the UI dispatcher. NavigateToNextPage checks whether the target page allows
 * navigation and lets the current page clean up. It then navigates, records the new current page
 * and tells the shell whether to show the main menu.
 */
using Microsoft.Toolkit.Mvvm.Messaging;
using EvviNo.Hub.Sdk.Navigation;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Services;

public class HubNavigationService : IHubNavigationService
{
    public HubNavigationService(
        INavigationService navigationService,
        IUIDispatcher uiDispatcher,
        IMessenger messenger)
    {
        Validator.ValidateObject(navigationService, nameof(navigationService));
        Validator.ValidateObject(uiDispatcher, nameof(uiDispatcher));
        Validator.ValidateObject(messenger, nameof(messenger));
        NavigationService = navigationService;
        UiDispatcher = uiDispatcher;
        Messenger = messenger;
    }
    /// <summary>
    /// Static, so every HubNavigationService instance shares it; with a count of 1, a second
    /// navigation waits until the first one releases it in its finally block.
    /// </summary>
    internal static SemaphoreSlim NavigationSemaphore { get; } = new SemaphoreSlim(1, 1);
    private INavigationService NavigationService { get; }
    private IUIDispatcher UiDispatcher { get; }

    protected IMessenger Messenger { get; }

    /// <summary>
    /// Begins navigation. Set Experience.CurrentPage to nextPage once navigation has completed successfully. Optionally, execute any
    /// page cleaning routine before navigation.
    /// </summary>
    /// <param name="nextPage">Page to navigate to</param>
    /// <param name="param">Optional navigation parameters collection</param>
    /// <param name="forceNavigate">Force navigate requires to ignore CanNavigate.</param>
    public virtual async void NavigateToNextPage(Experience nextPage, object param = null, bool forceNavigate = false)
    {
        // A null page returns before the semaphore is taken, so there is nothing to release.
        if (nextPage == null)
        {
            return;
        }
        await NavigationSemaphore.WaitAsync().ConfigureAwait(false);
        try
        {
            // A null param keeps whatever parameters the page already carries instead of clearing
            // them.
            nextPage.NavigationParameters = param ?? nextPage.NavigationParameters;
            // A refused page is marked as previous and the method returns; the finally block still
            // releases the semaphore.
            if (!forceNavigate && !nextPage.CanNavigate())
            {
                nextPage.SetAsPrevious();
                return;
            }
            if (Experience.CurrentPage != null && 
                Experience.CurrentPage.PageNavigationHelper != null)
            { 
                // The outgoing page's cleanup is awaited before navigating, and only when a
                // current page with a navigation helper exists.
                await Experience.CurrentPage.PageNavigationHelper.PreviewNavigationFrom().ConfigureAwait(false);
            }
            await ThreadSafeNavigation(nextPage, nextPage.NavigationParameters);
            // The page becomes current only after the dispatcher navigation returns without
            // throwing.
            nextPage.SetAsCurrentPage();
            Messenger.Send(new ToggleMainMenuEvent(nextPage.ShowMenu()));
        }
        finally
        {
            NavigationSemaphore.Release();
        }
    }

    private async Task ThreadSafeNavigation(NavigableItemsEnumeration pageToken, object navigationParameters)
    {
        await UiDispatcher.SafeActionAsync(() =>
        {
            NavigationService.Navigate(pageToken, navigationParameters);
        });
    }
}
