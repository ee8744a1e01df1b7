/*
 * Carries out the user's actions on catalog entitlement tiles: install, uninstall, request,
 * favorite, rating, reorder, opening the detail page, launching and desktop reset. Most actions
 * run in a fixed order: an optional confirmation dialog, then the remote API call, then an update
 * of the locally stored entitlement, and each later step runs only if the earlier one succeeded.
 * Install and uninstall also publish a sync event through the hub client platform communication,
 * and they move the local status to a pending state only when that publish returns true. Launch
 * requests go to services chosen by the launch service factory; exceptions there are logged and
 * not rethrown. Install responses are processed in the private InstallAppAsync, which calls itself
 * again after the user accepts a EULA.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.App.Logic.Apis;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Constants;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;

using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Storage.Contract.Models;
using EvviNo.IntelligentHub.Storage.Contract.Enums;
using EvviNo.IntelligentHub.Storage.LiteDb.Wrapper;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.App.Logic.Enums;

namespace EvviNo.IntelligentHub.App.Logic.Services;

public class AppActionService : IAppActionService
{
    private readonly IAppActionApi appActionApi;

    private readonly IEntitlementService entitlementService;
    private readonly IEntitlementStatusService entitlementStatusService;
    private readonly IAppActionDialogService appActionDialogService;
    private readonly ILogger<IAppActionService> logger;

    private readonly IExperienceManager experienceManager;

    private readonly ILaunchServiceFactory launchServiceFactory;
    private readonly ILauncherService launcherService;
    private readonly IHubClientPlatformCommunicationOperations hubClientPlatformCommunication;
    private readonly IFileSystemWrapper fileSystemWrapper;
    private readonly IAppApprovalDialogService approvalDialogService;
    public AppActionService(ILogger<IAppActionService> logger, IExperienceManager experienceManager, IAppActionApi appActionApi,
                            IEntitlementService entitlementService, IEntitlementStatusService entitlementStatusService, IAppActionDialogService appActionDialogService,
                            ILaunchServiceFactory launchServiceFactory, IHubClientPlatformCommunicationOperations hubClientPlatformCommunication,ILauncherService launcherService,IFileSystemWrapper fileSystemWrapper,
                            IAppApprovalDialogService approvalDialogService)
    {

        Validator.ValidateObject(logger, nameof(logger));
        Validator.ValidateObject(experienceManager, nameof(experienceManager));
        Validator.ValidateObject(appActionApi, nameof(appActionApi));
        Validator.ValidateObject(entitlementService, nameof(entitlementService));
        Validator.ValidateObject(entitlementStatusService, nameof(entitlementStatusService));
        Validator.ValidateObject(appActionDialogService, nameof(appActionDialogService));
        Validator.ValidateObject(launchServiceFactory, nameof(launchServiceFactory));
        Validator.ValidateObject(hubClientPlatformCommunication, nameof(hubClientPlatformCommunication));

        this.logger = logger;
        this.experienceManager = experienceManager;
        this.appActionApi = appActionApi;
        this.entitlementService = entitlementService;
        this.entitlementStatusService = entitlementStatusService;
        this.appActionDialogService = appActionDialogService;
        this.launchServiceFactory = launchServiceFactory;
        this.hubClientPlatformCommunication = hubClientPlatformCommunication;
        this.launcherService = launcherService;
        this.fileSystemWrapper = fileSystemWrapper;
        this.approvalDialogService = approvalDialogService;
    }
    /// <summary>
    /// Non-MDM apps skip the dialog and go straight to the API. For MDM apps, any dialog result
    /// other than Primary returns false. Otherwise the result depends only on the status in the API
    /// response, as decided by InstallAppAsync.
    /// </summary>
    public async Task<bool> InstallActionAsync(EntitlementTile entitlement)
    {
        // MDM apps need the user's confirmation before installing.
        if (entitlement.IsMdmApp && await appActionDialogService.ShowAsync(entitlement, isInstallDialog: true).ConfigureAwait(false) != ContentMessageDialogResult.Primary)
            return false;

        // A null response is passed on as it is, and InstallAppAsync treats it as a failure.
        var response = await appActionApi.InstallAppAsync(entitlement.InstallUrl).ConfigureAwait(false);

        var result = await InstallAppAsync(entitlement, response).ConfigureAwait(false);
        return result;
    }

    /// <summary>
    /// Returns false if the user cancels or the API call fails. Once the API succeeds it returns
    /// true, even when there is no local record to update.
    /// </summary>
    public async Task<bool> UninstallActionAsync(EntitlementTile entitlement)
    {
        // Get user confirmation
        var confirmationResult = await appActionDialogService.ShowAsync(entitlement, isInstallDialog: false).ConfigureAwait(false);
        if (confirmationResult != ContentMessageDialogResult.Primary)
            return false;

        // Call the API to initiate uninstallation
        var apiResult = await appActionApi.UninstallAppAsync(entitlement.UnInstallUrl).ConfigureAwait(false);
        if (!apiResult)
            return false;

        // Update local database if entitlement exists
        var entitlementDb = await entitlementService.GetEntitlementAsync(entitlement.AppId).ConfigureAwait(false);
        if (entitlementDb != null)
        {
            // Publish event to trigger DSM sync
            var eventPublished = await hubClientPlatformCommunication
                .PublishEventAsync("LORDADEX.Hub.DSM.Sync", entitlement.IsMdmApp ? "APPS" : "WORKFLOWS")
                .ConfigureAwait(false);

            // The status moves to UninstallPending only after the sync event is published. If
            // publishing fails, the status stays unchanged but the method still returns true.
            if (eventPublished)
            {
                // Update application status to pending uninstallation
                entitlementDb.Status = ApplicationInstallStatus.UninstallPending;
                await entitlementStatusService.UpdateApplicationStatus(entitlementDb).ConfigureAwait(false);
            }
        }

        return true;
    }

    /// <summary>
    /// Requesting makes no server call here. The method only confirms with the user and marks the
    /// local entitlement as PendingApproval.
    /// </summary>
    public async Task<bool> RequestAppAsync(EntitlementTile entitlement)
    {
        // Get user confirmation for request
        var confirmationResult = await approvalDialogService.ShowAsync(entitlement).ConfigureAwait(false);
        if (confirmationResult != ContentMessageDialogResult.Primary)
            return false;

        // Update local database if entitlement exists
        var entitlementDb = await entitlementService.GetEntitlementAsync(entitlement.AppId).ConfigureAwait(false);
        if (entitlementDb != null)
        {
            // Update application status to pending approval
            entitlementDb.Status = ApplicationInstallStatus.PendingApproval;
            await entitlementStatusService.UpdateApplicationStatus(entitlementDb).ConfigureAwait(false);
        }

        return true;
    }

    public async Task<bool> ToggleFavoriteActionAsync(EntitlementTile entitlement, bool favorite)
    {
        // bool.ToString gives "True" or "False", so ToLower is needed to produce the lowercase
        // literal in the URL. For example, favorite = true turns ".../{boolValue}" into
        // ".../true".
        var url = entitlement.FavoriteUrl.Replace("{boolValue}", favorite.ToString().ToLower());

        // Call the API to initiate favorite
        var apiResult = await appActionApi.ToggleFavoriteAsync(url).ConfigureAwait(false);
        // The local favorite flag changes only after the server accepts the change. In that case
        // the returned value is the local update's result, not the API's.
        if (apiResult)
        {
            apiResult = await entitlementService.ToggleFavoriteAsync(entitlement.AppId, favorite).ConfigureAwait(false);
        }

        return apiResult;
    }

    public async Task<bool> ToggleAppRatingsAsync(EntitlementTile entitlement, int appRating)
    {
        // The rating is appended as a path segment without any range check. For example, appRating
        // 4 gives "{AppDetailsUrl}/appRating/4". No local state is updated.
        var url = $"{entitlement.AppDetailsUrl}/appRating/{appRating}";

        // Call the API to toggle app ratings
        return await appActionApi.ToggleAppRatingsAsync(url).ConfigureAwait(false);
       
    }

    /// <summary>
    /// The list order is sent to the server first. The local order is changed only if the server
    /// call returns true, and the result is then the local call's result.
    /// </summary>
    public async Task<bool> ReorderFavoriteActionAsync(List<string> entitlementAppids)
    {
        // Call the API to initiate reoder
        if (await appActionApi.ReorderFavoriteEntitlementsApiAsync(entitlementAppids).ConfigureAwait(false))
            return await entitlementService.ReorderFavoriteEntitlementsAsync(entitlementAppids).ConfigureAwait(false);

        return false;
    }

    public  void GoToAppDetail(EntitlementTile entitlement)
    {
       // The tile is passed to the detail page under the key "DetailApp".
       var parameters = new NavigationParameters {
            { "DetailApp", entitlement }
        };
        logger.LogInformation("Go to app Detail {entitlement} ", entitlement);

        // Navigate to the app detail page 
        experienceManager.Navigate(HubExperiences.AppDetailPage.Name, parameters);
    }

    /// <summary>
    /// The factory picks the launch service from the tile alone. A missing service is logged as an
    /// error, and exceptions are logged and swallowed, so callers cannot tell whether the launch
    /// succeeded.
    /// </summary>
    public async Task HandleAppLaunchAsync(EntitlementTile entitlement)
    {
        try
        {
            var launchService = launchServiceFactory.GetLaunchService(entitlement);

            if (launchService != null)
            {
                await launchService.LaunchEntitlementAsync(entitlement.AppId).ConfigureAwait(false);
            }
            else
            {
                logger.LogError("No launch service found for entitlement {appId}", entitlement.AppId);
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex, nameof(HandleAppLaunchAsync));
        }
    }

    /// <summary>
    /// Only checks whether the app could be launched and starts nothing. It returns false for a
    /// tile marked not launchable, for missing MDM launch info, for an invalid URI or missing file,
    /// for an unsupported type, and for any exception.
    /// </summary>
    public async Task<bool> CanLaunchNativeInternalAppAsync(EntitlementTile entitlementTile)
    {
        try
        {
            if (entitlementTile != null && !entitlementTile.IsLaunchable)
            {
                logger.LogWarning("Entitlement {AppId} is not launchable.", entitlementTile.AppId);
                return false;
            }

            // The launch data comes from the stored entitlement, not from the tile.
            var entitlement = await entitlementService.GetEntitlementAsync(entitlementTile.AppId).ConfigureAwait(false);
            // Both keys must be present, but only LaunchCommand must hold a non-empty value. A
            // LaunchCommand that is not a string fails the "as string" cast and counts as empty.
            if (
                entitlement?.MdmAdditionalInfo == null ||
                !entitlement.MdmAdditionalInfo.TryGetValue("LaunchCommand", out var launchCommand) ||
                !entitlement.MdmAdditionalInfo.TryGetValue("LaunchType", out var launchTypeObj) ||
                string.IsNullOrEmpty(launchCommand as string))
            {
                logger.LogWarning("Entitlement {AppId} does not have valid MDM additional info for launching.", entitlementTile.AppId);
                return false;
            }
            var launchUrl = launchCommand as string;
            // A missing or unparseable LaunchType falls back to LaunchPath.
            var launchType = Enum.TryParse<NativeAppLaunchType>(launchTypeObj?.ToString(), out var lt) ? lt : NativeAppLaunchType.LaunchPath;

            logger.LogInformation("Launching MDM Native app: {LaunchUrl} with LaunchType: {LaunchType}", launchUrl, launchType);
           
            // Attempt to open the launch URL
            if (launchType == NativeAppLaunchType.LaunchUri)
            {
                // RelativeOrAbsolute also accepts relative strings. The launcher service's
                // CanLaunchUriAsync gives the final answer.
                if (Uri.TryCreate(launchUrl, UriKind.RelativeOrAbsolute,out Uri? validatedUri))
                {
                    bool canLaunch =await launcherService.CanLaunchUriAsync(validatedUri).ConfigureAwait(false);
                    logger.LogInformation("LaunchType=Uri. URI: {Uri}. CanLaunch={CanLaunch}", validatedUri, canLaunch);
                    return canLaunch;
                }
                else
                {
                    logger.LogWarning("LaunchType=Uri. Invalid URI: {LaunchCommand}", launchUrl);
                    return false;
                }
            }
            else if (launchType == NativeAppLaunchType.LaunchPath)
            {
                // If it's an exe type, get the path from launchuri and check that the file exists.
                var (path, arguments) = StringExtensions.ExtractFileNameAndArgumentsFromCommand(Environment.ExpandEnvironmentVariables(launchUrl));
                bool exists = fileSystemWrapper.IsFileExists(path);
                logger.LogInformation("LaunchType=Path. Path: {Path}. Exists={Exists}", path, exists);
                return exists;
            }
            else
            {
                logger.LogWarning("Unsupported launch type: {LaunchType}", launchType);
                return false;
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex, nameof(CanLaunchNativeInternalAppAsync));
            return false;
        }
    }

    /// <summary>
    /// The factory also receives the launch type from the event args, so the same tile can map to
    /// different services. When no service is found, nothing is logged.
    /// </summary>
    public async Task HandleHorizonLaunchAsync(HorizonLaunchEventArgs launchArgs)
    {
        try
        {
            var entitlementTile = launchArgs.Entitlement;
            var launchType = launchArgs.LaunchType;
            var launchService = launchServiceFactory.GetLaunchService(entitlementTile, launchType);

            if (launchService != null)
            {
                await launchService.LaunchEntitlementAsync(entitlementTile.AppId).ConfigureAwait(false);
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex, nameof(HandleAppLaunchAsync));
        }
    }

    public async Task HandleWeblinkLaunchAsync(string weblinkUrl)
    {
        try
        {
            // The weblink service takes the raw URL, and no validation happens here. Exceptions
            // are logged and swallowed.
            var launchService = launchServiceFactory.GetWeblinkLaunchService();

            if (launchService != null)
            {
                await launchService.LaunchWeblinkAsync(weblinkUrl).ConfigureAwait(false);
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex, nameof(HandleWeblinkLaunchAsync));
        }
    }

    /// <summary>
    /// Sends the tile's reset URL straight to the API and returns its result without changing any
    /// local state.
    /// </summary>
    public async Task<bool> ResetHorizonDesktopAsync(EntitlementTile horizonApp)
    {
        var resetUrl = horizonApp.ResetDesktopUrl;
       
      return await appActionApi.ResetHorizonDesktopAsync(resetUrl).ConfigureAwait(false);
    }

    /// <summary>
    /// Maps the server's install status to a result. PROCESSING returns true even if the local
    /// record is missing or the sync publish fails. ACCEPT_EULA returns the result of the retried
    /// install when the user accepts, and false when they decline. A null response or any other
    /// status returns false.
    /// </summary>
    private async Task<bool> InstallAppAsync(EntitlementTile entitlement, ActivateEntitlementResponse activateEntitlementResponse)
    {
        if (activateEntitlementResponse != null)
        {
            switch (activateEntitlementResponse.status)
            {
                case "PROCESSING":
                    var ent = await entitlementService.GetEntitlementAsync(entitlement.AppId).ConfigureAwait(false);
                    if (ent != null && await hubClientPlatformCommunication
                        .PublishEventAsync("LORDADEX.Hub.DSM.Sync", entitlement.IsMdmApp ? "APPS" : "WORKFLOWS")
                        .ConfigureAwait(false))
                    {
                        // MDM apps move to Processing and all other apps move to
                        // PendingNotification, and only after the sync event is published.
                        ent.Status = entitlement.IsMdmApp ? ApplicationInstallStatus.Processing : ApplicationInstallStatus.PendingNotification;
                        await entitlementStatusService.UpdateApplicationStatus(ent).ConfigureAwait(false);
                    }
                    return true;

                case "ACCEPT_EULA":
                    if (await appActionDialogService.ShowAsync(activateEntitlementResponse.message).ConfigureAwait(false) == ContentMessageDialogResult.Primary)
                    {
                        // The URL is always built from the tile's original InstallUrl. A second
                        // ACCEPT_EULA response therefore never nests the paths. For example,
                        // eulaContentId 7 gives "{InstallUrl}/acceptEula/7".
                        var tempInstallUrl = $"{entitlement.InstallUrl}/acceptEula/{activateEntitlementResponse.eulaContentId}";
                        var response = await appActionApi.InstallAppAsync(tempInstallUrl).ConfigureAwait(false);
                        // The new response goes through the same switch, so this repeats as long
                        // as the server keeps returning ACCEPT_EULA and the user keeps accepting.
                        return await InstallAppAsync(entitlement, response).ConfigureAwait(false);
                    }
                    break;

                default:
                    break;
            }
        }
        return false;
    }
}
