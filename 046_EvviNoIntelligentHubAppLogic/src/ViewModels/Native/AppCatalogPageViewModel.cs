/*
 * Loads and presents an app catalog page: hub categories, customizations and per-section
 * entitlement tiles, plus a promotion banner filled in the background. LoadAppCatalogAppsAsync is
 * the main path. It queries the entitlement service, maps each non-empty section's entitlements
 * into sorted tiles, and publishes the results through properties whose setters run on the UI
 * dispatcher. A semaphore shared with UpdateEntitlementAsync keeps a full reload and per-app
 * status updates from touching the sections at the same time. The sort order comes from saved
 * settings when the page is built, and SortEntitlements writes it back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using Microsoft.UI.Xaml;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using Category = EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.HubLandingV4.Category;
using Customization = EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.HubLandingV4.Customization;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.IntelligentHub.App.Logic.Extensions;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Mappers;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native
{
	public class AppCatalogPageViewModel : PageViewModelBase
    {
        /// <summary>
        /// Kept for PopulatePromotionDataAsync, which fetches each promoted app's description.
        /// </summary>
        private readonly IAppDetailsService appDetailsService;
        /// <summary>
        /// Kept so SetSortOrder can read, and SortEntitlements can persist, FavoritesSortItem.
        /// </summary>
        private readonly IAppSettings appSettings;

        private ObservableCollection<AppCatalogSection> appCatalogSections;
        private ObservableCollection<Category> categories;
        private ObservableCollection<Customization> customizationItems;
        private bool isCategoriesEnabled;
        private bool hasCustomizations;
        private bool isHubLandingErrorState;
        private bool isEmptyState;
        /// <summary>
        /// Created up front rather than left null, because PopulatePromotionBanner calls Clear on
        /// these collections directly when there are no promotions.
        /// </summary>
        private ObservableCollection<object> promotionTiles = new ObservableCollection<object>();
        private ObservableCollection<object> promotionCategories = new ObservableCollection<object>();

        /// <summary>
        /// Each public property setter in this class goes through UiDispatcher.SafeAction, because
        /// the loading code runs on thread-pool threads and change notifications must reach bound
        /// controls on the UI thread.
        /// </summary>
        public ObservableCollection<Category> Categories
        {
            get => categories;
            set => UiDispatcher.SafeAction(() => SetProperty(ref categories, value));
        }

        public ObservableCollection<Customization> CustomizationItems
        {
            get => customizationItems;
            set => UiDispatcher.SafeAction(() => SetProperty(ref customizationItems, value));
        }

        public ObservableCollection<AppCatalogSection> AppCatalogSections
        {
            get => appCatalogSections;
            set => UiDispatcher.SafeAction(() => SetProperty(ref appCatalogSections, value));
        }

        public bool IsCategoriesEnabled
        {
            get => isCategoriesEnabled;
            set => UiDispatcher.SafeAction(() => SetProperty(ref isCategoriesEnabled, value));
        }

        public bool HasCustomizations
        {
            get => hasCustomizations;
            set => UiDispatcher.SafeAction(() => SetProperty(ref hasCustomizations, value));
        }

        public bool IsHubLandingErrorState
        {
            get => isHubLandingErrorState;
            set => UiDispatcher.SafeAction(() => SetProperty(ref isHubLandingErrorState, value));
        }

        public bool IsEmptyState
        {
            get => isEmptyState;
            set => UiDispatcher.SafeAction(() => SetProperty(ref isEmptyState, value));
        }

        public ObservableCollection<object> PromotionTiles
        {
            get => promotionTiles;
            set => UiDispatcher.SafeAction(() => SetProperty(ref promotionTiles, value));
        }

        public ObservableCollection<object> PromotionCategories
        {
            get => promotionCategories;
            set => UiDispatcher.SafeAction(() => SetProperty(ref promotionCategories, value));
        }

        /// <summary>
        /// Registers for events before the display order is set. SetAppDisplayOrder runs here while
        /// AppCatalogSections is still null, so only the base state changes. SetSortOrder then
        /// restores the saved sort order before any load happens.
        /// </summary>
        public AppCatalogPageViewModel(
            IMessenger messenger,
            IResourceLoader resourceLoader,
            IUIDispatcher uiDispatcher,
            IEntitlementService entitlementService,
            ISearchEntitlementsService searchEntitlementsService,
            IAppActionService appActionService,
            IExperienceManager experienceManager,
            IAppDetailsService appDetailsService,
            ILogger<AppCatalogPageViewModel> logger,
            IAppEulaService appEulaService,
            IEnrollmentEulaService enrollmentEulaService,
            IAppSettings appSettings)
            : base(messenger, resourceLoader, uiDispatcher, entitlementService, searchEntitlementsService, appActionService, experienceManager, appEulaService, enrollmentEulaService, logger, appSettings)
        {
            this.appDetailsService = appDetailsService;
            this.appSettings = appSettings;

            RegisterForEvents();

            SetAppDisplayOrder(AppDisplayOrder.None);
            SetSortOrder();
        }

        public override Task LoadPageDataAsync()
        {
            // Shows the preview screen until loading ends; the finally block of
            // LoadAppCatalogAppsAsync hides it again, even when loading fails.
            IsPreviewScreenVisible = true;

            // The work runs on the thread pool. The enrollment EULA banner check starts only after
            // the catalog load has returned.
            return Task.Run(async () =>
            {
                await LoadAppCatalogAppsAsync().ConfigureAwait(false);
                await CheckAndShowEnrollmentEulaBannerAsync().ConfigureAwait(false);
            });
        }

        public async Task LoadAppCatalogAppsAsync()
        {
            // Held for the whole rebuild, so UpdateEntitlementAsync cannot walk AppCatalogSections
            // while it is being replaced. The finally block releases it.
            await updateEntitlementsSemaphore.WaitAsync().ConfigureAwait(false);

            try
            {
                // The three service queries start together and are awaited as a group. A null
                // result from any of them becomes an empty sequence, so a missing section map
                // gives an empty catalog rather than an exception.
                Task<IEnumerable<Category>> hubCategoriesTask = EntitlementService.GetHubCategoriesAsync();
                Task<IEnumerable<Customization>> hubCustomizationsTask = EntitlementService.GetHubCustomizationsAsync();
                Task<Dictionary<string, IEnumerable<Storage.Contract.Models.Entitlement>>> sectionWiseEntitlementsTask = EntitlementService.GetSectionWiseEntitlementsAsync();

                await Task.WhenAll(hubCategoriesTask, hubCustomizationsTask, sectionWiseEntitlementsTask).ConfigureAwait(false);

                IEnumerable<Category> hubCategories = (await hubCategoriesTask.ConfigureAwait(false)) ?? Enumerable.Empty<Category>();
                IEnumerable<Customization> hubCustomizations = (await hubCustomizationsTask.ConfigureAwait(false)) ?? Enumerable.Empty<Customization>();
                IEnumerable<KeyValuePair<string, IEnumerable<Storage.Contract.Models.Entitlement>>> sectionWiseEntitlements = (await sectionWiseEntitlementsTask.ConfigureAwait(false)) ?? Enumerable.Empty<KeyValuePair<string, IEnumerable<Storage.Contract.Models.Entitlement>>>();

                Categories = new ObservableCollection<Category>(hubCategories);
                CustomizationItems = new ObservableCollection<Customization>(hubCustomizations);

                // HasCustomizations and IsCategoriesEnabled both depend on whether any entitlement
                // exists at all. For example, with zero entitlements both are false, even if the
                // service reports categories as enabled.
                IEnumerable<Storage.Contract.Models.Entitlement> entitlements = await EntitlementService.GetEntitlementsAsync().ConfigureAwait(false);
                HasCustomizations = entitlements.Any();
                IsCategoriesEnabled = EntitlementService.IsCategoriesEnabled() && entitlements.Any();

                // Passed to WhenAllBatched as its batch argument. SortEntitlementsBySelectedOrder
                // builds its mapping tasks with a lazy Select, so no tile mapping starts until
                // WhenAllBatched enumerates the sequence.
                int maxDegreeOfParallelism = Environment.ProcessorCount;

                List<AppCatalogSection> catalogSections = new List<AppCatalogSection>();
                // Sections whose entitlement list is empty are skipped. Sections are added in the
                // order the dictionary yields them, and the current AppDisplayOrder is stamped on
                // each one.
                foreach (KeyValuePair<string, IEnumerable<Storage.Contract.Models.Entitlement>> swe in sectionWiseEntitlements.Where(swe => swe.Value.Any()))
                {
                    EntitlementTile[] catalogEntitlements =
                        await SortEntitlementsBySelectedOrder(swe)
                        .WhenAllBatched(maxDegreeOfParallelism)
                        .ConfigureAwait(false);

                    catalogSections.Add(new AppCatalogSection
                    {
                        AppSectionName = swe.Key,
                        Entitlements = new ObservableCollection<EntitlementTile>(catalogEntitlements),
                        AppDisplayOrder = AppDisplayOrder,
                    });
                }

                AppCatalogSections = new ObservableCollection<AppCatalogSection>(catalogSections);

                // The empty state is driven by the full entitlement list, not by the number of
                // sections built above.
                var isEmptyState = !entitlements.Any();
                IsEmptyState = isEmptyState;
                logger.LogInformation("IsEmptyState: {IsEmptyState}", isEmptyState);

                // Not awaited, so the promotion banner fills in on its own and does not delay the
                // EULA prompt or the release of the semaphore. Its exceptions are logged here
                // because nothing else observes this task.
                Task.Run(async () =>
                {
                    try
                    {
                        await PopulatePromotionBanner().ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, nameof(PopulatePromotionBanner));
                    }
                });

                await ShowPendingEulaAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error loading app catalog apps");
            }
            finally
            {
                updateEntitlementsSemaphore.Release();
                // Cleared here as well as in RefreshClickedAsync, so a refresh indicator never
                // stays on after a failed load.
                RefreshInProgress = false;
                IsPreviewScreenVisible = false;
            }
        }

        public async Task PopulatePromotionBanner()
        {
            // With no promotions, both banner collections are emptied on the UI thread, so stale
            // tiles from an earlier load disappear. Categories are fetched only when there is
            // something to promote.
            var promotionItems = await EntitlementService.GetHubPromotionsAsync().ConfigureAwait(false);
            if (promotionItems == null || !promotionItems.Any())
            {
                UiDispatcher.SafeAction(() =>
                {
                    PromotionTiles.Clear();
                    PromotionCategories.Clear();
                });
                return;
            }

            var hubCategories = await EntitlementService.GetHubCategoriesAsync().ConfigureAwait(false);

            await PopulatePromotionDataAsync(promotionItems, hubCategories).ConfigureAwait(false);
        }

        /// <summary>
        /// Saves the chosen order to settings first, then replaces each section's tile collection
        /// with a reordered copy of its existing tiles. Sections and tiles are not reloaded from
        /// the service.
        /// </summary>
        public void SortEntitlements()
        {
            appSettings.FavoritesSortItem = SortOrder;

            if (AppCatalogSections != null)
            {
                foreach (AppCatalogSection catalogSection in AppCatalogSections)
                {
                    catalogSection.Entitlements = new ObservableCollection<EntitlementTile>(SortEntitlementsBySelectedOrder(catalogSection.Entitlements));
                }
            }
        }

        /// <summary>
        /// Passes the new order to the base class, then copies the resulting AppDisplayOrder onto
        /// every section already built. Sections built later get it in LoadAppCatalogAppsAsync.
        /// </summary>
        public override void SetAppDisplayOrder(AppDisplayOrder orderType)
        {
            base.SetAppDisplayOrder(orderType);

            if (AppCatalogSections != null)
            {
                foreach (AppCatalogSection catalogSection in AppCatalogSections)
                {
                    catalogSection.AppDisplayOrder = AppDisplayOrder;
                }
            }
        }

        public async void OnInstallClicked(EntitlementTile entitlement)
        {
            await AppActionService.InstallActionAsync(entitlement).ConfigureAwait(false);
        }

        public async void OnUninstallClicked(EntitlementTile entitlement)
        {
            // The debug entry is written only when the uninstall action reports success.
            if (await AppActionService.UninstallActionAsync(entitlement).ConfigureAwait(false))
            {
                logger.LogDebug("Uninstall action completed for entitlement: {AppName}", entitlement.Name);
            }
        }

        public override async Task RefreshClickedAsync(object sender, RoutedEventArgs args)
        {
            RefreshInProgress = true;
            // The error flag is reset before the refresh, so a server error raised during the new
            // load can set it again through OnServerErrors.
            IsHubLandingErrorState = false;

            await EntitlementService.RefreshAllDataAsync().ConfigureAwait(false);

            await LoadAppCatalogAppsAsync().ConfigureAwait(false);

            RefreshInProgress = false;
        }

        protected override void RegisterForEvents()
        {
            base.RegisterForEvents();
            // Server error events are routed to OnServerErrors, which reacts only to the hub
            // landing error type.
            Messenger.TryRegister<AppCatalogPageViewModel, ServerErrorEvent>(this,
                (obj, @event) => OnServerErrors(@event.Value));
        }

        protected override void UnregisterEvents()
        {
            base.UnregisterEvents();
            Messenger.Unregister<RefreshWebLinkBookmarksEvent>(this);
        }

        protected override async Task UpdateEntitlementAsync(Storage.Contract.Models.Entitlement entitlementObj)
        {
            // A null entitlement returns before the semaphore is taken, so nothing needs
            // releasing.
            if (entitlementObj == null)
            {
                return;
            }

            // Waits for any catalog rebuild in progress, so the update lands on the newly built
            // tiles rather than on collections that are about to be replaced.
            await updateEntitlementsSemaphore.WaitAsync();

            try
            {
                await UiDispatcher.SafeActionAsync(async () =>
                {
                    if (AppCatalogSections == null)
                    {
                        return;
                    }

                    // An app can appear in several sections, so every section is searched. In each
                    // one only the first tile with the same AppId is updated.
                    foreach (AppCatalogSection catalogSection in AppCatalogSections)
                    {
                        EntitlementTile matchingEntitlement =
                            catalogSection.Entitlements.FirstOrDefault(e => e.AppId == entitlementObj.AppId);

                        if (matchingEntitlement == null)
                        {
                            continue;
                        }

                        matchingEntitlement.IsFavorite = entitlementObj.Favorite;
                        matchingEntitlement.Status = entitlementObj.Status;
                        matchingEntitlement.DownloadProgress = entitlementObj.DownloadProgress;
                        // The launch status is re-evaluated on each update instead of being copied
                        // from the stored entitlement.
                        matchingEntitlement.IsNativeLaunchable = await entitlementObj.GetNativeAppLaunchStatusAsync();
                    }
                });
            }
            finally
            {
                updateEntitlementsSemaphore.Release();
            }
        }

        private async Task PopulatePromotionDataAsync(IEnumerable<string> promotionItems, IEnumerable<Category> hubCategories)
        {
            try
            {
                var promotionType = EntitlementService.PromotionType;
                // Only Apps and Categories fill a collection. Any other promotion type leaves both
                // collections as they were. Each case replaces only its own collection.
                switch (promotionType)
                {
                    case PromotionType.Apps:
                        // For each promoted app ID, the entitlement and app details are fetched
                        // together. Task.WhenAll keeps the results in promotion order, so IDs "a",
                        // "b" give tiles a, b. Missing details leave Description null.
                        var tileTasks = promotionItems.Select(async appId =>
                        {
                            var entitlementTask = EntitlementService.GetEntitlementAsync(appId);
                            var appDetailsTask = appDetailsService.GetAppDetailsAsync(appId);

                            await Task.WhenAll(entitlementTask, appDetailsTask).ConfigureAwait(false);

                            return new PromotionTile
                            {
                                Entitlement =
                                    await EntitlementTileMapper.MapFromAsync(await entitlementTask.ConfigureAwait(false))
                                        .ConfigureAwait(false),
                                Description = (await appDetailsTask.ConfigureAwait(false))?.Description
                            };
                        });

                        var tiles = await Task.WhenAll(tileTasks).ConfigureAwait(false);

                        PromotionTiles = new ObservableCollection<object>(tiles);
                        break;

                    case PromotionType.Categories:
                        // Keeps the hub categories whose name appears in the promotion list, in
                        // hub category order. For example, promotions ["Finance"] against
                        // categories Finance and HR keep only Finance.
                        PromotionCategories =
                            new ObservableCollection<object>(hubCategories.Where(category => promotionItems.Contains(category.name)));
                        break;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged, not rethrown. The banner collections stay as they were
                // before the call.
                logger.LogError(ex, nameof(PopulatePromotionDataAsync));
            }
        }

        private void OnServerErrors(string errorType)
        {
            UiDispatcher.SafeActionAsync(() =>
            {
                // Every other error type is ignored by this page.
                if (errorType == "GetHubLandingError")
                {
                    IsHubLandingErrorState = true;
                }
            });
        }

        private IEnumerable<Task<EntitlementTile>> SortEntitlementsBySelectedOrder(
            KeyValuePair<string, IEnumerable<Storage.Contract.Models.Entitlement>> swe)
        {
            // Each case sorts by a single key. Descending puts "Mail" before "Acrobat". Size and
            // RecentlyAdded put the largest size, or the latest install date, first.
            switch (SortOrder)
            {
                case SortOrder.Descending:
                    return swe.Value
                        .OrderByDescending(e => e.Name)
                        .Select(e => EntitlementTileMapper.MapFromAsync(e));
                case SortOrder.Size:
                    return swe.Value
                        .OrderByDescending(e => e.Size)
                        .Select(e => EntitlementTileMapper.MapFromAsync(e));
                case SortOrder.RecentlyAdded:
                    return swe.Value
                        .OrderByDescending(e => e.InstallDate)
                        .Select(e => EntitlementTileMapper.MapFromAsync(e));
                case SortOrder.Ascending:
                case SortOrder.None:
                case SortOrder.Custom:
                // Ascending, None, Custom and any unknown value all sort by name
                // ascending.
                default:
                    return swe.Value
                        .OrderBy(e => e.Name)
                        .Select(e => EntitlementTileMapper.MapFromAsync(e));
            }
        }

        /// <summary>
        /// Reads the saved sort order once at construction. For example, a saved Size value is kept
        /// as Size, while a saved Custom value becomes Ascending.
        /// </summary>
        private void SetSortOrder()
        {
            // None and Custom have no ordering of their own here, so a saved value of either
            // starts the page in alphabetical order.
            if (appSettings.FavoritesSortItem == SortOrder.None || appSettings.FavoritesSortItem == SortOrder.Custom)
            {
                SortOrder = SortOrder.Ascending;

                return;
            }

            SortOrder = appSettings.FavoritesSortItem;
        }
    }
}
