using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Navigation;
using EvviNo.IntelligentHub.App.Logic.Apis;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Models;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Storage.Contract.Models;
using Hub.Tests.AppLogic;
using Xunit;

namespace Hub.Tests.App
{
    /// <summary>
    /// The search page the app's type registration names (AppSearchPage), through its view model
    /// from the app logic's container: the header opens it with the search text as navigation
    /// parameter.
    /// </summary>
    public class AppSearchPageTests
    {
        [Fact]
        public async Task Search_ShowsTheFoundAppsFavoritesFirst_AndTheEmptyStateWhenNothingIsFound()
        {
            var stored = new[] { new Entitlement { AppId = "1", Name = "Mail" }, new Entitlement { AppId = "2", Name = "Maps", Favorite = true } };
            var db = Fake<IEntitlementDbService>.Create().On(nameof(IEntitlementDbService.GetAllEntitlements), _ => stored.ToList());
            var api = Fake<ISearchEntitlementsApi>.Create().On(nameof(ISearchEntitlementsApi.SearchEntitlementAsync), a => (string)a[0] == "ma"
                ? new EntitlementRootobject { _embedded = new Embedded { entitlements = new[] { new EntitlementWeb { appId = "1" }, new EntitlementWeb { appId = "2", favorite = true } } } }
                : new EntitlementRootobject { _embedded = new Embedded { entitlements = new EntitlementWeb[0] } });
            var resources = Fake<IResourceLoader>.Create().On(nameof(IResourceLoader.GetString), a => "{0}");
            var host = new AppLogicHost(db, api, resources, Fake<IEntitlementMonitor>.Create(), Fake<IHubLandingMonitor>.Create());

            async Task<AppSearchPageViewModel> Search(string text)
            {
                var page = host.Get<AppSearchPageViewModel>();
                var parameters = new NavigationParameters();
                parameters.Add("Search", new SearchParameters { SearchText = text });
                page.HandleNavigatedToAsync(new NavigatedToEventArgs(null, (Type)null, NavigationType.New, true, parameters));
                // The page loads in the background; an empty result is done once the empty state shows.
                for (var i = 0; i < 100 && (page.SearchParameters.EntitlementSearchResults?.Count ?? 0) == 0 && !page.IsEmptyState; i++)
                {
                    await Task.Delay(50);
                }

                return page;
            }

            var found = await Search("ma");
            Assert.Equal(new[] { "Maps", "Mail" }, found.SearchParameters.EntitlementSearchResults.Select(t => t.Name));
            Assert.False(found.IsEmptyState);

            var none = await Search("zz");
            Assert.Empty(none.SearchParameters.EntitlementSearchResults);
            Assert.True(none.IsEmptyState);
        }
    }
}
