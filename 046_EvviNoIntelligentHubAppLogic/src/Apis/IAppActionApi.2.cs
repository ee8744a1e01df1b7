using System.Threading.Tasks;
using System.Threading;
using System.Collections.Generic;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;

namespace EvviNo.IntelligentHub.App.Logic.Apis;

/// <summary>
/// App action API client interface.
/// </summary>
public interface IAppActionApi
{
    /// <summary>
    /// Installs app asynchronous.
    /// </summary>
    /// <param name="installUrl">URL to install app.</param>
    /// <returns>Activation response.</returns>
    Task<ActivateEntitlementResponse> InstallAppAsync(string installUrl);

    /// <summary>
    /// Uninstalls app asynchronous.
    /// </summary>
    /// <param name="uninstallUrl">URL to uninstall app.</param>
    /// <returns>True on success; otherwise False.</returns>
    Task<bool> UninstallAppAsync(string uninstallUrl);

    /// <summary>
    /// Toggles favorites asynchronous; marks/removes as favorite.
    /// </summary>
    /// <param name="favoriteUrl">URL to mark app as or remove favorite.</param>
    /// <returns>True on success; otherwise False.</returns>
    Task<bool> ToggleFavoriteAsync(string favoriteUrl);

    /// <summary>
    /// Toggles app ratings asynchronous; marks/removes as app ratings.
    /// </summary>
    /// <param name="appRatingsUrl">URL to mark app as or remove app ratings.</param>
    /// <returns>True on success; otherwise False.</returns>
    Task<bool> ToggleAppRatingsAsync(string appRatingsUrl);

    /// <summary>
    /// Reorders favorite entitlements' asynchronous.
    /// </summary>
    /// <param name="appIds">APP ids to reorder the favorite sequence.</param>
    /// <returns>True on success; otherwise False.</returns>
    Task<bool> ReorderFavoriteEntitlementsApiAsync(List<string> appIds);

    /// <summary>
    /// Gets Ota token asynchronous.
    /// </summary>
    /// <param name="appLaunchUrl">URL to get Ota app launch token.</param>
    /// <param name="token">cancellation token of the request.</param>
    /// <returns>otaToken as string.</returns>
    Task<string> GetOtaTokenAsync(string appLaunchUrl, CancellationToken token);

    /// <summary>
    /// Activates the access app.
    /// </summary>
    /// <param name="activateUrl">Url to activate the access policy.</param>
    /// <returns>Activation response.</returns>
    Task<ActivateEntitlementResponse> ActivateAccessAppAsync(string activateUrl);

    /// <summary>
    /// Get active launch urls for virtual app.
    /// </summary>
    /// <param name="launchUrl">Url to fetch the active launch url</param>
    /// <param name="password">(Optional) Thinapp password.</param>
    /// <returns>Virtual app API response.</returns>
    Task<VirtualAppApiResponse> GetVirtualAppLaunchUrlsAsync(string launchUrl, string password = "");

    /// <summary>
    /// Fetches the thinapps in a thinapp package.
    /// </summary>
    /// <param name="thinappPackageUrl">Url of the thinapp package.</param>
    /// <returns>EntitlementRootobject contains Thinapps if thinPackage; otherwise null.</returns>
    Task<EntitlementRootobject> FetchThinappsInPackageAsync(string thinappPackageUrl);

    /// <summary>
    /// Reset Horizon desktop API.
    /// </summary>
    /// <param name="resetDesktopUrl">Reset desktop URL.</param>
    /// <returns>True on success; otherwise False.</returns>
    Task<bool> ResetHorizonDesktopAsync(string resetDesktopUrl);
}
