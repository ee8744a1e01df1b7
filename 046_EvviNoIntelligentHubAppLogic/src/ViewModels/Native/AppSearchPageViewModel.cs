/*
 * Shows app search results on a page. Navigation hands in SearchParameters under the "Search" key,
 * and assigning them starts LoadPageDataAsync. The load fetches raw results under a semaphore,
 * skips the first two entries, turns the remaining EntitlementWeb items into tiles concurrently,
 * and publishes them on the UI thread before setting the empty-state flag and checking the
 * enrollment EULA banner. Entitlement-change updates then patch the matching tile in place under a
 * separate semaphore.
 */
using System;
using System.Linq;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Input;
using Microsoft.Toolkit.Mvvm.Messaging;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Mappers;
using EvviNo.IntelligentHub.App.Logic.Models;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.IntelligentHub.Storage.Contract.Models;
using EvviNo.Hub.Sdk.Navigation;
using Microsoft.UI.Xaml;
using EvviNo.IntelligentHub.App.Logic.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native
{
    public class AppSearchPageViewModel : PageViewModelBase
    {
        #region Private Fields

        private SearchParameters searchParameters = new SearchParameters();
        private bool isEmptyState = false;

        #endregion

        #region Public Properties

        public SearchParameters SearchParameters
        {
            get => searchParameters;
            set
            {
                // The change notification is raised through the UI dispatcher because the view
                // binds to this property.
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref searchParameters, value);
                });
                // Every assignment starts a load, even one that sets the same instance, since
                // SetProperty's result is not checked.
                LoadPageDataAsync();
            }
        }

        public bool IsEmptyState
        {
            get => isEmptyState;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref isEmptyState, value);
                });
            }
        }

        #endregion

        #region Command

        public RelayCommand GoBackCommand { get; set; }

        #endregion


        /// <summary>
        /// Initializes a new instance of the <see cref="AppSearchPageViewModel"/> class.
        /// </summary>
        /// 
        public AppSearchPageViewModel(ILogger<AppSearchPageViewModel> logger,
                                        IMessenger messenger,
                                        IResourceLoader resourceLoader,
                                        IUIDispatcher uiDispatcher,
                                        IEntitlementService entitlementService,
                                        ISearchEntitlementsService searchEntitlementsService,
                                        IAppDetailsService appDetailsService,
                                        IExperienceManager experienceManager,
                                        IAppActionService appActionService,
                                        ILauncherService launcherService,
                                        IAppEulaService appEulaService,
                                        IEnrollmentEulaService enrollmentEulaService,
                                        IAppSettings appSettings)
            : base(messenger, resourceLoader, uiDispatcher, entitlementService, searchEntitlementsService, appActionService, experienceManager, appEulaService, enrollmentEulaService, logger, appSettings)
        {
            RegisterForEvents();

            GoBackCommand = new RelayCommand(() => GoBackCommandClick());
        }

        /// <summary>
        /// Load Page data
        /// </summary>
        public override async Task LoadPageDataAsync()
        {
            // The preview screen stays visible during the fetch and tile mapping. It is hidden
            // early if the fetch fails and again once tiles are built.
            IsPreviewScreenVisible = true;
            // Only one caller at a time can enter the fetch section. The finally block releases
            // the semaphore even when the fetch throws.
            await searchSemaphoreSlim.WaitAsync();

            try
            {
                // Results are fetched only when the collection exists and is empty. A null source
                // compares as null == 0, which is false, so nothing is fetched, and a non-empty
                // source is reused as is.
                if (SearchItemSource?.Count == 0)
                {
                    SearchItemSource = await SearchEntitlementsService.GetSearchResultsAsync(SearchParameters.SearchText);
                }
            }
            catch (Exception ex)
            {
                // The error is logged and swallowed, and loading goes on with whatever
                // SearchItemSource already holds.
                logger.LogError(ex, "Search results fetch failed.");
                IsPreviewScreenVisible = false;
            }
            finally
            {
                searchSemaphoreSlim.Release();
            }

            // The first two entries are skipped, and only EntitlementWeb items are kept from the
            // rest. For example, with 5 items only items 3 to 5 are checked, and a null source
            // gives an empty sequence and so no tiles.
            var entitlementWebs = (SearchItemSource?.Skip(2).OfType<EntitlementWeb>()) ?? Enumerable.Empty<EntitlementWeb>();

            // Each lookup and mapping runs concurrently. Task.WhenAll returns the tiles in the
            // same order as entitlementWebs and rethrows if any lookup fails.
            EntitlementTile[] results = await Task.WhenAll(
                entitlementWebs.Select(async entitlement =>
                {
                    var entitlementObj = await EntitlementService.GetEntitlementAsync(entitlement.appId).ConfigureAwait(false);
                    return await EntitlementTileMapper.MapFromAsync(entitlementObj).ConfigureAwait(false);
                })
            ).ConfigureAwait(false);

            IsPreviewScreenVisible = false;
            // The bound results collection is replaced as a whole on the UI thread.
            await UiDispatcher.SafeActionAsync(() =>
            {
                SearchParameters.EntitlementSearchResults = new ObservableCollection<EntitlementTile>(results);
            });

            // This is true when the results are empty, and also when either reference is null,
            // because the null from ?. falls through to ?? true.
            IsEmptyState = !SearchParameters?.EntitlementSearchResults?.Any() ?? true;
            await CheckAndShowEnrollmentEulaBannerAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Parameters of any other type are ignored. A match assigns SearchParameters, which starts
        /// a load.
        /// </summary>
        public void HandleNavigatedToAsync(NavigatedToEventArgs e)
        {
            if (e?.Parameter is NavigationParameters navigationParameters)
            {
                SearchParameters = navigationParameters.GetValue<SearchParameters>("Search");
            }
        }

        /// <summary>
        /// Update UI on Entitlement Changed
        /// </summary>
        /// <param name="entitlementObj"></param>

        protected override async Task UpdateEntitlementAsync(Entitlement entitlementObj)
        {
            // A null entitlement is ignored before the semaphore is taken.
            if (entitlementObj == null)
            {
                return;
            }

            // Serializes tile updates so that overlapping change events do not interleave their
            // field writes.
            await updateEntitlementsSemaphore.WaitAsync();
            try
            {
                await UiDispatcher.SafeActionAsync(async () =>
                {
                    // Only the first tile with the same AppId is updated. Entitlements that are
                    // not among the current results are ignored.
                    var updateTile = SearchParameters.EntitlementSearchResults.FirstOrDefault(e => e?.AppId == entitlementObj.AppId);
                    if (updateTile != null)
                    {
                        updateTile.IsFavorite = entitlementObj.Favorite;
                        updateTile.Status = entitlementObj.Status;
                        updateTile.DownloadProgress = entitlementObj.DownloadProgress;
                        // The launch status is awaited after the other three fields have been
                        // copied.
                        updateTile.IsNativeLaunchable = await entitlementObj.GetNativeAppLaunchStatusAsync();
                    }
                });
            }
            finally
            {
                updateEntitlementsSemaphore.Release();
            }
        }

        #region Command Handler

        public override Task RefreshClickedAsync(object sender, RoutedEventArgs args)
        {
            // Refresh does nothing on this page apart from writing a debug log.
            logger.LogDebug("RefreshClickedAsync invoked on AppSearchPageViewModel, no refresh action is implemented.");
            return Task.CompletedTask;
        }

        private static void GoBackCommandClick()
        {
            // Navigates back through the shared Experience, which is why the method can be static.
            Experience.GoBack();
        }

        #endregion
    }
}
