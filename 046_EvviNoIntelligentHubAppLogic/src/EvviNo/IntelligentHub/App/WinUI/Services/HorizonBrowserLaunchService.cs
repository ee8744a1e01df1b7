/*
 * Picks the launch URL for opening a virtual app in a web browser rather than a native client.
 * When the launch list is a single URL template, the template is filled with the "BROWSER" client
 * type and NPAPI support set to true. The result is then resolved through the base class's
 * access-policy call. Otherwise the first entry with handler BROWSER_ANY and context
 * URL_LAUNCHABLE is used, or an empty string if there is none.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using EvviNo.IntelligentHub.App.Logic.Apis;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;

namespace EvviNo.IntelligentHub.App.WinUI.Services
{
    public class HorizonBrowserLaunchService: VirtualAppLaunchService
    {
        public HorizonBrowserLaunchService(ILogger<HorizonBrowserLaunchService> logger, IAppActionApi appActionApi,
            ILauncherService launcherService, IMessenger messenger, IEntitlementService entitlementService,
            IVirtualAppLaunchHelper virtualAppLaunchHelper) 
            : base(logger, appActionApi, launcherService, messenger, entitlementService, virtualAppLaunchHelper)
        {
            launchType = "BROWSER";
        }

        protected override async Task<string> GetFinalLaunchUrlAsync(List<LaunchUrl> launchUrls, string appId)
        {
            if (virtualAppLaunchHelper.IsAccessPolicyUrl(launchUrls))
            {
                var authPolicyUrl = virtualAppLaunchHelper.BuildAuthPolicyUrl(launchUrls, "BROWSER", bool.TrueString);
                return await GetLaunchUrlWithAccessPolicyAsync(authPolicyUrl, appId).ConfigureAwait(false);
            }

            return virtualAppLaunchHelper.GetContextLaunchUrl(launchUrls, "BROWSER_ANY", "URL_LAUNCHABLE");
        }
    }
}
