/*
 * Drives the favorites page: it loads the user's favorite app entitlements and, when the tenant
 * enables personal bookmarks, their web link bookmarks into observable collections, and keeps the
 * empty-state, error and sorting-control flags in step with them. A page load or a refresh runs
 * the favorites load, then the bookmarks load, then the EULA checks. Full reloads and
 * single-entitlement updates from UpdateEntitlementAsync all take the inherited
 * updateEntitlementsSemaphore, so they run one at a time. Messenger events trigger bookmark
 * reloads and server-error flags. The reorder, sort, add, edit, remove and launch actions hand off
 * to the bookmark, dialog and app action services.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using EvviNo.IntelligentHub.App.Logic.Comparers;
using EvviNo.IntelligentHub.App.Logic.Extensions;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Mappers;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using Entitlements = EvviNo.IntelligentHub.Storage.Contract.Models;
using InfraContracts = EvviNo.IntelligentHub.Modules.Infra.Contract;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native
{
    /// <summary>
    /// Class containing the view model used by the Favorite application page.
    /// </summary>
    public class FavoritesPageViewModel : PageViewModelBase
    {
        private readonly IAppSettings appSettings;
        private readonly ILogger<FavoritesPageViewModel> logger;
        private readonly IWebLinkBookmarkService webLinkBookmarkService;
        private readonly IWebLinkBookmarkDialogService webLinkDialogService;
        private bool isReorderEnabled;
        private bool isWeblinksEnabled;
        private bool isWeblinksReorderEnabled;
        /// <summary>
        /// There are two sort orders, but loading uses only FavoritesSortOrder. It orders both the
        /// favorite apps and the bookmarks, while webLinkSortOrder is reached only through
        /// WebLinksSortOrder.
        /// </summary>
        private InfraContracts.Enums.SortOrder favoriteSortOrder;
        private InfraContracts.Enums.SortOrder webLinkSortOrder;
        /// <summary>
        /// Stays null until the first bookmarks load that returns any bookmarks, which is why most
        /// readers use null-conditional access.
        /// </summary>
        private ObservableCollection<WebLinkTile> weblinkBookmarks;
        private bool showGetFavoritesError;
        private bool showGetWeblinksError;
        private bool isEmptyState;
        private bool isWeblinkEmptyState;

        /// <summary>
        /// Initializes a new instance of the <see cref="FavoritesPageViewModel"/> class.
        /// </summary>
        public FavoritesPageViewModel(
            IMessenger messenger,
            IResourceLoader resourceLoader,
            IEntitlementService entitlementService,
            ISearchEntitlementsService searchEntitlementsService,
            IUIDispatcher uiDispatcher,
            IAppActionService appActionService,
            IExperienceManager experienceManager,
            IAppSettings appSettings,
            IWebLinkBookmarkService webLinkBookmarkService,
            IWebLinkBookmarkDialogService webLinkDialogService,
            ILogger<FavoritesPageViewModel> logger,
            IAppEulaService appEulaService,
            IEnrollmentEulaService enrollmentEulaService)
            : base(messenger, resourceLoader, uiDispatcher, entitlementService, searchEntitlementsService, appActionService, experienceManager, appEulaService, enrollmentEulaService, logger, appSettings)
        {
            this.resourceLoader = resourceLoader;
            this.appSettings = appSettings;
            this.logger = logger;
            this.webLinkBookmarkService = webLinkBookmarkService;
            this.webLinkDialogService = webLinkDialogService;
            // The stored sort order is resolved before events are registered, so any load started
            // by an event already sees the persisted order rather than the enum default.
            SetSortOrder();
            RegisterForEvents();
            SetAppDisplayOrder(InfraContracts.Enums.AppDisplayOrder.None);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the reorder enabled state.
        /// </summary>
        public bool IsReorderEnabled
        {
            get => isReorderEnabled;
            // Every setter runs SetProperty through UiDispatcher.SafeAction because most callers
            // continue off the UI thread after ConfigureAwait(false), and bound controls must be
            // notified through the dispatcher.
            set => UiDispatcher.SafeAction(() => SetProperty(ref isReorderEnabled, value, nameof(IsReorderEnabled)));
        }

        /// <summary>
        /// Gets or sets a value indicating whether the weblinks tiles enabled state.
        /// </summary>
        public bool IsWeblinksEnabled
        {
            get => isWeblinksEnabled;
            set => UiDispatcher.SafeAction(() => SetProperty(ref isWeblinksEnabled, value, nameof(IsWeblinksEnabled)));
        }

        /// <summary>
        /// Gets or sets a value indicating whether the weblinks reorder enabled state.
        /// </summary>
        public bool IsWeblinksReorderEnabled
        {
            get => isWeblinksReorderEnabled;
            set => UiDispatcher.SafeAction(() => SetProperty(ref isWeblinksReorderEnabled, value, nameof(IsWeblinksReorderEnabled)));
        }

        /// <summary>
        /// Gets or sets a value indicating whether the error validating favorite apps.
        /// </summary>
        public bool ShowGetFavoritesError
        {
            get => showGetFavoritesError;
            set => UiDispatcher.SafeAction(() => SetProperty(ref showGetFavoritesError, value, nameof(ShowGetFavoritesError)));
        }

        /// <summary>
        /// Gets or sets a value indicating whether the error validating weblinks.
        /// </summary>
        public bool ShowGetWeblinksError
        {
            get => showGetWeblinksError;
            set => UiDispatcher.SafeAction(() => SetProperty(ref showGetWeblinksError, value, nameof(ShowGetWeblinksError)));
        }

        /// <summary>
        /// Gets a value indicating whether to show favorites sorting control.
        /// </summary>
        public bool ShowFavoriteSortingControl
        {
            // This is computed and has no setter, so the loaders raise its change notification by
            // hand. A null collection makes the comparison false. For example, one favorite hides
            // the control and two show it.
            get => !IsEmptyState && FavoritedEntitlements?.Count > 1;
        }

        /// <summary>
        /// Gets a value indicating whether to show weblinks sorting control.
        /// </summary>
        public bool ShowWebLinkSortingControl
        {
            get => !IsWeblinkEmptyState && WebLinkBookmarks?.Count > 1;
        }

        /// <summary>
        /// Gets or sets app sort ordering.
        /// </summary>
        public InfraContracts.Enums.SortOrder FavoritesSortOrder
        {
            get => favoriteSortOrder;
            set => UiDispatcher.SafeAction(() => SetProperty(ref favoriteSortOrder, value, nameof(FavoritesSortOrder)));
        }

        /// <summary>
        /// Gets or sets weblink sort ordering.
        /// </summary>
        public InfraContracts.Enums.SortOrder WebLinksSortOrder
        {
            get => webLinkSortOrder;
            set => UiDispatcher.SafeAction(() => SetProperty(ref webLinkSortOrder, value, nameof(WebLinksSortOrder)));
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show empty screen or regular screen with favorited apps.
        /// </summary>
        public bool IsEmptyState
        {
            get => isEmptyState;
            set => UiDispatcher.SafeAction(() => SetProperty(ref isEmptyState, value, nameof(IsEmptyState)));
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show empty weblinks screen or regular screen for weblinks .
        /// </summary>
        public bool IsWeblinkEmptyState
        {
            get => isWeblinkEmptyState;
            set => UiDispatcher.SafeAction(() => SetProperty(ref isWeblinkEmptyState, value, nameof(IsWeblinkEmptyState)));
        }

        /// <summary>
        /// Gets or sets the collection of favorite application tiles.
        /// </summary>
        public ObservableCollection<EntitlementTile> FavoritedEntitlements
        {
            get => favoritedEntitlements;
            set => UiDispatcher.SafeAction(() => SetProperty(ref favoritedEntitlements, value, nameof(FavoritedEntitlements)));
        }

        /// <summary>
        /// Gets or sets the collection of favorite web link tile.
        /// </summary>
        public ObservableCollection<WebLinkTile> WebLinkBookmarks
        {
            get => weblinkBookmarks;
            set => UiDispatcher.SafeAction(() => SetProperty(ref weblinkBookmarks, value, nameof(WebLinkBookmarks)));
        }

        /// <summary>
        /// A private get-only property assigned once in the constructor and used only to look up
        /// localized error messages for info bar notifications.
        /// </summary>
        private IResourceLoader resourceLoader { get; }

        /// <summary>
        /// Starts as an empty collection rather than null, so UpdateEntitlementAsync can search it
        /// before the first load has finished.
        /// </summary>
        private ObservableCollection<EntitlementTile> favoritedEntitlements = new ObservableCollection<EntitlementTile>();

        /// <summary>
        /// Initializes the page view model.
        /// </summary>
        public override async Task LoadPageDataAsync()
        {
            // The preview screen is switched off in the finally block of LoadFavoriteAppsAsync, so
            // it is cleared even when loading favorites throws.
            IsPreviewScreenVisible = true;
            await LoadPageAsync().ConfigureAwait(false);
        }

        private async Task LoadPageAsync()
        {
            // The steps run in sequence rather than in parallel. Both loaders wait on the same
            // semaphore, and the EULA prompts appear only after the page content is in place.
            await LoadFavoriteAppsAsync().ConfigureAwait(false);
            await LoadPersonalBookmarksAsync().ConfigureAwait(false);
            await ShowPendingEulaAsync().ConfigureAwait(false);
            await CheckAndShowEnrollmentEulaBannerAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Loads the favorite app entitlements.
        /// </summary>
        public async Task LoadFavoriteAppsAsync()
        {
            // This semaphore is shared with UpdateEntitlementAsync and LoadPersonalBookmarksAsync.
            // It stops a per-entitlement update from editing a collection that this reload is
            // about to replace.
            await updateEntitlementsSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                // The service returns the entitlements already ordered by FavoritesSortOrder, so
                // the tiles keep that order as they are mapped.
                var favoriteApps = await EntitlementService.GetSortedFavoriteEntitlementsAsync(FavoritesSortOrder).ConfigureAwait(false);

                var hasFavorites = favoriteApps.Any();

                if (hasFavorites)
                {
                    // The processor count is passed to WhenAllBatched as the batch limit for the
                    // tile-mapping tasks. On an 8-core machine the limit is 8.
                    var concurrency = Environment.ProcessorCount;

                    var favoritedEntitlements = await favoriteApps
                                                        .Select(e => EntitlementTileMapper.MapFromAsync(e))
                                                        .WhenAllBatched(concurrency)
                                                        .ConfigureAwait(false);
                    // A new collection is assigned rather than the old one being cleared.
                    // SetProperty then raises FavoritedEntitlements, and bindings switch to the
                    // new instance.
                    FavoritedEntitlements = new ObservableCollection<EntitlementTile>(favoritedEntitlements);
                    logger.LogInformation("FavoritedEntitlements found: {Count}", favoriteApps.Count());
                }
                else
                {
                    FavoritedEntitlements = new ObservableCollection<EntitlementTile>();
                }

                // When there are no favorites, the collection is emptied and the empty state is
                // set.
                IsEmptyState = !hasFavorites;
                logger.LogInformation("IsEmptyState : {IsEmptyState}", !hasFavorites);

                // ShowFavoriteSortingControl depends on IsEmptyState and the collection count and
                // has no setter, so its change is raised here after both have been updated.
                await UiDispatcher.SafeActionAsync(() => OnPropertyChanged(nameof(ShowFavoriteSortingControl))).ConfigureAwait(false);
            }
            finally
            {
                updateEntitlementsSemaphore.Release();
                // RefreshInProgress and IsPreviewScreenVisible are reset in finally, so a failed
                // load can't leave the refresh or preview indicators stuck on.
                RefreshInProgress = false;
                IsPreviewScreenVisible = false;
            }
        }

        /// <summary>
        /// Refresh catalog and user options. Invoked while pressing on refresh button present in favorite screen.
        /// </summary>
        /// <param name="sender">UI Element which has sent this event.</param>
        /// <param name="args">Event arguments related to mouse event from UI Element.</param>
        /// <returns>An async task.</returns>
        public override async Task RefreshClickedAsync(object sender, RoutedEventArgs args)
        {
            RefreshInProgress = true;
            // Both error flags are cleared before refreshing. ServerErrorEvent messages raised
            // during this refresh can then set them again through OnServerErrors.
            ShowGetFavoritesError = false;
            ShowGetWeblinksError = false;

            // The entitlement refresh always runs. The bookmark refresh is added only when the
            // tenant customization enables personal bookmarks, and a missing response counts as
            // disabled.
            var refreshTasks = new List<Task> { EntitlementService.RefreshEntitlementDataAsync() };

            // check for weblinks
            if (appSettings.TenantCustomizationResponse?.PersonalBookmarksEnabled ?? false)
            {
               refreshTasks.Add(webLinkBookmarkService.RefreshBookmarksDataAsync());
            }

            // Both refreshes run at the same time. An exception from either one propagates out of
            // WhenAll before the page is reloaded.
            await Task.WhenAll(refreshTasks).ConfigureAwait(false);

            await LoadPageAsync().ConfigureAwait(false);

            RefreshInProgress = false;
        }

        /// <summary>
        /// Save reordered items in weblinks and app entitlements.
        /// </summary>
        public async Task OnReorderSaveClicked()
        {
            // The favorite apps order is saved before the web links order. Each step reports its
            // own failure through an info bar and does not stop the other.
            await OnEntitlementsReorderSaveClicked().ConfigureAwait(false);
            await OnWebLinksReorderSaveClicked().ConfigureAwait(false);
        }

        /// <summary>
        /// Cancel reordered action in weblinks and app entitlements.
        /// </summary>
        public async Task OnReorderCancelClickedAsync()
        {
            await OnEntitlementsReorderCancelClicked().ConfigureAwait(false);
            await OnWebLinksReorderCancelClicked().ConfigureAwait(false);
        }

        /// <summary>
        /// Handles notify sorting app catalog.
        /// </summary>
        public async Task SortEntitlementsAsync()
        {
            // The chosen order is persisted so that SetSortOrder restores it the next time this
            // view model is built. Both lists are reloaded because bookmarks are also sorted by
            // FavoritesSortOrder.
            appSettings.FavoritesSortItem = FavoritesSortOrder;
            await LoadFavoriteAppsAsync().ConfigureAwait(false);
            await LoadPersonalBookmarksAsync().ConfigureAwait(false);
        }

        private void SetSortOrder()
        {
            // A saved order other than None always wins. Otherwise the order is Custom when
            // BookmarkOrderSet is true and Ascending when it is not. For example, no saved order
            // with BookmarkOrderSet false gives Ascending.
            if (appSettings.FavoritesSortItem != InfraContracts.Enums.SortOrder.None)
            {
                FavoritesSortOrder = appSettings.FavoritesSortItem;
                return;
            }

            FavoritesSortOrder = appSettings.BookmarkOrderSet ? InfraContracts.Enums.SortOrder.Custom : InfraContracts.Enums.SortOrder.Ascending;
        }

        /// <summary>
        /// Go to app catalog page
        /// </summary>
        public void OnGoToAppCatalog()
        {
            // The navigation message is sent from the UI dispatcher with the AppCatalogPage view
            // name as its string argument.
            UiDispatcher.SafeAction(() => Messenger.Send<Events.Catalog.NavigateToPageEvent>(new Events.Catalog.NavigateToPageEvent(InfraContracts.Enums.ExperienceView.AppCatalogPage.ToString())));
        }

        /// <summary>
        /// Registers for all of the events handled by this class.
        /// </summary>
        protected override void RegisterForEvents()
        {
            base.RegisterForEvents();

            // The messenger handler does not await the reload. It starts
            // LoadPersonalBookmarksAsync on the thread pool, where it waits its turn on the shared
            // semaphore.
            Messenger.TryRegister<FavoritesPageViewModel, InfraContracts.Events.RefreshWebLinkBookmarksEvent>(this, (obj, @event) => Task.Run(async () => await LoadPersonalBookmarksAsync()));
            // The event's string value selects which error flag OnServerErrors may raise.
            Messenger.TryRegister<FavoritesPageViewModel, InfraContracts.Events.ServerErrorEvent>(this, (obj, @event) => OnServerErrors(@event.Value));
        }

        /// <summary>
        /// Unregisters any currently registered events.
        /// </summary>
        protected override void UnregisterEvents()
        {
            base.UnregisterEvents();

            Messenger.Unregister<InfraContracts.Events.RefreshWebLinkBookmarksEvent>(this);
        }

        protected override async Task UpdateEntitlementAsync(Entitlements.Entitlement entitlementObj)
        {
            // A null entitlement returns before the semaphore is taken, so it can't leave the
            // semaphore held.
            if (entitlementObj == null)
            {
                return;
            }

            await updateEntitlementsSemaphore.WaitAsync();

            try
            {
                // The dispatched lambda is an async Action, which makes it async void, so
                // SafeActionAsync can't observe when it finishes. This source is completed in the
                // lambda's finally and awaited below, so the semaphore stays held until the tile
                // update really ends.
                var updateCompleted = new TaskCompletionSource<bool>();
                await UiDispatcher.SafeActionAsync(new Action(async () =>
                {
                    try
                    {
                    // Tiles are matched by AppId, so the incoming entitlement object may be a
                    // different instance from the one the tile was mapped from.
                    var updateEntitlementTile = FavoritedEntitlements.FirstOrDefault(e => e.AppId == entitlementObj.AppId);

                    if (updateEntitlementTile != null)
                    {
                        // A tile whose entitlement is no longer a favorite is taken out of the
                        // collection. The status, progress and launch fields below are still
                        // copied onto that tile object.
                        if (!entitlementObj.Favorite)
                        {
                            FavoritedEntitlements.Remove(updateEntitlementTile);
                        }

                        // update the application tile properties
                        updateEntitlementTile.Status = entitlementObj.Status;
                        updateEntitlementTile.DownloadProgress = entitlementObj.DownloadProgress;

                        // This awaits inside the dispatched lambda. The surrounding call waits for
                        // the lambda to complete before returning.
                        updateEntitlementTile.IsNativeLaunchable = await entitlementObj.GetNativeAppLaunchStatusAsync();
                    }
                    else
                    {
                        // An entitlement with no tile is added only when it is now a favorite. A
                        // non-favorite without a tile changes nothing except the empty-state
                        // recheck below.
                        if (entitlementObj.Favorite)
                        {
                            var updatedEntitlement = await EntitlementTileMapper.MapFromAsync(entitlementObj);

                            if (FavoritesSortOrder != InfraContracts.Enums.SortOrder.Custom)
                            {
                                // The new tile is added to a copy of the list, and that copy is
                                // searched with a comparer built from the current sort order and
                                // the "Name" key. The live collection is changed only by the
                                // single Insert below.
                                var updatedEntitlements = FavoritedEntitlements.ToList();
                                updatedEntitlements.Add(updatedEntitlement);
                                var comparer = new EntitlementDataComparer<Models.Catalog.EntitlementTile>(FavoritesSortOrder, "Name");
                                var index = updatedEntitlements.BinarySearch(updatedEntitlement, comparer);
                                if (index < 0)
                                {
                                    // A negative BinarySearch result is the bitwise complement of
                                    // the insertion point. For example, -3 becomes 2, so the tile
                                    // is inserted before the element now at index 2.
                                    index = ~index;
                                }

                                FavoritedEntitlements.Insert(index, updatedEntitlement);
                            }
                            else
                            {
                                // In Custom order there is no computed position, so a newly
                                // favorited app goes to the end of the user's arrangement.
                                FavoritedEntitlements.Add(updatedEntitlement);
                            }
                        }
                    }

                    // IsEmptyState is set and then raised again explicitly. SetProperty notifies
                    // only when the value changes, and ShowFavoriteSortingControl must be
                    // recomputed after any add or remove.
                    IsEmptyState = !FavoritedEntitlements.Any();
                    OnPropertyChanged(nameof(IsEmptyState));
                    OnPropertyChanged(nameof(ShowFavoriteSortingControl));
                    }
                    catch (Exception ex)
                    {
                        // Errors inside the dispatched lambda are logged and swallowed, because an
                        // async void lambda would otherwise rethrow them on the dispatcher. The
                        // finally still completes the wait.
                        logger.LogError(ex, "Error updating favorite entitlement.");
                    }
                    finally
                    {
                        updateCompleted.TrySetResult(true);
                    }
                }));
                await updateCompleted.Task;
            }
            finally
            {
                updateEntitlementsSemaphore.Release();
            }
        }

        /// <summary>
        /// Load the personal weblink bookmarks.
        /// </summary>
        public async Task LoadPersonalBookmarksAsync()
        {
            var webLinkEnabled = appSettings.TenantCustomizationResponse?.PersonalBookmarksEnabled ?? false;
            logger.LogInformation("IsWeblinksEnabled: {IsWeblinksEnabled}", webLinkEnabled);
            // IsWeblinksEnabled is updated before the early return, so turning the feature off
            // hides the section without taking the semaphore or calling the bookmark service.
            IsWeblinksEnabled = webLinkEnabled;
            if (!webLinkEnabled)
            {
                return;
            }

            await updateEntitlementsSemaphore.WaitAsync();
            try
            {
                // GetSortedBookmarks is synchronous, so it is wrapped in Task.Run to keep the
                // caller's thread free. It is ordered by FavoritesSortOrder.
                var bookmarks = await Task.Run(() => this.webLinkBookmarkService.GetSortedBookmarks(FavoritesSortOrder)).ConfigureAwait(false);
                if (bookmarks.Any())
                {
                    // Each bookmark becomes a tile that carries its Id as AppId. Removal and
                    // reordering identify bookmarks by that AppId.
                    WebLinkBookmarks = new ObservableCollection<WebLinkTile>(bookmarks.Select(e => new WebLinkTile
                    {
                        AppId = e.Id,
                        Name = e.Name,
                        LinkUrl = e.Link,
                        ThumbnailLetter = e.IconAttributes.Alphabet,
                        ThumbnailColor = e.IconAttributes.BackgroundColor,
                    }));
                    logger.LogInformation("WebLinkBookmarks found");
                    IsWeblinkEmptyState = false;
                }
                else
                {
                    // When no bookmarks come back, only the empty-state flag changes.
                    // WebLinkBookmarks keeps whatever collection it already held, and the sorting
                    // control hides because of the flag.
                    IsWeblinkEmptyState = true;
                }

                await UiDispatcher.SafeActionAsync(() => OnPropertyChanged(nameof(ShowWebLinkSortingControl))).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // Load failures are logged and not rethrown, so IsWeblinkEmptyState keeps its
                // previous value and the final log below still runs.
                logger.LogError(e, "Error loading weblinks.");
            }
            finally
            {
                updateEntitlementsSemaphore.Release();
            }

            logger.LogInformation("Finished loading personal bookmarks. IsWeblinkEmptyState: {IsWeblinkEmptyState}", IsWeblinkEmptyState);
        }

        private async Task OnWebLinksReorderSaveClicked()
        {
            // This does nothing when there are no bookmarks, which leaves IsWeblinksReorderEnabled
            // unchanged in that case.
            if (WebLinkBookmarks?.Count > 0)
            {
                IsWeblinksReorderEnabled = false;
                // The AppIds are sent in the order currently shown, which is the order the user
                // arranged. A false result leaves the local order as shown and only raises the
                // localized error info bar.
                if (!await webLinkBookmarkService.ReorderBookmarksAsync(WebLinkBookmarks?.Select(x => x.AppId).ToList()).ConfigureAwait(false))
                {
                    this.Messenger.Send<InfoBarNotifyEvent>(new InfoBarNotifyEvent((resourceLoader.GetString("ErrorSaveWeblinksReorderMessage/Text"), true)));
                }
            }
        }

        private async Task OnEntitlementsReorderSaveClicked()
        {
            // Unlike the web links save, this has no count check. Reorder mode is always switched
            // off, and the service is always called with the current AppId order.
            IsReorderEnabled = false;
            if (!await AppActionService.ReorderFavoriteActionAsync(FavoritedEntitlements?.Select(x => x.AppId).ToList()).ConfigureAwait(false))
            {
                this.Messenger.Send<InfoBarNotifyEvent>(new InfoBarNotifyEvent((resourceLoader.GetString("ErrorSaveFavoritesReorderMessage/Text"), true)));
            }
        }

        private async Task OnWebLinksReorderCancelClicked()
        {
            if (WebLinkBookmarks?.Count > 0)
            {
                IsWeblinksReorderEnabled = false;
                // Reloading from the service throws away the in-memory drag order and restores the
                // stored one.
                await LoadPersonalBookmarksAsync().ConfigureAwait(false);
            }
        }

        private async Task OnEntitlementsReorderCancelClicked()
        {
            IsReorderEnabled = false;
            // The favorites are reloaded under the semaphore, which restores the stored order and
            // drops the unsaved drag changes.
            await LoadFavoriteAppsAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Add web links.
        /// </summary>
        public async Task AddWebLinkClicked()
        {
            // A null argument asks the dialog for a new link rather than an edit. The dialog
            // result is discarded, and this method does not refresh the list itself.
            _ = await webLinkDialogService.ShowAsync(null).ConfigureAwait(false);
        }

        /// <summary>
        /// Launch webLink Method.
        /// </summary>
        public Task LaunchWeblinkTileClicked(WebLinkTile webLinkTile)
        {
            var weblinkUrl = webLinkTile.LinkUrl;
            // The task from HandleWeblinkLaunchAsync is returned directly instead of being
            // awaited, so exceptions surface to the caller when it awaits.
            return AppActionService.HandleWeblinkLaunchAsync(weblinkUrl);
        }

        /// <summary>
        /// Edit weblinks.
        /// </summary>
        public async Task EditWebLinkClicked(WebLinkTile webLinkTile)
        {
            _ = await webLinkDialogService.ShowAsync(webLinkTile).ConfigureAwait(false);
        }

        /// <summary>
        /// Remove weblinks.
        /// </summary>
        public async Task RemoveWebLinkClicked(WebLinkTile webLinkTile)
        {
            // The bookmark is removed through the service first. The local tile is dropped only
            // after the service reports success.
            var removeResult = await webLinkBookmarkService.RemoveBookmarksAsync(webLinkTile.AppId).ConfigureAwait(false);

            // On failure the localized error info bar is sent through the dispatcher without
            // waiting for it.
            UiDispatcher.SafeAction(() =>
            {
                if (!removeResult)
                {
                    Messenger.Send<InfoBarNotifyEvent>(new InfoBarNotifyEvent((resourceLoader.GetString("ErrorDeleteWeblinksMessage/Text"), true)));
                }
            });

            if (removeResult)
            {
                // A successful removal updates the collection in place instead of reloading, then
                // recomputes the empty state and sorting control. For example, removing the last
                // of two bookmarks hides the sorting control.
                await UiDispatcher.SafeActionAsync(() =>
                {
                    var updateWeblinkTile = WebLinkBookmarks.FirstOrDefault(s => s.AppId == webLinkTile.AppId);

                    if (updateWeblinkTile != null)
                    {
                        WebLinkBookmarks.Remove(updateWeblinkTile);
                    }

                    IsWeblinkEmptyState = !WebLinkBookmarks.Any();
                    OnPropertyChanged(nameof(IsWeblinkEmptyState));
                    OnPropertyChanged(nameof(ShowWebLinkSortingControl));
                });
            }
        }

        /// <summary>
        /// Handles the Server Errors.
        /// </summary>
        /// <param name="errorType">error type to show error controls.</param>
        private void OnServerErrors(string errorType)
        {
            switch (errorType)
            {
                case "GetEntitlementsError":
                    // The error is shown only when no favorites are loaded, so a failed fetch
                    // never hides tiles that are already on screen.
                    if (FavoritedEntitlements == null || FavoritedEntitlements.Count <= 0)
                    {
                        ShowGetFavoritesError = true;
                    }

                    break;

                case "GetWeblinksError":
                    if (WebLinkBookmarks == null || WebLinkBookmarks.Count <= 0)
                    {
                        ShowGetWeblinksError = true;
                    }

                    break;

                // Any other error type string is ignored.
                default:
                    break;
            }
        }
    }
}
