/*
 * Launches virtual apps in two rounds. First the entitlement for an app id is looked up, and its
 * launch URL goes to the app-action API with an empty password. If the reply is neither a success
 * nor a handled failure, a password dialog opens, and the password it collects comes back through
 * the second LaunchEntitlementAsync overload. A "Success" reply runs the prerequisite hook, asks
 * the subclass for the final URL, may append an ota token, sends a progress-ring event and opens
 * the URL. Failures become a LaunchStatusApiResponse that is either sent to the open dialog or
 * shown in a generic error dialog.
 */
namespace EvviNo.IntelligentHub.App.WinUI.Services;

using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.App.Logic.Apis;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Storage.Contract.Models;

public abstract class VirtualAppLaunchService : ILaunchService, IVirtualLaunchService
{
    private readonly IAppActionApi appActionApi;
    protected readonly ILogger<VirtualAppLaunchService> logger;
    protected readonly ILauncherService launcherService;
    private readonly IMessenger messenger;
    private readonly IEntitlementService entitlementService;
    protected readonly IVirtualAppLaunchHelper virtualAppLaunchHelper;
    /// <summary>
    /// Passed unchanged to ShowPasswordDialogAsync; nothing in this class assigns it, so it stays
    /// null unless a subclass sets it.
    /// </summary>
    protected string launchType;

    protected VirtualAppLaunchService(ILogger<VirtualAppLaunchService> logger, IAppActionApi appActionApi, ILauncherService launcherService, IMessenger messenger, IEntitlementService entitlementService, IVirtualAppLaunchHelper virtualAppLaunchHelper)
    {
        Validator.ValidateObject(logger, nameof(logger));
        Validator.ValidateObject(appActionApi, nameof(appActionApi));
        Validator.ValidateObject(launcherService, nameof(launcherService));
        Validator.ValidateObject(messenger, nameof(messenger));
        Validator.ValidateObject(entitlementService, nameof(entitlementService));
        Validator.ValidateObject(virtualAppLaunchHelper, nameof(virtualAppLaunchHelper));

        this.logger = logger;
        this.appActionApi = appActionApi;
        this.launcherService = launcherService;
        this.messenger = messenger;
        this.entitlementService = entitlementService;
        this.virtualAppLaunchHelper = virtualAppLaunchHelper;
    }

    /// <summary>
    /// First launch attempt, with no password; if no entitlement exists for appId the method
    /// returns without any feedback.
    /// </summary>
    public async Task LaunchEntitlementAsync(string appId)
    {
        var entitlement = await this.entitlementService.GetEntitlementAsync(appId).ConfigureAwait(false);

        if (entitlement != null)
        {
            var launchUrl = entitlement.GetVirtualAppLaunchUrl();

            var virtualAppApiResponse = await this.appActionApi.GetVirtualAppLaunchUrlsAsync(launchUrl, string.Empty).ConfigureAwait(false);

            // The failure handler runs only when the reply was not a success, and the password
            // dialog opens only when both return false, which the failure handler does only for
            // the two password error codes.
            if (!await this.HandleSuccessStatusAsync(virtualAppApiResponse, false, appId).ConfigureAwait(false)
                && !await this.HandleFailureAsync(virtualAppApiResponse, false).ConfigureAwait(false))
            {
                await this.virtualAppLaunchHelper.ShowPasswordDialogAsync(entitlement, this.launchType).ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// Retry with the password from the dialog; passing true makes both handlers report to the
    /// already open dialog through LaunchDialogResponseEvent instead of opening another one.
    /// Returns true only for a success reply, and false without calling the API for a null
    /// entitlement.
    /// </summary>
    public async Task<bool> LaunchEntitlementAsync(Entitlement entitlement, string password)
    {
        if (entitlement != null)
        {
            var virtualAppApiResponse = await this.appActionApi.GetVirtualAppLaunchUrlsAsync(entitlement.AppLaunchUrlsV2, password).ConfigureAwait(false);

            if (await this.HandleSuccessStatusAsync(virtualAppApiResponse, true, entitlement.AppId).ConfigureAwait(false))
            {
                return true;
            }

            await this.HandleFailureAsync(virtualAppApiResponse, true).ConfigureAwait(false);
        }

        return false;
    }

    /// <summary>
    /// Default allows every launch; when an override returns false, a success reply is still
    /// reported as handled (true) but nothing is opened.
    /// </summary>
    protected virtual Task<bool> CheckLaunchPrerequisiteAsync()
    {
        return Task.FromResult(true);
    }

    protected abstract Task<string> GetFinalLaunchUrlAsync(List<LaunchUrl> launchUrls, string appId);

    /// <summary>
    /// Default hands the URL to the launcher service's explorer launch and completes synchronously.
    /// </summary>
    protected virtual Task LaunchUriAsync(string launchUrl)
    {
        this.launcherService.LaunchResourceWithExplorer(launchUrl);
        return Task.CompletedTask;
    }

    protected async Task<string> GetLaunchUrlWithAccessPolicyAsync(string accessPolicyUrl, string appId)
    {
        var ota = await this.GetOtaAsync(accessPolicyUrl, appId).ConfigureAwait(false);
        return accessPolicyUrl + "&ota=" + ota;
    }

    private async Task<string> GetOtaAsync(string accessPolicyUrl, string appId)
    {
        // App ids containing TitanApplication or TitanDesktop, matched case-insensitively, request
        // the token for the fixed '/acs/authorize' path; any other id requests it for the
        // access-policy URL itself.
        var authorisationUri = appId.Contains("TitanApplication", StringComparison.InvariantCultureIgnoreCase)
                               || appId.Contains("TitanDesktop", StringComparison.InvariantCultureIgnoreCase)
                                  ? "/acs/authorize" : accessPolicyUrl;

        return await this.appActionApi.GetOtaTokenAsync(authorisationUri, CancellationToken.None).ConfigureAwait(false);
    }

    private async Task<bool> HandleSuccessStatusAsync(VirtualAppApiResponse virtualAppApiResponse, bool passwordAlreadyPrompted, string appId)
    {
        // A null reply or any status other than the exact string 'Success' falls through to false.
        if (virtualAppApiResponse?.status == "Success")
        {
            if (passwordAlreadyPrompted)
            {
                // An empty code and message tell the open password dialog that the retry
                // succeeded.
                this.messenger.Send(new LaunchDialogResponseEvent(new LaunchStatusApiResponse { Code = string.Empty, Message = string.Empty }));
            }

            if (!await this.CheckLaunchPrerequisiteAsync().ConfigureAwait(false))
            {
                return true;
            }

            // launchURLs is null when the reply has no response body; both the subclass and the
            // helper receive it as is.
            var launchUrl = await this.GetFinalLaunchUrlAsync(virtualAppApiResponse.response?.launchURLs, appId).ConfigureAwait(false);
            var isAccessPolicyUrl = this.virtualAppLaunchHelper.IsAccessPolicyUrl(virtualAppApiResponse.response?.launchURLs);

            //ota token is to be appended if the app_type is webApp/ resource and is not access policy url
            if ((appId.Contains("TitanApplication") || appId.Contains("TitanDesktop")) && !isAccessPolicyUrl)
            {
                // This match is case-sensitive, unlike the one in GetOtaAsync, and the token
                // always comes from '/acs/authorize'.
                var ota = await this.appActionApi.GetOtaTokenAsync("/acs/authorize", CancellationToken.None).ConfigureAwait(false);
                var finalLaunchUrlWithOta = launchUrl + "&ota=" + ota;
                await this.LaunchResourceAsync(finalLaunchUrlWithOta).ConfigureAwait(false);
            }
            else
            {
                await this.LaunchResourceAsync(launchUrl).ConfigureAwait(false);
            }

            // True even if opening the URL throws, because LaunchResourceAsync logs the exception
            // and does not rethrow it.
            return true;
        }

        return false;
    }

    private async Task<bool> HandleFailureAsync(VirtualAppApiResponse virtualAppApiResponse, bool passwordAlreadyPrompted)
    {
        // A null reply or null fields become empty strings, so the dialog and the error UI always
        // get non-null text.
        var launchStatusApiResponse = new LaunchStatusApiResponse
        {
            Code = virtualAppApiResponse?.code ?? string.Empty,
            Message = virtualAppApiResponse?.message ?? string.Empty
        };

        this.logger.LogInformation("Launch error {responseCode} ", virtualAppApiResponse?.code);

        // These two codes mean a password is missing or wrong: on the first attempt, returning
        // false lets the caller open the password dialog; on a retry, the error goes to the dialog
        // that is already open.
        if (virtualAppApiResponse?.code == "appLaunch.passwordNotFound.error"
            || virtualAppApiResponse?.code == "app.launch.passwordDialog.password.invalid")
        {
            if (passwordAlreadyPrompted)
            {
                this.messenger.Send(new LaunchDialogResponseEvent(launchStatusApiResponse));
                return true;
            }

            return false;
        }

        // Every other code, including a null reply, counts as handled once the generic error
        // dialog has been shown.
        await this.virtualAppLaunchHelper.ShowGenericErrorDialog(launchStatusApiResponse).ConfigureAwait(false);
        return true;
    }

    private async Task LaunchResourceAsync(string launchUrl)
    {
        try
        {
            // Only the length is logged, so the URL and any appended ota token do not reach the
            // log.
            this.logger.LogInformation("Launching resource, LaunchUrlLength:{LaunchUrlLength}", launchUrl?.Length);

            // We send msg to HubShell app on launch action so that, HubShell can handle the display of Progress ring
            this.messenger.Send(new LaunchDialogResponseEvent(new LaunchStatusApiResponse { Code = "Show Progress Ring", Message = string.Empty }));
            await this.LaunchUriAsync(launchUrl).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            // Exceptions from sending the event or from LaunchUriAsync end here, so callers still
            // see the launch as handled.
            this.logger.LogError(ex, "Error while launching resource.");
        }
    }
}
