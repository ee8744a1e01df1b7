/*
 * Caches entitlements, keyed by app id, and the hub landing customizations, categories and
 * promotion ids, then serves filtered and sorted views of them to callers. The constructor starts
 * the first load without awaiting it. Later reloads run when EntitlementDataRefreshedEvent or
 * HubLandingDataRefreshedEvent arrives through the messenger. refreshEntitlements guards the
 * entitlement cache and refreshHubLandingData guards the hub landing lists. The two initialize
 * semaphores stop overlapping refresh requests. Hub landing data is always loaded after
 * entitlements, because its validity checks and app promotions read the entitlement cache.
 * Favorite and status changes are written through entitlementDbService.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.App.Logic.Events.Catalog;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using Category = EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.HubLandingV4.Category;
using Customization = EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.HubLandingV4.Customization;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Logic.Extensions;
using EvviNo.IntelligentHub.Storage.Contract.Models;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.IntelligentHub.App.Logic.Services
{
    public class EntitlementService : IEntitlementService, IDisposable
    {
        private readonly ILogger<EntitlementService> logger;
        private readonly IMessenger messenger;
        private readonly IHubLandingMonitor hubLandingMonitor;
        private readonly IEntitlementMonitor entitlementMonitor;
        private readonly IEntitlementDbService entitlementDbService;

        private bool disposedValue;
        /// <summary>
        /// Keyed by AppId. A reload swaps in a whole new dictionary instead of changing this one,
        /// so readers holding the old Values snapshot are not affected.
        /// </summary>
        private ConcurrentDictionary<string, Entitlement> Entitlements { get; set; } = new ConcurrentDictionary<string, Entitlement>();
        private IList<Customization> HubCustomizations { get; set; } = new List<Customization>();
        private IList<Category> HubCategories { get; set; } = new List<Category>();
        private IList<string> HubPromotionIds { get; set; } = new List<string>();
        /// <summary>
        /// Guards Entitlements. Every reader and writer of the entitlement cache waits on this
        /// semaphore, and so do both load paths.
        /// </summary>
        private readonly SemaphoreSlim refreshEntitlements = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Used only with WaitAsync(0) in RefreshEntitlementDataAsync, so a second call made while
        /// one is running returns at once.
        /// </summary>
        private readonly SemaphoreSlim initializeEntitlements = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Gates RefreshAllDataAsync in the same skip-if-busy way. It is separate from
        /// initializeEntitlements, so RefreshEntitlementDataAsync and RefreshAllDataAsync can run
        /// at the same time.
        /// </summary>
        private readonly SemaphoreSlim initializeHubLanding = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Guards HubCustomizations, HubCategories, HubPromotionIds and isCategoriesEnabled, which
        /// LoadHubLandingData replaces together.
        /// </summary>
        private readonly SemaphoreSlim refreshHubLandingData = new SemaphoreSlim(1, 1);
        /// <summary>
        /// The fixed built-in categories and customizations, filled in Initialize. They are merged
        /// with the backend lists when returned to callers.
        /// </summary>
        private IEnumerable<Category> genericCategories = new List<Category>();
        private IEnumerable<Customization> genericCustomization = new List<Customization>();
        /// <summary>
        /// Set only when LoadPromotionData runs. If the hub landing data has no enabled Promotions
        /// item, it keeps its previous value.
        /// </summary>
        public PromotionType PromotionType { get; set; }
        /// <summary>
        /// True only when the last loaded customizations include one named Categories whose status
        /// is exactly ENABLED.
        /// </summary>
        private bool isCategoriesEnabled { get; set; }
        public EntitlementService(ILogger<EntitlementService> logger,
                                  IMessenger messenger,
                                  IHubLandingMonitor hubLandingService,
                                  IEntitlementMonitor entitlementMonitor,
                                  IEntitlementDbService entitlementDbService)
        {
            // Each dependency is checked before the service stores it or uses it.
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(messenger, nameof(messenger));
            Validator.ValidateObject(hubLandingService, nameof(hubLandingService));
            Validator.ValidateObject(entitlementMonitor, nameof(entitlementMonitor));
            Validator.ValidateObject(entitlementDbService, nameof(entitlementDbService));
            this.logger = logger;
            this.messenger = messenger;
            hubLandingMonitor = hubLandingService;
            this.entitlementMonitor = entitlementMonitor;
            this.entitlementDbService = entitlementDbService;
            // Handlers are registered before the first load starts. A refresh message sent during
            // that load is then handled: it waits on the semaphores instead of being missed.
            RegisterForEvents();
            Initialize();
        }

        /// <summary>
        /// Returns null when entitlements is null, and returns the input unchanged for any other
        /// SortOrder. OrderBy is stable, so a list that is already sorted by name keeps name order
        /// among ties. For example, two entitlements of equal Size stay in name order when sorted
        /// by Size.
        /// </summary>
        private static IEnumerable<Entitlement> SortEntitlements(SortOrder sortOrder, IEnumerable<Entitlement> entitlements)
        {
            switch (sortOrder)
            {
                case SortOrder.Ascending:
                    return entitlements?.OrderBy(x => x.Name);

                case SortOrder.Descending:
                    return entitlements?.OrderByDescending(x => x.Name);

                case SortOrder.Size:
                    return entitlements?.OrderByDescending(x => x.Size);

                case SortOrder.RecentlyAdded:
                    return entitlements?.OrderByDescending(x => x.InstallDate);

                default:
                    return entitlements;
            }
        }

        public async Task RefreshEntitlementDataAsync()
        {
            // WaitAsync(0) does not wait. If a refresh is already running, this call returns at
            // once without waiting for that refresh to finish.
            if (!await initializeEntitlements.WaitAsync(0).ConfigureAwait(false))
            {
                return;
            }
            try
            {
                // Only asks the monitor to refresh. This service's own cache is reloaded later, in
                // the EntitlementDataRefreshedEvent handler.
                await entitlementMonitor.RefreshEntitlementsAsync(true, true).ConfigureAwait(false);
            }
            finally
            {
                initializeEntitlements.Release();
            }
        }

        /// <summary>
        /// Skips the call if another RefreshAllDataAsync is in progress. The hub landing and
        /// entitlement refreshes then run at the same time, and the method finishes only when both
        /// are done.
        /// </summary>
        public async Task RefreshAllDataAsync()
        {
            if (!await initializeHubLanding.WaitAsync(0).ConfigureAwait(false))
            {
                return;
            }
            try
            {
                var tasksToRun = new List<Task>
                {
                    hubLandingMonitor.RefreshHubLandingDataAsync(true, true),
                    entitlementMonitor.RefreshEntitlementsAsync(true, true)
                };
                await Task.WhenAll(tasksToRun).ConfigureAwait(false);
            }
            finally
            {
                initializeHubLanding.Release();
            }
        }

        /// <summary>
        /// Waits for any hub landing reload in progress. The backend customizations come first,
        /// followed by the built-in AllApps and ActiveApps items that Union does not treat as
        /// duplicates.
        /// </summary>
        public async Task<IEnumerable<Customization>> GetHubCustomizationsAsync()
        {
            await refreshHubLandingData.WaitAsync().ConfigureAwait(false);
            try
            {
                return HubCustomizations.Union(genericCustomization);
            }
            finally
            {
                refreshHubLandingData.Release();
            }
        }

        /// <summary>
        /// Only built-in categories that currently match some entitlement are included, and they
        /// come before the backend categories.
        /// </summary>
        public async Task<IEnumerable<Category>> GetHubCategoriesAsync()
        {
            await refreshHubLandingData.WaitAsync()
                                       .ConfigureAwait(false);
            try
            {
                return GetValidGenericCategories()
                        .Union(HubCategories);
            }
            finally
            {
                refreshHubLandingData.Release();
            }
        }

        public async Task<IEnumerable<string>> GetHubPromotionsAsync()
        {
            await refreshHubLandingData.WaitAsync().ConfigureAwait(false);
            try
            {
                // This is the list object itself. LoadHubLandingData replaces it on reload rather
                // than clearing it.
                return HubPromotionIds;
            }
            finally
            {
                refreshHubLandingData.Release();
            }
        }

        /// <summary>
        /// Results are ordered by FavoriteOrder, ascending.
        /// </summary>
        public async Task<IEnumerable<Entitlement>> GetFavoritedEntitlementsAsync()
        {
            await refreshEntitlements.WaitAsync().ConfigureAwait(false);
            try
            {
                return FavoritedEntitlementValues();
            }
            finally
            {
                refreshEntitlements.Release();
            }
        }

        public async Task<IEnumerable<Entitlement>> GetEntitlementsForACategoryAsync(Category category)
        {
            await refreshEntitlements.WaitAsync().ConfigureAwait(false);
            try
            {
                // A null category yields an empty result instead of an error.
                if (category == null)
                {
                    return Enumerable.Empty<Entitlement>();
                }

                // The five built-in names resolve through fixed entitlement rules. A backend
                // category with one of those names therefore ignores its own appIds.
                if (TryGetEntitlementForGenericCategory(category.name, out var genericCatergoryEntitlments))
                {
                    return genericCatergoryEntitlments;
                }

                // Custom categories list the cached entitlements whose AppId appears in appIds,
                // sorted by name. If appIds is null, nothing matches.
                return EntitlementValues()
                                .Where(e => category.appIds?.Contains(e.AppId) ?? false)
                                .OrderBy(x => x.Name);
            }
            finally
            {
                refreshEntitlements.Release();
            }
        }

        public async Task<Entitlement> GetEntitlementAsync(string appId)
        {
            await refreshEntitlements.WaitAsync().ConfigureAwait(false);
            try
            {
                // A null appId makes ConcurrentDictionary.TryGetValue throw ArgumentNullException.
                // An unknown id returns null.
                return Entitlements.TryGetValue(appId, out var entitlement)
                            ? entitlement
                            : null;
            }
            finally
            {
                refreshEntitlements.Release();
            }
        }

        public async Task<IEnumerable<Entitlement>> GetEntitlementsAsync()
        {
            await refreshEntitlements.WaitAsync().ConfigureAwait(false);
            try
            {
                // Values of a ConcurrentDictionary is a snapshot, so the result does not change if
                // the cache is reloaded later.
                return EntitlementValues();
            }
            finally
            {
                refreshEntitlements.Release();
            }
        }

        /// <summary>
        /// Atomically grab all entitlements and hublanding units
        /// to provide a map of customization names -> entitlements within the customization.
        /// </summary>
        public async Task<Dictionary<string, IEnumerable<Entitlement>>> GetSectionWiseEntitlementsAsync()
        {
            // Takes the entitlement lock before the hub landing lock, in the same order as
            // InitializeDataAsync.
            await refreshEntitlements.WaitAsync().ConfigureAwait(false);
            await refreshHubLandingData.WaitAsync().ConfigureAwait(false);
            var result = new Dictionary<string, IEnumerable<Entitlement>>();
            try
            {
                foreach (var customization in HubCustomizations)
                {
                    // Customizations kept by LoadHubLandingData have at least one value, unless
                    // they are AllApps or ActiveApps. One without values lists no apps of its own,
                    // so it gets no section here; AllApps then gets the full list below.
                    if (!(customization.customizationValues?.Count > 0))
                    {
                        continue;
                    }

                    // The identifiers are app ids. An entitlement belongs to the section when its
                    // AppId is one of them.
                    var customizationValues = customization.customizationValues
                                                            .Select(cv => cv.identifier);

                    var entitlements = EntitlementValues()
                                                .Where(e => customizationValues.Contains(e.AppId))
                                                .OrderBy(x => x.Name);

                    // TryAdd keeps the first customization with a given name, so a later duplicate
                    // name adds no second section.
                    result.TryAdd(customization.name, entitlements);
                }
                // This is skipped if an AllApps customization with values already made an AllApps
                // section. Otherwise every cached entitlement is listed, sorted by name.
                result.TryAdd("AllApps", EntitlementValues().OrderBy(x => x.Name));
            }
            finally
            {
                refreshEntitlements.Release();
                refreshHubLandingData.Release();
            }
            return result;
        }

        /// <summary>
        /// Unlike GetEntitlementsForACategoryAsync, custom categories are not sorted by name first.
        /// With an unhandled SortOrder they come back in dictionary order, while built-in
        /// categories stay sorted by name.
        /// </summary>
        public async Task<IEnumerable<Entitlement>> GetSortedEntitlementsForACategoryAsync(Category category, SortOrder sortOrder)
        {
            await refreshEntitlements.WaitAsync().ConfigureAwait(false);
            try
            {
                if (category == null)
                {
                    return Enumerable.Empty<Entitlement>();
                }

                if (TryGetEntitlementForGenericCategory(category.name, out var genericCatergoryEntitlments))
                {
                    return SortEntitlements(sortOrder, genericCatergoryEntitlments);
                }

                var entitlements = EntitlementValues()
                                        .Where(e => category.appIds?.Contains(e.AppId) ?? false);

                return SortEntitlements(sortOrder, entitlements);
            }
            finally
            {
                refreshEntitlements.Release();
            }
        }

        public async Task<bool> ToggleFavoriteAsync(string appId, bool favorite)
        {
            // The lookup and update hold the entitlement lock, so a reload cannot replace the
            // dictionary in between.
            await refreshEntitlements.WaitAsync().ConfigureAwait(false);
            try
            {
            if (Entitlements.TryGetValue(appId, out var entitlement))
            {
                /*
                 * When marking a favorite, put the Entitlement at the end of the list.
                 */
                var favorites = FavoritedEntitlementValues();
                // The last favorite is read before Favorite is changed below, so the entitlement's
                // own new flag does not affect it. For example, if the favorites have orders 1, 2
                // and 5, a new favorite gets 6. With no favorites, it gets 1.
                var lastFavorite = favorites.LastOrDefault();

                entitlement.Favorite = favorite;
                // Unfavoriting resets the order to 0.
                entitlement.FavoriteOrder = favorite ? (lastFavorite?.FavoriteOrder ?? 0) + 1 : 0;

                // The change is saved to the database while the lock is still held. The method
                // returns false only when appId is not in the cache.
                await entitlementDbService.UpdateEntitlementAsync(entitlement).ConfigureAwait(false);
                return true;
            }
            return false;
            }
            finally
            {
                refreshEntitlements.Release();
            }
        }

        /// <summary>
        /// Numbers the given app ids 1, 2, 3 and so on, in the order given. Ids not found in the
        /// cache are skipped without using up a number. For example, the list a, x, b with x
        /// unknown gives a=1 and b=2.
        /// </summary>
        public async Task<bool> ReorderFavoriteEntitlementsAsync(IEnumerable<string> entitlementAppids)
        {
            await refreshEntitlements.WaitAsync().ConfigureAwait(false);
            try
            {
            var i = 1;
            foreach (var appId in entitlementAppids)
            {
                if (Entitlements.TryGetValue(appId, out var entitlement))
                {
                    entitlement.FavoriteOrder = i++;
                }
            }

            // Only entitlements marked Favorite are saved. Ids in the list that are not favorites
            // still get a new FavoriteOrder in memory. The method returns true whatever the input.
            await entitlementDbService.UpdateEntitlementsAsync(FavoritedEntitlementValues()).ConfigureAwait(false);
            return true;
            }
            finally
            {
                refreshEntitlements.Release();
            }
        }

        /// <summary>
        /// Entries whose AppId is not cached are ignored. Each matched entitlement is saved on its
        /// own.
        /// </summary>
        public async Task UpdateEntitlementsAsync(IEnumerable<Entitlement> entitlements, bool raiseUpdateEvent = true)
        {
            var updatedEntitlements = new List<Entitlement>();
            await refreshEntitlements.WaitAsync().ConfigureAwait(false);
            try
            {
                foreach (var entitlement in entitlements)
                {
                    logger.LogInformation("Entitlement- AppId: {AppId}", entitlement.AppId);
                    if (Entitlements.TryGetValue(entitlement.AppId, out var entitlementToUpdate))
                    {
                        // Only these status and install fields are copied onto the cached
                        // instance. Name, Favorite, FavoriteOrder and the other fields keep their
                        // cached values.
                        entitlementToUpdate.Status = entitlement.Status;
                        entitlementToUpdate.InstallDate = entitlement.InstallDate;
                        entitlementToUpdate.InstallStatus = entitlement.InstallStatus;
                        entitlementToUpdate.LaunchUrl = entitlement.LaunchUrl;
                        entitlementToUpdate.Version = entitlement.Version;
                        entitlementToUpdate.DownloadProgress = entitlement.DownloadProgress;
                        entitlementToUpdate.HideNotification = entitlement.HideNotification;
                        entitlementToUpdate.UserInstalled = entitlement.UserInstalled;
                        entitlementToUpdate.AssumeManaged = entitlement.AssumeManaged;
                        entitlementToUpdate.ShowInHistory = entitlement.ShowInHistory;
                        await entitlementDbService.UpdateEntitlementAsync(entitlementToUpdate).ConfigureAwait(false);
                        updatedEntitlements.Add(entitlementToUpdate);
                    }
                }
            }
            finally
            {
                // The lock is released before the message is sent. Listeners that call back into
                // the getters while handling the message therefore do not wait on it.
                refreshEntitlements.Release();

                // The message is sent from finally. If an update fails partway, listeners still
                // receive the entitlements updated before the failure.
                if (raiseUpdateEvent)
                {
                    //Raise a message for any listeners that the entitlements have been changed 
                    messenger.Send(new EntitlementsChangedEvent(updatedEntitlements));
                }
            }
        }

        /// <summary>
        /// disposedValue makes repeated calls do nothing. The messenger registrations are removed
        /// before the semaphores are disposed, so no new reload begins after disposal.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    messenger.Unregister<EntitlementDataRefreshedEvent>(this);
                    messenger.Unregister<HubLandingDataRefreshedEvent>(this);
                    refreshEntitlements.Dispose();
                    refreshHubLandingData.Dispose();
                    initializeEntitlements.Dispose();
                    initializeHubLanding.Dispose();
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private IEnumerable<Entitlement> EntitlementValues()
        {
            // A snapshot of the current dictionary's values. Filters run over this copy, not over
            // the live dictionary.
            return Entitlements.Values;
        }

        private void RegisterForEvents()
        {
            // Each message triggers a reload from the database into the cache, done under the
            // matching semaphore.
            messenger.TryRegister<EntitlementService, EntitlementDataRefreshedEvent>(this, async (obj, @event) =>
                                                                                           {
                                                                                               await LoadEntitlementsAsync().ConfigureAwait(false);
                                                                                           });
            messenger.TryRegister<EntitlementService, HubLandingDataRefreshedEvent>(this, async (obj, @event) =>
                                                                                       {
                                                                                           await LoadHubLandingDataAsync().ConfigureAwait(false);
                                                                                       });
        }

        /// <summary>
        /// Run only once to initialize the public states
        /// </summary>
#pragma warning disable S3216 // "ConfigureAwait(false)" should be used
        private void Initialize()
        {
            // The built-in categories. Each is shown only while IsValidCategory finds matching
            // entitlements, and its contents come from TryGetEntitlementForGenericCategory.
            genericCategories = new List<Category>
                            {
                                new()  { name = "AllApps" },
                                new()  { name = "ActiveApps" },
                                new()  { name = "Websites" },
                                new()  { name = "VirtualApps" },
                                new()  { name = "WindowsApps" }
                            };
            // The built-in customizations. GetHubCustomizationsAsync always adds them after the
            // backend customizations.
            genericCustomization = new List<Customization>
                                       {
                                           new()
                                           {
                                               name = "AllApps"
                                           },
                                           new()
                                           {
                                               name = "ActiveApps"
                                           }
                                   };

            // Not awaited, so the constructor returns while loading goes on. Both semaphores are
            // free at this point, and their WaitAsync calls complete at once. InitializeDataAsync
            // therefore holds both before control comes back here, and the getters wait for the
            // first load.
            InitializeDataAsync().ConfigureAwait(false);
        }
#pragma warning restore S3216 // "ConfigureAwait(false)" should be used

        private async Task InitializeDataAsync()
        {
            //try to load entitlements data from backend
            logger.LogInformation("~!~ Initializing Data");
            // The hub landing lock is taken now but released only after hub landing data loads.
            // Callers cannot see hub data that was validated against an empty entitlement cache.
            await refreshEntitlements.WaitAsync().ConfigureAwait(false);
            await refreshHubLandingData.WaitAsync().ConfigureAwait(false);
            try
            {
                // A failure here is logged and not rethrown. The cache stays as it was, empty on
                // first start, and hub landing loading still runs.
                await entitlementMonitor.RefreshEntitlementsAsync(true, false).ConfigureAwait(false);
                //load entitlements from DB
                LoadEntitlements();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(InitializeDataAsync), Array.Empty<object>());
            }
            finally
            {
                // Releasing the entitlement lock here lets entitlement readers go ahead while hub
                // landing data is still loading.
                refreshEntitlements.Release();
            }

            try
            {
                //start service ping to get entitlement status info
                messenger.Send(new EnrichEntitlementStatusDataEvent());

                //try to load hub landing data from backend & DB
                await hubLandingMonitor.RefreshHubLandingDataAsync(true, false).ConfigureAwait(false);
                // Runs after the entitlements are loaded, because customization and category
                // validity and app promotions all read Entitlements.
                LoadHubLandingData();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(InitializeDataAsync), Array.Empty<object>());
            }
            finally
            {
                refreshHubLandingData.Release();
            }
        }

#pragma warning disable S3216 // "ConfigureAwait(false)" should be used
        /// <summary>
        /// Called by the EntitlementDataRefreshedEvent handler. Errors are logged, and the previous
        /// cache is kept.
        /// </summary>
        internal async Task LoadEntitlementsAsync()
        {
            logger.LogInformation("~!~ EntitlementDataRefreshed starting");
            await refreshEntitlements.WaitAsync().ConfigureAwait(false);
            try
            {
                LoadEntitlements();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(LoadEntitlementsAsync), Array.Empty<object>());
            }
            finally
            {
                refreshEntitlements.Release();
            }
        }
#pragma warning restore S3216 // "ConfigureAwait(false)" should be used

        private void LoadEntitlements()
        {
            //load entitlements from DB
            var entitlementsFromDB = entitlementDbService.GetAllEntitlements();
            // A null database result is treated as an empty list, which empties the cache.
            var entitlements = entitlementsFromDB ?? Enumerable.Empty<Entitlement>();
            var newEntitlements = new ConcurrentDictionary<string, Entitlement>();

            logger.LogInformation("Entitlements from DB {Count}", entitlements.Count());
            var i = 0;
            foreach (var ent in entitlements)
            {
                logger.LogInformation("Ent{I} - {Ent}", ++i, ent?.ToString() ?? "It was null!");
                // With duplicate AppIds, TryAdd keeps the first entitlement and drops the later
                // ones.
                newEntitlements.TryAdd(ent?.AppId, ent);
            }

            // The dictionary is assigned last. An exception earlier in the loop leaves the old
            // cache in place.
            Entitlements = new ConcurrentDictionary<string, Entitlement>(newEntitlements);
        }

#pragma warning disable S3216 // "ConfigureAwait(false)" should be used
        private async Task LoadHubLandingDataAsync()
        {
            await refreshHubLandingData.WaitAsync().ConfigureAwait(false);
            try
            {
                LoadHubLandingData();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(LoadHubLandingDataAsync), Array.Empty<object>());
            }
            finally
            {
                refreshHubLandingData.Release();
            }
        }
#pragma warning restore S3216 // "ConfigureAwait(false)" should be used

        private void LoadHubLandingData()
        {
            //load hub data from DB
            var hubLanding = hubLandingMonitor.FetchHubLandingData();
            // A null hub landing result changes nothing: all lists and flags keep their previous
            // values.
            if (hubLanding != null)
            {
                //load customisation
                if (hubLanding.customizations != null)
                {
                    // A new list is built, not the old one cleared, so a list already returned to
                    // a caller does not change.
                    HubCustomizations = new List<Customization>();
                    HubCustomizations.AddRange(hubLanding.customizations.Where(cust => IsValidCustomization(cust)));
                    // Reads the raw customizations because Categories never passes
                    // IsValidCustomization. The status match is case-sensitive here.
                    isCategoriesEnabled = hubLanding.customizations
                                                    .Any(cust => cust.name == "Categories"
                                                                && cust.customizationStatus == "ENABLED");
                }

                //load categories                
                if (hubLanding.categories != null)
                {
                    // A null categories value leaves the previous HubCategories in place. Backend
                    // categories with custom names are kept only when they have at least one
                    // appId.
                    HubCategories = new List<Category>();
                    HubCategories.AddRange(
                        hubLanding.categories
                                    .Values
                                    ?.Where(category => IsValidCategory(category)));
                }

                //load promotions
                var promotionItem = hubLanding.customizations
                                                ?.FirstOrDefault(cust => cust.name == "Promotions"
                                                        && "ENABLED".Equals(cust.customizationStatus)
                                                        && cust.customizationValues != null);
                // Promotions are reset on every load that has hub landing data. Categories are
                // loaded before this point, because category promotions are filtered against
                // HubCategories.
                HubPromotionIds = new List<string>();
                if (promotionItem != null)
                {
                    LoadPromotionData(promotionItem);
                }
            }
        }

        private void LoadPromotionData(Customization promotionItem)
        {
            // If even one value has the APPLICATION entity type, every identifier in the item is
            // treated as an app id.
            if (promotionItem.customizationValues?.FirstOrDefault(cv => cv.customizationEntityType == "APPLICATION") != null)
            {
                //Promotion type = app
                PromotionType = PromotionType.Apps;
                var appIds = promotionItem.customizationValues.Select(cv => cv.identifier).ToList();
                // Keeps only ids of cached entitlements, in the order the customization lists
                // them. For example, values c, a, b with only a and c cached give c, a.
                HubPromotionIds.AddRange(EntitlementValues()
                                            .Where(e => appIds.Contains(e.AppId))
                                            .OrderBy(e => appIds.IndexOf(e.AppId))
                                            .Select(e => e.AppId));
            }
            else
            {
                //Promotion type = category
                PromotionType = PromotionType.Categories;
                // Keeps the identifiers that match a loaded hub category name, in customization
                // order. The built-in categories are not checked here.
                var categoryIds = (promotionItem.customizationValues?.Select(cv => cv.identifier) ?? Enumerable.Empty<string>())
                                                        .Where(id => HubCategories.Any(e => e.name == id))
                                                        .ToList();
                HubPromotionIds.AddRange(categoryIds);
            }
        }

        /// <summary>
        /// For Special Hub Landing Cases, where no Category info is coming from Landing Bakcend. We can use this method to provide different Valid Category list. 
        /// </summary>
        private bool TryGetEntitlementForGenericCategory(string categoryName, out IEnumerable<Entitlement> entitlements)
        {
            // Name matches are exact and case-sensitive. The five built-in names return true with
            // a name-sorted list, and any other name returns false with an empty list.
            switch (categoryName)
            {
                case "AllApps":
                    // THINAPP subtypes are listed only when ThinappPackage is true. Every other
                    // entitlement is listed.
                    entitlements = EntitlementValues().Where(e => e.ThinappPackage == true || e.SubType != "THINAPP").OrderBy(e => e.Name);
                    return true;

                case "WindowsApps":
                    entitlements = EntitlementValues().Where(e => e.Type == "NATIVE" && e.SubType != "THINAPP").OrderBy(e => e.Name);
                    return true;

                case "ActiveApps":
                    // Native, non-THINAPP apps whose status is active, or completed and still
                    // shown in history.
                    entitlements = EntitlementValues().Where(e => e.Type == "NATIVE" && e.SubType != "THINAPP" && (e.Status.IsActive() || (e.Status.Completed() && e.ShowInHistory))).OrderBy(e => e.Name);
                    return true;

                case "Websites":
                    // Websites covers the WEB, ANYAPP and OKTA types.
                    entitlements = EntitlementValues().Where(e => e.Type == "WEB" || e.Type == "ANYAPP" || e.Type == "OKTA").OrderBy(e => e.Name);
                    return true;

                case "VirtualApps":
                    entitlements = EntitlementValues().Where(e => e.Type == "VIRTUAL").OrderBy(e => e.Name);
                    return true;

                default:
                    entitlements = Enumerable.Empty<Entitlement>();
                    return false;
            }
        }

        /// <summary>
        /// Returns the flag from the last hub landing load. It is false until a load finds an
        /// enabled Categories customization.
        /// </summary>
        public bool IsCategoriesEnabled()
        {
            return isCategoriesEnabled;
        }

        public async Task<IEnumerable<Entitlement>> GetSortedFavoriteEntitlementsAsync(SortOrder sortOrder)
        {
            var entitlement = await GetFavoritedEntitlementsAsync().ConfigureAwait(false);
            // The favorites are already ordered by FavoriteOrder. An unhandled SortOrder keeps
            // that order, and the other orders fall back to it for ties.
            return SortEntitlements(sortOrder, entitlement);
        }

        private IEnumerable<Entitlement> FavoritedEntitlementValues() => Entitlements.Values.Where(e => e.Favorite).OrderBy(e => e.FavoriteOrder);

        /// <summary>
        /// Each built-in category is checked against the current entitlements every time the list
        /// is enumerated.
        /// </summary>
        private IEnumerable<Category> GetValidGenericCategories() => genericCategories.Where(c => IsValidCategory(c));

        private bool IsValidCategory(Category category)
        {
            switch (category?.name)
            {
                // ActiveApps counts as valid when any native non-THINAPP app exists, whatever its
                // status.
                case "WindowsApps" or "ActiveApps":
                    return EntitlementValues().Any(e => e.Type == "NATIVE" && e.SubType != "THINAPP");

                case "Websites":
                    // WEB, ANYAPP and OKTA count here, matching the Websites list.
                    return EntitlementValues().Any(e => e.Type == "WEB" || e.Type == "ANYAPP" || e.Type == "OKTA");

                case "VirtualApps":
                    return EntitlementValues().Any(e => e.Type == "VIRTUAL");

                // AllApps is valid while any entitlement is cached. A null category has a null
                // name, falls to default, and is invalid.
                case "AllApps":
                    return EntitlementValues().Any();

                // Custom categories need at least one app id.
                default:
                    return category?.appIds?.Count > 0;
            }
        }

        private bool IsValidCustomization(Customization customization)
        {
            // Status is compared without regard to case. Null or non-enabled customizations are
            // dropped.
            if (customization == null || !"ENABLED".Equals(customization.customizationStatus, StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }

            switch (customization.name)
            {
                // These three are never kept in HubCustomizations. Promotions and Categories are
                // read from the raw hub landing data in LoadHubLandingData instead.
                case "Promotions" or "Favorites" or "Categories":
                    return false;

                case "AllApps":
                    return EntitlementValues().Any();

                case "ActiveApps":
                    return EntitlementValues().Any(e => e.Type == "NATIVE" && e.SubType != "THINAPP");

                // Other customizations need at least one value, which is why
                // GetSectionWiseEntitlementsAsync can skip those without values.
                default:
                    return customization.customizationValues?.Count > 0;
            }
        }
    }
}
