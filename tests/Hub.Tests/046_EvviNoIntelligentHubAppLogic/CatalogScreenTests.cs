using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.App.Logic.Apis;
using EvviNo.IntelligentHub.App.Logic.Events.Catalog;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Catalog;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.WebLinkBookmark;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Storage.Contract.Enums;
using EvviNo.IntelligentHub.Storage.Contract.Models;
using Microsoft.Toolkit.Mvvm.Messaging;
using Xunit;

namespace Hub.Tests.AppLogic
{
    public class CatalogScreenTests
    {
        /// <summary>
        /// The catalog with the given apps in its store; the monitors that would fetch them from
        /// the tenant are quiet.
        /// </summary>
        private static IEntitlementService Catalog(params Entitlement[] stored)
        {
            var db = Fake<IEntitlementDbService>.Create().On(nameof(IEntitlementDbService.GetAllEntitlements), _ => stored.ToList());
            return new AppLogicHost(db, Fake<IEntitlementMonitor>.Create(), Fake<IHubLandingMonitor>.Create()).Get<IEntitlementService>();
        }

        [Fact]
        public async Task Favorites_AreListedInTheOrderTheUserPicks()
        {
            var catalog = Catalog(
                new Entitlement { AppId = "1", Name = "Beta", Favorite = true, FavoriteOrder = 2, Size = 10 },
                new Entitlement { AppId = "2", Name = "Alpha", Favorite = true, FavoriteOrder = 3, Size = 30 },
                new Entitlement { AppId = "3", Name = "Gamma", Favorite = true, FavoriteOrder = 1, Size = 20 },
                new Entitlement { AppId = "4", Name = "Delta", Favorite = false });

            async Task<string[]> Names(SortOrder order) => (await catalog.GetSortedFavoriteEntitlementsAsync(order)).Select(e => e.Name).ToArray();

            Assert.Equal(new[] { "Alpha", "Beta", "Gamma" }, await Names(SortOrder.Ascending));
            Assert.Equal(new[] { "Gamma", "Beta", "Alpha" }, await Names(SortOrder.Descending));
            Assert.Equal(new[] { "Alpha", "Gamma", "Beta" }, await Names(SortOrder.Size));
            Assert.Equal(new[] { "Gamma", "Beta", "Alpha" }, await Names(SortOrder.Custom));
        }

        [Fact]
        public async Task CatalogSections_AnAllAppsCustomizationWithoutValues_StillListsEveryApp()
        {
            var landing = new HubLandingV4
            {
                customizations = new List<HubLandingV4.Customization>
                {
                    new() { name = "AllApps", customizationStatus = "ENABLED" },
                    new() { name = "Work", customizationStatus = "ENABLED", customizationValues = new() { new() { identifier = "2" } } },
                },
            };
            var db = Fake<IEntitlementDbService>.Create().On(nameof(IEntitlementDbService.GetAllEntitlements), _ => new List<Entitlement> { new() { AppId = "1", Name = "Beta" }, new() { AppId = "2", Name = "Alpha" } });
            var hubLanding = Fake<IHubLandingMonitor>.Create().On(nameof(IHubLandingMonitor.FetchHubLandingData), _ => landing);
            var catalog = new AppLogicHost(db, Fake<IEntitlementMonitor>.Create(), hubLanding).Get<IEntitlementService>();

            var sections = await catalog.GetSectionWiseEntitlementsAsync();

            Assert.Equal(new[] { "Work", "AllApps" }, sections.Keys);
            Assert.Equal(new[] { "Alpha" }, sections["Work"].Select(e => e.Name));
            Assert.Equal(new[] { "Alpha", "Beta" }, sections["AllApps"].Select(e => e.Name));
        }

        [Fact]
        public async Task WebsitesCategory_IsOfferedForACatalogOfWebAppsOfAnyKind()
        {
            var catalog = Catalog(new Entitlement { AppId = "1", Name = "Portal", Type = "ANYAPP" }, new Entitlement { AppId = "2", Name = "Mail", Type = "OKTA" });

            Assert.Contains("Websites", (await catalog.GetHubCategoriesAsync()).Select(c => c.name));
        }

        [Fact]
        public void WebLinkBookmarks_SortByNameEitherWay_AndKeepServerOrderOtherwise()
        {
            var bookmarks = new[] { new Bookmark { Name = "b" }, new Bookmark { Name = "c" }, new Bookmark { Name = "a" } };
            var monitor = Fake<IWebLinkBookmarkMonitor>.Create().On(nameof(IWebLinkBookmarkMonitor.FetchWebLinkBookmarkData), _ => bookmarks);
            var service = new AppLogicHost(monitor).Get<IWebLinkBookmarkService>();

            Assert.Equal("abc", string.Concat(service.GetSortedBookmarks(SortOrder.Ascending).Select(b => b.Name)));
            Assert.Equal("cba", string.Concat(service.GetSortedBookmarks(SortOrder.Descending).Select(b => b.Name)));
            Assert.Equal("bca", string.Concat(service.GetSortedBookmarks(SortOrder.Custom).Select(b => b.Name)));
        }

        [Fact]
        public async Task InstallingAnMdmApp_AsksFirst_ThenAsksTheAgentToSyncApps()
        {
            var answer = ContentMessageDialogResult.Secondary;
            var dialogs = Fake<IAppActionDialogService>.Create().On(nameof(IAppActionDialogService.ShowAsync), _ => answer);
            var api = Fake<IAppActionApi>.Create().On(nameof(IAppActionApi.InstallAppAsync), _ => new ActivateEntitlementResponse { status = "PROCESSING" });
            var stored = new Entitlement { AppId = "app-1", Name = "Tool" };
            var entitlements = Fake<IEntitlementService>.Create().On(nameof(IEntitlementService.GetEntitlementAsync), _ => stored);
            var status = Fake<IEntitlementStatusService>.Create();
            var agent = Fake<IHubClientPlatformCommunicationOperations>.Create().On(nameof(IHubClientPlatformCommunicationOperations.PublishEventAsync), _ => true);
            var service = new AppLogicHost(dialogs, api, entitlements, status, agent).Get<IAppActionService>();
            var tile = new EntitlementTile { AppId = "app-1", Type = "NATIVE", SubType = "INTERNAL", InstallUrl = "https://tenant.test/apps/app-1/install" };

            Assert.False(await service.InstallActionAsync(tile));
            Assert.Empty(api.Calls);

            answer = ContentMessageDialogResult.Primary;
            Assert.True(await service.InstallActionAsync(tile));
            Assert.Equal(new object[] { "https://tenant.test/apps/app-1/install" }, Assert.Single(api.CallsTo(nameof(IAppActionApi.InstallAppAsync))));
            Assert.Equal(new object[] { "LORDADEX.Hub.DSM.Sync", "APPS" }, Assert.Single(agent.CallsTo(nameof(IHubClientPlatformCommunicationOperations.PublishEventAsync))));
            Assert.Same(stored, Assert.Single(status.CallsTo(nameof(IEntitlementStatusService.UpdateApplicationStatus)))[0]);
        }

        [Fact]
        public void AnApprovalRequestTheServerRejects_IsShownInTheInfoBar()
        {
            var texts = Fake<IResourceLoader>.Create().On(nameof(IResourceLoader.GetString), a => a[0]);
            var host = new AppLogicHost(Fake<IEntitlementApi>.Create(), texts);
            var shown = new List<(string, bool)>();
            host.Get<IMessenger>().Register<List<(string, bool)>, InfoBarNotifyEvent>(shown, (r, m) => r.Add(m.Value));
            var dialog = host.Get<AppApprovalContentDialogViewModel>();
            dialog.SetData(new EntitlementTile { AppId = "app-1", Name = "Tool" });

            // The fake API answers null, as CreateAppApprovalRequestAsync does for a rejected request.
            dialog.SendForApprovalCommand.Execute(null);

            Assert.Equal(("RequestFailed/Text", true), Assert.Single(shown));
        }

        [Fact]
        public async Task CatalogRedirect_OpensTheAppLinkItCarries_AndLeavesOtherLinksToTheCaller()
        {
            var launcher = Fake<ILauncherService>.Create();
            var redirects = new AppLogicHost(launcher).Get<IGreenBoxRedirectsHandlerService>();

            Assert.False(redirects.HandleGbRedirects("https://tenant.test/catalog"));
            Assert.True(redirects.HandleGbRedirects("awjade://notify?action=REDIRECT&appType=0&uri=https%3A%2F%2Fapps.test%2Fopen%3Fid%3D7"));

            // The notify handler runs on its own; wait for its launch.
            for (var i = 0; i < 100 && !launcher.CallsTo(nameof(ILauncherService.LaunchUriAsync)).Any(); i++)
            {
                await Task.Delay(20);
            }

            var launched = Assert.Single(launcher.CallsTo(nameof(ILauncherService.LaunchUriAsync)));
            Assert.Equal(new Uri("https://apps.test/open?id=7"), launched[0]);
        }

        [Fact]
        public async Task CatalogRedirect_OpensAnInstalledClientsAppLink_NotItsFallback()
        {
            var launcher = Fake<ILauncherService>.Create().On(nameof(ILauncherService.IsAppInstalled), _ => true);
            var redirects = new AppLogicHost(launcher).Get<IGreenBoxRedirectsHandlerService>();

            Assert.True(redirects.HandleGbRedirects("awjade://notify?action=REDIRECT&appType=2&uri=receiver%3A%2F%2Fapps.test%2Fdesk&fallback=https%3A%2F%2Fapps.test%2Fget-client"));

            for (var i = 0; i < 100 && !launcher.CallsTo(nameof(ILauncherService.LaunchUriAsync)).Any(); i++)
            {
                await Task.Delay(20);
            }

            var launched = Assert.Single(launcher.CallsTo(nameof(ILauncherService.LaunchUriAsync)));
            Assert.Equal(new Uri("receiver://apps.test/desk"), launched[0]);
        }

        [Fact]
        public async Task PromotedCategories_FillTheCategoryBanner_NotTheAppTiles()
        {
            var entitlements = Fake<IEntitlementService>.Create()
                .On(nameof(IEntitlementService.PromotionType), _ => PromotionType.Categories)
                .On(nameof(IEntitlementService.GetHubPromotionsAsync), _ => (IEnumerable<string>)new[] { "Tools" })
                .On(nameof(IEntitlementService.GetHubCategoriesAsync), _ => (IEnumerable<HubLandingV4.Category>)new[] { new HubLandingV4.Category { name = "Games" }, new HubLandingV4.Category { name = "Tools" } });
            var page = new AppLogicHost(entitlements).Get<AppCatalogPageViewModel>();

            await page.PopulatePromotionBanner();

            Assert.Equal("Tools", ((HubLandingV4.Category)Assert.Single(page.PromotionCategories)).name);
            Assert.Empty(page.PromotionTiles);
        }

        [Fact]
        public async Task CategoryPage_ScrollingAddsTheNextPage_AndARefreshShowsTheNewList()
        {
            var apps = Enumerable.Range(1, 25).Select(i => new Entitlement { AppId = i.ToString(), Name = "App" + i }).ToList();
            var entitlements = Fake<IEntitlementService>.Create()
                .On(nameof(IEntitlementService.GetSortedEntitlementsForACategoryAsync), _ => (IEnumerable<Entitlement>)apps);
            var page = new AppLogicHost(entitlements).Get<AppCategoryPageViewModel>();

            await page.LoadPageDataAsync();
            Assert.Equal(20, page.Entitlements.Count);

            // The view asks for the next page as the user scrolls down.
            await page.LoadCategoryAppsAsync(false);
            Assert.Equal(apps.Select(a => a.Name), page.Entitlements.Select(t => t.Name));

            apps = new List<Entitlement> { new Entitlement { AppId = "26", Name = "New app" } };
            await page.RefreshClickedAsync(null, null);
            Assert.Equal("New app", Assert.Single(page.Entitlements).Name);
        }

        [Fact]
        public void InstallMonitor_ListsTwoInstallingAppsKnownByOneIdentifierEach()
        {
            var host = new AppLogicHost();
            var monitor = (ActivityMonitorViewModel)host.Get<IActivityMonitorViewModel>();
            var messenger = host.Get<IMessenger>();

            messenger.Send(new ProcessedApplicationStatusChangedEvent(new ProcessedApplicationStatusDto { Id = "app-1", Name = "Editor", Status = ApplicationInstallStatus.Downloading }));
            messenger.Send(new ProcessedApplicationStatusChangedEvent(new ProcessedApplicationStatusDto { Id = "app-2", Name = "Viewer", Status = ApplicationInstallStatus.Installing }));

            Assert.Equal(new[] { "Editor", "Viewer" }, monitor.ActiveAppsInstallStatus.Select(s => s.Name).OrderBy(n => n));
        }
    }
}
