using System;
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Represents entity for public app entitlement.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class PublicAppEntitlement : Entitlement
    {
        /// <summary>
        /// Gets or sets what push mode the application should be deployed.
        /// </summary>
        public int PushMode { get; set; }

        /// <summary>
        /// Gets or sets deployed application platform package id.
        /// </summary>
        public string PackageId { get; set; }

        /// <summary>
        /// Gets or sets the application configuration blob uuid. 
        /// </summary>
        public Guid? ApplicationConfigurationBlobUuid { get; set; }

        /// <summary>
        /// Gets or sets the application track id associated to the application.
        /// </summary>
        public string AppTrackId { get; set; }

        /// <summary>
        /// Gets or sets pre-relase version number of app if version used in app assignment is pre-release.
        /// </summary>
        public int? AppPreReleaseVersion { get; set; }

        /// <summary>
        /// Gets or sets app VPn profile uuid.
        /// </summary>
        public Guid? VPNProfileUuid { get; set; }

        /// <summary>
        /// Gets or sets the application Android for work VPN Profile uuid. 
        /// </summary>
        public Guid? AFWVPNProfileUuid { get; set; }

        /// <summary>
        /// gets or sets SDK settings profile uuid.
        /// </summary>
        public Guid? SDKSettingsProfileUuid { get; set; }

        /// <summary>
        /// gets or sets application settings profile uuid.
        /// </summary>
        public Guid? AppSettingsProfileUuid { get; set; }
    }
}
