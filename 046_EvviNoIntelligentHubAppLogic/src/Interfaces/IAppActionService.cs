/*
 * Declares the actions a user can take on a catalog entitlement tile: install, uninstall, request,
 * favorite, rating, favorite reordering and the launch paths. Most calls return a boolean result,
 * while the three launch handlers return a plain Task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    public interface IAppActionService
    {
        Task<bool> InstallActionAsync(EntitlementTile entitlement);

        Task<bool> UninstallActionAsync(EntitlementTile entitlement);

        Task<bool> RequestAppAsync(EntitlementTile entitlement);

        Task<bool> ToggleFavoriteActionAsync(EntitlementTile entitlement, bool favorite);

        /// <summary>
        /// The rating is passed as a plain int, and this contract sets no range for it.
        /// </summary>
        Task<bool> ToggleAppRatingsAsync(EntitlementTile entitlement, int appRating);

        /// <summary>
        /// Takes app ids in the order the favorites should follow.
        /// </summary>
        Task<bool> ReorderFavoriteActionAsync(List<string> entitlementAppids);

        Task HandleAppLaunchAsync(EntitlementTile entitlement);

        Task HandleHorizonLaunchAsync(HorizonLaunchEventArgs launchArgs);

        Task<bool> ResetHorizonDesktopAsync(EntitlementTile horizonApp);

        Task HandleWeblinkLaunchAsync(string weblinkUrl);

        Task<bool> CanLaunchNativeInternalAppAsync(EntitlementTile entitlementTile);
    }
}
