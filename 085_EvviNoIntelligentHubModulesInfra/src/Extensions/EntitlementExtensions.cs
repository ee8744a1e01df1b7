/*
 * Picks which launch-URL field of an entitlement to use from its SubType, matched
 * case-sensitively: two pairs of sub-types each get their own field, and every other value,
 * including null, gets AppLaunchUrlsV2.
 */
using EvviNo.IntelligentHub.Storage.Contract.Models;

// ReSharper disable once CheckNamespace
namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions
{
    public static class EntitlementExtensions
    {
        public static string GetVirtualAppLaunchUrl(this Entitlement virtualApp)
        {
            return virtualApp.SubType switch
            {
                "HORIZONMULTICLOUDAPPLICATION" or "HORIZONMULTICLOUDDESKTOP" => virtualApp.HorizonMultiCloudAppLaunchUrls,
                "TITANAPPLICATION" or "TITANDESKTOP" => virtualApp.TitanAppLaunchUrls,
                _ => virtualApp.AppLaunchUrlsV2
            };
        }
    }
}
