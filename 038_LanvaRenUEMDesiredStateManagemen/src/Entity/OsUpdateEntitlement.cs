namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Represents the entity for entitlement of operating system updates (OSUE).
    /// </summary>
    public class OsUpdateEntitlement : Entitlement
    {
        /// <summary>
        /// It derives from daysOffsattingUTC + UTC deployment start time.
        /// </summary>
        public string DeploymentStartTime { get; set; }

        /// <summary>
        /// GUID of the device deployment.
        /// </summary>
        public System.Guid DeviceUpdateDeploymentUuid { get; set; }

        /// <summary>
        /// OS version from entitlement
        /// </summary>
        public string OsVersion { get; set; }

        /// <summary>
        /// Release notes url from entitlement
        /// </summary>
        public string DetailsUrl { get; set; }

        /// <summary>
        /// AutoUpdate entity which contains the fields regarding automatic OS update
        /// </summary>
        public OsAutoUpdateEntitlement AutoUpdate { get; set; }

        /// <summary>
        /// Release date of OS version
        /// </summary>
        public string ReleaseDate { get; set; }

        /// <summary>
        /// Expiration date of OS version
        /// </summary>
        public string ExpirationDate { get; set; }

        /// <summary>
        /// Version agnostic identifier of OS version.
        /// </summary>
        public string VersionAgnosticIdentifier { get; set; }
    }
}
