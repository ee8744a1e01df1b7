namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Enums
{
    /// <summary>
    /// Describes the different sources we can use to poll for the install status of an application.
    /// </summary>
    public enum InstallStatusSource
    {
        /// <summary>
        /// The install status is unknown, this will trigger a poll for all available sources of install status.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// The install status should be pulled from packageCatalog/packageCatalogItem.
        /// </summary>
        PackageCatalog,

        /// <summary>
        /// The install status should be pulled from packageCatalog/packageCatalogListing.
        /// </summary>
        PackageCatalogListing,

        /// <summary>
        /// The install status should be pulled from sfd/package.
        /// </summary>
        Sfd,

        /// <summary>
        /// The install status should be pulled from sfd/packageInstallStatusListing.
        /// </summary>
        SfdInstallStatusListing,

        /// <summary>
        /// The install status should be pulled from entitlements, *currently unsupported*.
        /// </summary>
        Entitlements,

        /// <summary>
        /// The install status should be pulled from dsm, must be dsm via LORDADEX app type.
        /// </summary>
        Dsm,
    }
}
