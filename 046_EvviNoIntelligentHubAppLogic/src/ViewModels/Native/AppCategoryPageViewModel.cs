/*
 * Drives a page that lists the hub's categories and the app tiles of the selected one.
 * LoadPageDataAsync fetches categories, then LoadCategoryAppsAsync fetches the sorted entitlements
 * for SelectedCategory, caches them and hands them to LoadCategoryAppsInternalAsync, which maps
 * them to tiles and shows them in pages of 20 through LoadMoreItemsAsync. The Entitlements,
 * Categories and SelectedCategory setters run their changes through UiDispatcher. A semaphore from
 * the base class keeps a category load and a tile update from overlapping, and the sort order is
 * read from and written back to app settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Input;
using Microsoft.Toolkit.Mvvm.Messaging;
using Microsoft.UI.Xaml;
using EvviNo.Hub.Sdk.Navigation;
using EvviNo.IntelligentHub.App.Logic.Extensions;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Mappers;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using Category = EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.HubLandingV4.Category;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.IntelligentHub.Modules.Infra.Logic.Extensions;
using EvviNo.IntelligentHub.Storage.Contract.Models;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native
{
    public class AppCategoryPageViewModel : PageViewModelBase
    {
        #region Private members

        private readonly IAppSettings appSettings;
        /// <summary>
        /// Set while LoadMoreItemsAsync adds a page, so a call that arrives before that page is
        /// added returns at once instead of adding it twice.
        /// </summary>
        private bool isLoadingMoreItems;
        private Category selectedCategory;
        /// <summary>
        /// Last entitlements fetched for SelectedCategory. SortEntitlementsAsync re-sorts this list
        /// instead of fetching again, so it is only as fresh as the last LoadCategoryAppsAsync.
        /// </summary>
        private IEnumerable<Entitlement> _entitlementsForACategoryCache;
        private ObservableCollection<Category> categories;

        #endregion

        #region Public properties

        public ObservableCollection<EntitlementTile> Entitlements
        {
            get => entitlements;
            set => UiDispatcher.SafeAction(() => SetProperty(ref entitlements, value));
        }
        private ObservableCollection<EntitlementTile> entitlements = new();
        public Category SelectedCategory
        {
            get => selectedCategory;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref selectedCategory, value);
                    // Any switch of category, including one from navigation, drops the old tiles
                    // at once, so tiles of the previous category never show under the new one
                    // while the next load runs.
                    Entitlements = new ObservableCollection<EntitlementTile>();
                });
            }             
        }
        public ObservableCollection<Category> Categories
        {
            get => categories;
            set => UiDispatcher.SafeAction(() => SetProperty(ref categories, value));
        }
        public RelayCommand AppCategoryGoBackCommand { get; set; }
        #endregion

        #region Constructor
        public AppCategoryPageViewModel(
            IMessenger messenger,
            IResourceLoader resourceLoader,
            IUIDispatcher uiDispatcher,
            IEntitlementService entitlementService,
            ISearchEntitlementsService searchEntitlementsService,
            IAppActionService appActionService,
            IExperienceManager experienceManager,
            IAppEulaService appEulaService,
            IEnrollmentEulaService enrollmentEulaService,
            ILogger<AppCategoryPageViewModel> logger, IAppSettings appSettings)
            : base(messenger:messenger,
                  resourceLoader: resourceLoader,
                  uiDispatcher: uiDispatcher,
                  entitlementService: entitlementService,
                  searchEntitlementsService: searchEntitlementsService,
                  appActionService: appActionService,
                  experienceManager: experienceManager,
                  appEulaService: appEulaService,
                  enrollmentEulaService: enrollmentEulaService,
                  logger: logger,
                  appSettings: appSettings)
        {
            this.appSettings = appSettings;
            RegisterForEvents();
            AppCategoryGoBackCommand = new RelayCommand(() => { AppCategoryGoBackCommandClick(); });
            // Display and sort order are set before any load, so the first LoadCategoryAppsAsync
            // already asks for the saved sort order.
            SetAppDisplayOrder(AppDisplayOrder.None);
            SetSortOrder();
        }

        #endregion

        #region Public methods

        public override async Task LoadPageDataAsync()
        {
            var categories = await EntitlementService.GetHubCategoriesAsync().ConfigureAwait(false);
            // A null result becomes an empty list, so the page shows no categories rather than
            // failing.
            Categories = new ObservableCollection<Category>(categories ?? Enumerable.Empty<Category>());

            await LoadCategoryAppsAsync(true).ConfigureAwait(false);
            await CheckAndShowEnrollmentEulaBannerAsync().ConfigureAwait(false);
        }

        public async Task SortEntitlementsAsync()
        {
            // The chosen order is saved first, so SetSortOrder picks it up the next time this view
            // model is built.
            appSettings.FavoritesSortItem = SortOrder;
            Entitlements?.Clear();
            // Sorts the cached list from the last load without fetching; the cleared collection
            // then refills from its first page.
            var entitlements = SortEntitlementsBySelectedOrder(_entitlementsForACategoryCache);
            await LoadCategoryAppsInternalAsync(entitlements)
                .ConfigureAwait(false);
        }

        public async Task LoadCategoryAppsAsync(bool showPreviewScreen)
        {
            IsPreviewScreenVisible = showPreviewScreen;
            // Waits for any running tile update or load, so UpdateEntitlementAsync never changes
            // tiles while they are being replaced.
            await updateEntitlementsSemaphore.WaitAsync();
            try
            {
                _entitlementsForACategoryCache = await Task.Run(() => EntitlementService.GetSortedEntitlementsForACategoryAsync(SelectedCategory, SortOrder));
                // A full load, the one that shows the preview screen, shows the tiles again from
                // the first page; a load from scrolling adds the next page to those shown.
                if (showPreviewScreen)
                {
                    await UiDispatcher.SafeActionAsync(() => Entitlements?.Clear());
                }
                await LoadCategoryAppsInternalAsync(_entitlementsForACategoryCache)
                    .ConfigureAwait(false);
            }
            finally
            {
                // The finally block frees the semaphore and hides the preview and refresh state
                // even when the fetch or mapping throws.
                updateEntitlementsSemaphore.Release();
                IsPreviewScreenVisible = false;
                RefreshInProgress = false;
            }
        }

        public async Task LoadMoreItemsAsync(ObservableCollection<EntitlementTile> entitlementTiles)
        {
            // Returns at once when a page is already being added or every tile is already shown.
            if (isLoadingMoreItems || !HasMoreItems(entitlementTiles))
                return;
            try
            {
                isLoadingMoreItems = true;
                // Skips the tiles already shown and takes up to 20. Example: with 45 tiles and 20
                // shown, this adds 20 (count 40), the next call adds 5, and then HasMoreItems
                // returns false.
                var moreItems = await Task.Run(() => entitlementTiles.Skip(Entitlements.Count).Take(20).ToList());
                // Adds to the collection held in the field, the same one Entitlements returns.
                await UiDispatcher.SafeActionAsync(() => entitlements.AddRange(moreItems));
            }
            finally
            {
                isLoadingMoreItems = false;
            }
        }
        #endregion

        #region Private methods

        private bool HasMoreItems(ICollection entitlementTiles)
        {
            // A null collection gives a null count, and comparing null with a number is false, so
            // null input means no more items.
            int? totalItemCount = entitlementTiles?.Count;
            int currentItemsCount = Entitlements.Count;
            return totalItemCount > currentItemsCount && totalItemCount != null;
        }

        public virtual void HandleNavigatedTo(NavigatedToEventArgs e)
        {
            // Only navigation parameters are read; any other parameter or a null event leaves the
            // category unchanged.
            if (e?.Parameter is NavigationParameters)
            {
                var data = e.Parameter as NavigationParameters;
                if (data != null)
                {
                    // Setting the category through the property also clears the shown tiles; no
                    // load is started here.
                    SelectedCategory = data.GetValue<Category>("SelectedCategory");
                }
            }
        }

        public override async Task OnAppLaunchClicked(EntitlementTile entitlement)
        {
            // Apps that need approval or are device-managed are not launched from the tile; their
            // detail page opens instead.
            if (entitlement.IsApprovalFlowRequired || entitlement.IsMdmEntitlement)
            {
                OnGoToAppDetailClicked(entitlement);
                return;
            }
            await base.OnAppLaunchClicked(entitlement).ConfigureAwait(false);
        }

        public override async Task RefreshClickedAsync(object sender, RoutedEventArgs args)
        {
            // Refreshes the service's data, then reloads categories and tiles with the preview
            // screen; LoadCategoryAppsAsync also clears RefreshInProgress in its finally block.
            RefreshInProgress = true;
            await EntitlementService.RefreshEntitlementDataAsync().ConfigureAwait(false);
            await LoadPageDataAsync().ConfigureAwait(false);
            RefreshInProgress = false;
        }

        private void AppCategoryGoBackCommandClick()
        {
            Experience.GoBack();
        }

        private async Task LoadCategoryAppsInternalAsync(IEnumerable<Entitlement> entitlements)
        {
            // The processor count is the limit passed to WhenAllBatched while entitlements are
            // mapped to tiles.
            var maxNumberOfTasksInParallel = Environment.ProcessorCount;

            var entitlementTiles = new ObservableCollection<EntitlementTile>(
                await entitlements
                    .Select(EntitlementTileMapper.MapFromAsync)
                    .WhenAllBatched(maxNumberOfTasksInParallel)
                    .ConfigureAwait(false));

            // Every entitlement is mapped, but only the next page of up to 20 tiles is added here;
            // later pages come from further LoadMoreItemsAsync calls.
            await LoadMoreItemsAsync(entitlementTiles);
            // A pending EULA prompt is checked only after the tiles are added.
            await ShowPendingEulaAsync().ConfigureAwait(false);
        }

        protected async override Task UpdateEntitlementAsync(Entitlement entitlementObj)
        {

            if (entitlementObj == null) return;
            // Shares the semaphore with LoadCategoryAppsAsync, so the tile found below is not
            // replaced while it is being updated.
            await updateEntitlementsSemaphore.WaitAsync();
            try
            {
                // The lookup by AppId runs on the UI dispatcher, where the collection is changed;
                // an app not shown on this page is ignored, and the finally block still frees the
                // semaphore.
                var entitlementToUpdate = await UiDispatcher.SafeFuncAsync(() =>
                    Entitlements?.FirstOrDefault(e => e.AppId == entitlementObj.AppId));
                if (entitlementToUpdate == null) return;
                // Launch status is fetched before returning to the UI dispatcher, so only the four
                // assignments run there.
                var isNativeLaunchable = await entitlementObj.GetNativeAppLaunchStatusAsync().ConfigureAwait(false);

                await UiDispatcher.SafeActionAsync(() =>
                {
                    entitlementToUpdate.IsFavorite = entitlementObj.Favorite;
                    entitlementToUpdate.Status = entitlementObj.Status;
                    entitlementToUpdate.DownloadProgress = entitlementObj.DownloadProgress;
                    entitlementToUpdate.IsNativeLaunchable = isNativeLaunchable;
                });
            }
            finally
            {
                updateEntitlementsSemaphore.Release();
            }
        }

        public override void OnGoToAppDetailClicked(EntitlementTile entitlement)
        {
            var parameters = new NavigationParameters();
            // The tile and the catalog page name go to the detail page under the keys "DetailApp"
            // and "HomePage".
            parameters.Add("DetailApp", entitlement);
            parameters.Add("HomePage", HubExperiences.AppCatalogPage.Name);
            ExperienceManager.Navigate(HubExperiences.AppDetailPage.Name, parameters, false);
        }

        private void SetSortOrder()
        {
            // A saved Custom or None order falls back to Ascending, and any other saved order is
            // reused. Example: a saved None gives Ascending.
            if (appSettings.FavoritesSortItem == SortOrder.Custom || appSettings.FavoritesSortItem == SortOrder.None)
            {
                SortOrder = SortOrder.Ascending;
            }
            else
            {
                SortOrder = appSettings.FavoritesSortItem;
            }
        }
        #endregion
    }
}
