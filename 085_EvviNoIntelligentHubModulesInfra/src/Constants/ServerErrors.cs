/*
 * Names for server-side failures in weblinks, entitlements, favorites, hub landing, and app
 * install or uninstall; each value is identical to its member name.
 */
namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Constants
{
    public static class ServerErrors
    {
        /// <summary>
        /// Unlike the message keys in LocalizedResourceKeys, none of these values carries a slash
        /// suffix.
        /// </summary>
        public const string AddWeblinksError = "AddWeblinksError";

        public const string UpdateWeblinksError = "UpdateWeblinksError";

        public const string GetEntitlementsError = "GetEntitlementsError";

        public const string GetFavoritesError = "GetFavoritesError";

        public const string GetWeblinksError = "GetWeblinksError";

        public const string GetHubLandingError = "GetHubLandingError";

        public const string InstallAppError = "InstallAppError";

        public const string UnInstallAppError = "UnInstallAppError";
    }
}
