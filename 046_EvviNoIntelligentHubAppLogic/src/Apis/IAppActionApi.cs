using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;

namespace EvviNo.IntelligentHub.App.Logic.Apis;

/// <summary>
/// Implement GB Entitlement API.
/// </summary>
public interface IAppActionApi
{
    /// <summary>
    /// It passes install url api to invoke the private install api.
    /// </summary>
    /// <param name="installUrl">Install url path.</param>
    /// <returns>Returns a task of activate entitlemnt response object of type <see cref="ActivateEntitlementResponse"/>.</returns>
    public Task<ActivateEntitlementResponse> InstallAppAsync(string installUrl);

    /// <summary>
    /// It passes uninstall url api to invoke the private uninstall api.
    /// </summary>
    /// <param name="uninstallUrl">Uninstall url path.</param>
    /// <returns>A task containing a bool that is true if the uninstall was successful.</returns>
    public Task<bool> UninstallAppAsync(string uninstallUrl);

    /// <summary>
    /// Toggles the favorite settings for an app entitlement to add or remove from the landing page favorites section.
    /// </summary>
    /// <param name="favoriteUrl">The path of favorite api.</param>
    /// <returns>A task containing a bool that is true if the operation was successful.</returns>
    public Task<bool> ToggleFavoriteAsync(string favoriteUrl);

    /// <summary>
    /// Reset the horizon desktop.
    /// </summary>
    /// <param name="resetDesktopUrl">The path of desktop reset api.</param>
    /// <returns>A task containing a bool that is true if the operation was successful.</returns>
    public Task<bool> ResetHorizonDesktopAsync(string resetDesktopUrl);

    /// <summary>
    /// Toggle app likes.
    /// </summary>
    /// <param name="appRatingsUrl">The path of ratings api.</param>
    /// <returns>A task containing a bool that is true if the operation was successful.</returns>
    public Task<bool> ToggleAppRatingsAsync(string appRatingsUrl);

    /// <summary>
    /// Reorders a set of favorite entitlements after drag and drop pinning in the Landing view to this order.
    /// </summary>
    /// <param name="appIds">List of app Id as string.</param>
    /// <returns>A task containing a bool that is true if the operation was successful.</returns>
    public Task<bool> ReorderFavoriteEntitlementsApiAsync(List<string> appIds);

    /// <summary>
    /// Gets the OTA (SSO) token if a specified app requires in-app SSO authenticaiton.
    /// </summary>
    /// <param name="appLaunchUrl">The path of OTA api.</param>
    /// <param name="token">Cancellation token.</param>
    /// <returns>A task containing a string that is empty if the operation was unsuccessful.</returns>
    public Task<string> GetOtaTokenAsync(string appLaunchUrl, CancellationToken token);

    /// <summary>
    /// Activate the access app.
    /// </summary>
    /// <param name="activateUrl">The path of activate entitlement api.</param>
    /// <returns>A task containing an activate entitlement response which if requires to run on the device.</returns>
    public Task<ActivateEntitlementResponse> ActivateAccessAppAsync(string activateUrl);

    /// <summary>
    /// Gets the launch urls of a virtual app.
    /// </summary>
    /// <param name="launchUrl">The path of virtual app launch api.</param>
    /// <param name="password">The user password.</param>
    /// <returns>A task containing a <see cref="VirtualAppApiResponse"/> object.</returns>
    public Task<VirtualAppApiResponse> GetVirtualAppLaunchUrlsAsync(string launchUrl, string password = "");

    /// <summary>
    /// Get Thinapps in Package.
    /// </summary>
    /// <param name="thinappPackageUrl">The path of thinapp package api.</param>
    /// <returns>A task containing EntitlementRootobject object <see cref="EntitlementRootobject"/>.</returns>
    public Task<EntitlementRootobject> FetchThinappsInPackageAsync(string thinappPackageUrl);
}
