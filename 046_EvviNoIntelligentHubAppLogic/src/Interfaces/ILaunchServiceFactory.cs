/*
 * Declares how a launch service is chosen: by tile, by tile with a launch client, by launch client
 * alone, or for web links.
 */
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    public interface ILaunchServiceFactory
    {
        ILaunchService GetLaunchService(EntitlementTile entitlementTile);

        ILaunchService GetLaunchService(EntitlementTile entitlementTile, string launchClient);

        /// <summary>
        /// Choosing by launch client alone returns an IVirtualLaunchService, not an ILaunchService.
        /// </summary>
        IVirtualLaunchService GetLaunchService(string launchClient);

        IWeblinkLaunchService GetWeblinkLaunchService();
    }
}
