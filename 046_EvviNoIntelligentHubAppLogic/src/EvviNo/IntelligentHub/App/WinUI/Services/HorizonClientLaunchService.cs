using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using EvviNo.IntelligentHub.App.Logic.Apis;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Exceptions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;

namespace EvviNo.IntelligentHub.App.WinUI.Services
{
    /// <summary>
    /// Launches Horizon resources through the native Horizon client, keyed as "NATIVE". Both the
    /// current "horizon-client" scheme and the legacy "evteto-view" scheme are accepted.
    /// </summary>
    public class HorizonClientLaunchService : VirtualAppLaunchService
    {
        /// <summary>
        /// Bare scheme names are compared against Uri.Scheme in LaunchUriAsync; the protocol fields
        /// below add "://" for handler probes and for string rewriting.
        /// </summary>
        private const string LaunchScheme = "horizon-client";
        private const string LegacyLaunchScheme = "evteto-view";

        private readonly string launchProtocol = "horizon-client://";
        private readonly string legacyLaunchProtocol = "evteto-view://";

        public HorizonClientLaunchService(ILogger<HorizonClientLaunchService> logger, IAppActionApi appActionApi,
            ILauncherService launcherService, IMessenger messenger, IEntitlementService entitlementService,
            IVirtualAppLaunchHelper virtualAppLaunchHelper) 
            : base(logger, appActionApi, launcherService, messenger, entitlementService, virtualAppLaunchHelper)
        {
            launchType = "NATIVE";
        }

        protected override async Task<string> GetFinalLaunchUrlAsync(List<LaunchUrl> launchUrls, string appId)
        {
            if (virtualAppLaunchHelper.IsAccessPolicyUrl(launchUrls))
            {
                var authPolicyUrl = virtualAppLaunchHelper.BuildAuthPolicyUrl(launchUrls, "NATIVE", bool.TrueString);
                var url =  await GetLaunchUrlWithAccessPolicyAsync(authPolicyUrl, appId).ConfigureAwait(false);
                // Template-built URLs also get the scheme rewrite, so both paths end with the
                // installed client's scheme.
                return await TransformLaunchUrlAsync(url).ConfigureAwait(false);
            }

            var launchUrl = virtualAppLaunchHelper.GetContextLaunchUrl(launchUrls, "HORIZON_VIEW", "URL_LAUNCHABLE");
            return await TransformLaunchUrlAsync(launchUrl).ConfigureAwait(false);
        }

        protected override async Task<bool> CheckLaunchPrerequisiteAsync()
        {
            try
            {
                var isHorizonClientInstalled = await launcherService.IsAppInstalledAsync(launchProtocol).ConfigureAwait(false);
                // The legacy scheme is probed only when the current one has no handler.
                if(!isHorizonClientInstalled)
                {
                    isHorizonClientInstalled = await launcherService.IsAppInstalledAsync(legacyLaunchProtocol).ConfigureAwait(false);
                }

                if (isHorizonClientInstalled)
                {
                    return true;
                }
                logger.LogInformation("Launching horizon download url to download horizon client.");

                // Returns false after opening the page; a thrown exception is logged and also
                // yields false.
                await launcherService.LaunchUriAsync(new Uri("https://downloads.example/horizon-clients")).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Error while checking avilability of horizon client.");
            }

            return false;
        }

        protected override async Task LaunchUriAsync(string launchUrl)
        {
            // The Uri constructor throws for an empty or relative string, so an empty launch URL
            // fails here.
            Uri uri = new Uri(launchUrl);
            if (uri.Scheme.Equals(LaunchScheme, StringComparison.OrdinalIgnoreCase)
                || uri.Scheme.Equals(LegacyLaunchScheme, StringComparison.OrdinalIgnoreCase))
            {
                // Either client scheme goes to LaunchResourceWithExplorer with no extra arguments
                // and skips the options below.
                launcherService.LaunchResourceWithExplorer(launchUrl, string.Empty);
                return;
            }

            // Any other scheme is launched without an app picker, with the download page given as
            // the fallback.
            var launchOptions = new LaunchOptions()
            {
                DisplayApplicationPicker = false,
                FallbackUri = new Uri("https://downloads.example/horizon-clients")
            };
            await launcherService.LaunchUriAsync(new Uri(launchUrl), launchOptions).ConfigureAwait(false);
        }

        private async Task<string> TransformLaunchUrlAsync(string launchUrl) 
        {
            if(await launcherService.IsAppInstalledAsync(launchProtocol).ConfigureAwait(false))
            {
                return launchUrl.Replace(legacyLaunchProtocol, launchProtocol);
            }
            return launchUrl.Replace(launchProtocol, legacyLaunchProtocol);
        }
    }

}
