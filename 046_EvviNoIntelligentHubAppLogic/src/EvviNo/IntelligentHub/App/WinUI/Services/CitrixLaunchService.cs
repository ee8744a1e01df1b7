using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.App.Logic.Apis;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;

namespace EvviNo.IntelligentHub.App.WinUI.Services
{
    public class CitrixLaunchService : VirtualAppLaunchService
    {
        private readonly IAppSettings appSettings;

        public CitrixLaunchService(ILogger<CitrixLaunchService> logger, IAppActionApi appActionApi,
            ILauncherService launcherService, IMessenger messenger, IEntitlementService entitlementService,
            IVirtualAppLaunchHelper virtualAppLaunchHelper, IAppSettings appSettings) :
            base(logger, appActionApi, launcherService, messenger, entitlementService, virtualAppLaunchHelper)
        {
            Validator.ValidateObject(appSettings, nameof(appSettings));
            this.appSettings = appSettings;
            launchType = "CITRIX";
        }

        protected override async Task<string> GetFinalLaunchUrlAsync(List<LaunchUrl> launchUrls, string appId)
        {
            // The tenant flag is inverted: when UseNonNPAPIForCitrixLaunch is false, the
            // native-client path is taken.
            var useNativeClient =
                !appSettings.TenantCustomizationResponse.UseNonNPAPIForCitrixLaunch;

            if (virtualAppLaunchHelper.IsAccessPolicyUrl(launchUrls))
            {
                // The bool reaches the helper as "True" or "False", which it upper-cases to look
                // up the NPAPISupported map of the template's query parameters.
                var authPolicyUrl = virtualAppLaunchHelper.BuildAuthPolicyUrl(launchUrls, "NATIVE", useNativeClient.ToString());
                return await GetLaunchUrlWithAccessPolicyAsync(authPolicyUrl, appId).ConfigureAwait(false);
            }

            // Both branches want a URL_FILE_DOWNLOAD entry and differ only in handler; when no
            // entry matches, the helper returns an empty string.
            return useNativeClient ? virtualAppLaunchHelper.GetContextLaunchUrl(launchUrls, "BROWSER_NPAPI_SUPPORTED", "URL_FILE_DOWNLOAD") :
                    virtualAppLaunchHelper.GetContextLaunchUrl(launchUrls, "CITRIX_RECEIVER", "URL_FILE_DOWNLOAD");
        }
        private readonly string storeUrl = "ms-windows-store://pdp/?ProductId=xpfcg3278hx4x9";
        private readonly string launchProtocol = "receiver://";

        protected override async Task<bool> CheckLaunchPrerequisiteAsync()
        {
            try
            {
                var isCitrixReceiverInstalled = await launcherService.IsAppInstalledAsync(launchProtocol).ConfigureAwait(false);
                if (isCitrixReceiverInstalled)
                {
                    return true;
                }
                logger.LogInformation("Launching store to download citrix receiver.");

                await launcherService.LaunchUriAsync(new Uri(storeUrl)).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Error while checking avilability of citrix receiver");
            }

            return false;
        }
    }
}
