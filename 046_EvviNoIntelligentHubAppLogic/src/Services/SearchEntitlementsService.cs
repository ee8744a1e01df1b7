/*
 * Runs an entitlement search through the search API and flattens the response into one
 * ObservableCollection of mixed objects for display. When there are results, the collection holds
 * a total header, then an app-results header followed by the apps with favorites first, then a
 * category header followed by the categories. Each app icon link is replaced by the icon path
 * stored for that app in the entitlement service, when one exists. Errors appear in the collection
 * as Exception items. A refresh-token grant failure is logged and broadcast through the messenger
 * as a TokenRefreshFailedEvent.
 */
namespace EvviNo.IntelligentHub.App.Logic.Services
{
    using System.Collections.ObjectModel;
    using Microsoft.Extensions.Logging;
    using Microsoft.Toolkit.Mvvm.Messaging;
    using EvviNo.Hub.Sdk.Validation;
    using EvviNo.IntelligentHub.App.Logic.Apis;
    using EvviNo.IntelligentHub.App.Logic.Interfaces;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Exceptions;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
    using EvviNo.IntelligentHub.Modules.Infra.Logic.Extensions;

    public class SearchEntitlementsService : ISearchEntitlementsService
    {
        private readonly IMessenger messenger;
        private readonly IResourceLoader resourceLoader;
        private readonly ISearchEntitlementsApi searchEntitlementsApi;
        private readonly IEntitlementService entitlementService;
        private readonly IAppSettings appSettings;
        private readonly ILogger<SearchEntitlementsService> logger;

        /// <summary>
        /// The token of this per-instance source is passed to every search call made by the
        /// service.
        /// </summary>
        internal CancellationTokenSource DownloadToken { get; } = new CancellationTokenSource();

        public SearchEntitlementsService(ILogger<SearchEntitlementsService> logger, IMessenger messenger, IResourceLoader resourceLoader, ISearchEntitlementsApi searchEntitlementsApi, IEntitlementService entitlementService, IAppSettings appSettings)
        {
            Validator.ValidateObject(logger, "logger");
            Validator.ValidateObject(messenger, "messenger");
            Validator.ValidateObject(resourceLoader, "resourceLoader");
            Validator.ValidateObject(searchEntitlementsApi, "searchEntitlementsApi");
            Validator.ValidateObject(entitlementService, "entitlementService");

            this.logger = logger;
            this.messenger = messenger;
            this.resourceLoader = resourceLoader;
            this.searchEntitlementsApi = searchEntitlementsApi;
            this.entitlementService = entitlementService;
            this.appSettings = appSettings;
        }

        /// <summary>
        /// Caught exceptions are turned into log entries and collection items, so the method
        /// returns a collection rather than throwing them. Items added before an exception stay in
        /// the returned collection.
        /// </summary>
        public async Task<ObservableCollection<object>> GetSearchResultsAsync(string searchText)
        {
            ObservableCollection<object> searchResults = new ObservableCollection<object>();
            try
            {
                EntitlementRootobject entitlements = await this.searchEntitlementsApi.SearchEntitlementAsync(searchText, this.DownloadToken.Token, appSettings.IsAppVolumesEnabled).ConfigureAwait(false);

                // If API failed
                if (entitlements == null)
                {
                    // The method continues after this step. With a null response both lists end up
                    // empty and total is 0, so the result holds only this Exception item.
                    searchResults.Add(new Exception("Server Error"));
                }

                // LINQ's OrderByDescending is a stable sort, so apps with equal favorite values
                // keep the order the API returned. A missing list at any level becomes an empty
                // collection.
                var entitlement = entitlements?._embedded?.entitlements?.OrderByDescending(item => item.favorite).ToObservableCollection() ?? new ObservableCollection<EntitlementWeb>();
                var categories = entitlements?._embedded?.categories?.ToObservableCollection() ?? new ObservableCollection<AppCategory>();

                // For example, 3 apps and 2 categories give a total of 5. The collection then
                // holds the total header, the app header, the 3 apps, the category header and the
                // 2 categories, which is 9 items.
                int total = entitlement.Count + categories.Count;
                if (total > 0)
                {
                    // Each header's resource string is used as a format string, with the count as
                    // its first argument.
                    searchResults.Add(new ResultsGroupByCategory<string>(string.Format(this.resourceLoader.GetString("TotalResults"), total)));
                    if (entitlement.Count > 0)
                    {
                        searchResults.Add(new ResultsGroupByCategory<string>(string.Format(this.resourceLoader.GetString("ResultsInAppNameAndDescription"), entitlement.Count)));

                        foreach (EntitlementWeb app in entitlement)
                        {
                            // Only apps with an icon link are looked up. Lookups are awaited one
                            // after another, one per app.
                            if (app?._links?.icon != null)
                            {
                                try
                                {
                                    Storage.Contract.Models.Entitlement dbEntitlement = await this.entitlementService.GetEntitlementAsync(app.appId).ConfigureAwait(false);
                                    // Changes the API object in place. The API's href is kept when
                                    // there is no stored entitlement or its IconPath is null.
                                    app._links.icon.href = dbEntitlement?.IconPath ?? app._links.icon.href;
                                }
                                catch (Exception e)
                                {
                                    // A failed lookup only leaves that app's original icon link;
                                    // the remaining apps are still processed.
                                    logger.LogError(e, "Failed to load entitlement icon for appId {AppId}", app.appId);
                                }
                            }
                        }

                        searchResults.AddRange(entitlement);
                    }

                    if (categories.Count > 0)
                    {
                        searchResults.Add(new ResultsGroupByCategory<string>(string.Format(this.resourceLoader.GetString("ResultsInCategories"), categories.Count)));
                        searchResults.AddRange(categories);
                    }
                }
            }
            catch (RefreshTokenInvalidGrantException refreshTokenInvalidGrantException)
            {
                this.logger.LogError(refreshTokenInvalidGrantException, "Refresh Token Invalid Exception");
                // No Exception item is added here. Unless items were added earlier, the caller
                // receives an empty collection.
                this.messenger.Send(new TokenRefreshFailedEvent(true));
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "GetSearchResultsAsync");
                // Only the message is carried into the new Exception item. The full exception with
                // its stack trace goes to the log.
                searchResults.Add(new Exception(ex.Message));
            }

            return searchResults;
        }
    }
}
