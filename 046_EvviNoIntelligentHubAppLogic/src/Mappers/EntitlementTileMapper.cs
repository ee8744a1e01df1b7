/*
 * Builds EntitlementTile view models from two entitlement sources: the stored Entitlement record
 * and the EntitlementWeb service shape. The stored path copies its fields one to one and awaits a
 * native launch check, which is why it is asynchronous. The web path takes its URLs from the
 * _links hrefs and derives the browser and native client flags from the client type list. A field
 * that only one mapper sets keeps its default value when the other mapper builds the tile.
 */
using System.Linq;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.App.Logic.Extensions;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Storage.Contract.Models;
using Entitlement = EvviNo.IntelligentHub.Storage.Contract.Models.Entitlement;

namespace EvviNo.IntelligentHub.App.Logic.Mappers
{
    public static class EntitlementTileMapper
    {
        /// <summary>
        /// The argument must be non-null, because the first property read dereferences it.
        /// </summary>
        public static async Task<EntitlementTile> MapFromAsync(Entitlement e)
        {
            // Exceptions from the launch check do not surface here, because that extension catches
            // them and returns false. The await runs after the members listed before it have been
            // assigned.
            var entitlementTile = new EntitlementTile()
            {
                AppId = e.AppId,
                PackageFamilyName = e.PackageFamilyName,
                VersionHash = e.VersionHash,
                Name = e.Name,
                IsFavorite = e.Favorite,
                Type = e.Type,
                SubType = e.SubType,
                WorkflowType = e.WorkflowType,
                IconUrl = e.IconPath,
                Version = e.Version,
                Size = e.Size,
                DownloadProgress = e.DownloadProgress,
                DefaultLaunchClient = e.DefaultLaunchClient,
                ClientTypeBrowser = e.ClientTypeBrowser,
                ClientTypeNative = e.ClientTypeNative,
                InstallStatus = e.InstallStatus,
                Status = e.Status,
                ThinApp = e.Thinapp,
                IsResetAllowed = e.IsResetAllowed,
                ThinappPackage = e.ThinappPackage,
                ApprovalRequired = e.ApprovalRequired,
                InstallUrl = e.InstallUrl,
                UnInstallUrl = e.UninstallUrl,
                FavoriteUrl = e.FavoritesUrl,
                LaunchUrl = e.LaunchUrl,
                AppLaunchUrlsV2 = e.AppLaunchUrlsV2,
                HorizonMultiCloudAppLaunchUrls = e.HorizonMultiCloudAppLaunchUrls,
                TitanAppLaunchUrls = e.TitanAppLaunchUrls,
                AppsInPackageUrl = e.AppsInPackageUrl,
                ResetDesktopUrl = e.ResetDesktopUrl,
                AppDetailsUrl = e.AppDetailsUrl,
                InstallDate = e.InstallDate,
                DesiredStateManagement = e.DesiredStateManagement,
                IsMdmApprovalRequired = e.ApprovalRequiredForMdmApp,
                IsNativeLaunchable = await e.GetNativeAppLaunchStatusAsync()
            };
            return entitlementTile;
        }

        /// <summary>
        /// The synchronous counterpart for the web shape. It leaves IsNativeLaunchable,
        /// DownloadProgress, Status, IsResetAllowed, InstallDate, AppsInPackageUrl and
        /// ResetDesktopUrl at their defaults.
        /// </summary>
        public static EntitlementTile MapFrom(EntitlementWeb e)
        {
            // Every link is read through null-conditional access, so a missing _links block or
            // entry yields a null URL instead of an exception. The client flags fall back to
            // false: clientTypes of ["BROWSER"] gives ClientTypeBrowser true and ClientTypeNative
            // false, and a null list gives false for both. Matching is exact and case-sensitive.
            var entitlementTile = new EntitlementTile()
            {
                AppId = e.appId,
                PackageFamilyName = e.packageFamilyName,
                VersionHash = e.versionHash,
                Name = e.name,
                IsFavorite = e.favorite,
                Type = e.type,
                SubType = e.subType,
                WorkflowType = e.workflowType,
                IconUrl = e._links?.icon?.href,
                Version = e.version,
                Size = e.size,
                DefaultLaunchClient = e.defaultLaunchClient,
                ClientTypeBrowser = e.optionalAppInfo?.clientTypes?.Any(type => type == "BROWSER") ?? false,
                ClientTypeNative = e.optionalAppInfo?.clientTypes?.Any(type => type == "NATIVE") ?? false,
                InstallStatus = e.installStatus,
                ThinApp = e.thinapp,
                ThinappPackage = e.thinappPackage,
                ApprovalRequired = e.approvalRequired,
                InstallUrl = e._links?.install?.href,
                UnInstallUrl = e._links?.uninstall?.href,
                FavoriteUrl = e._links?.favorites?.href,
                LaunchUrl = e._links?.launch?.href,
                AppLaunchUrlsV2 = e._links?.appLaunchUrlsV2?.href,
                HorizonMultiCloudAppLaunchUrls = e._links?.horizonMultiCloudAppLaunchUrls?.href,
                TitanAppLaunchUrls = e._links?.titanAppLaunchUrls?.href,
                AppDetailsUrl = e._links?.appDetails?.href,
                DesiredStateManagement = e.desiredStateManagementEnabled,
                IsMdmApprovalRequired = e.approvalRequiredForMdmApp,
            };
            return entitlementTile;
        }
    }
}
