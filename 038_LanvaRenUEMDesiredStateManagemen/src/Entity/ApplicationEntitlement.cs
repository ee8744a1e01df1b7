/*
 * Entitlement subtype with application delivery details: package and build identity, split version
 * parts, linked profile and blob UUIDs, assignment and install options, and flags for backup and
 * unenroll behaviour.
 */
using System;
using LanvaRen.UEM.DesiredStateManagement.Entity.Entitlements;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public class ApplicationEntitlement : Entitlement
    {
        public int? PushMode { get; set; }

        public string PackageId { get; set; }

        public int? FileType { get; set; }

        public int? AWAppTargetIdentifier { get; set; }

        public string BuildVersion { get; set; }

        public AppsAssignmentType AssignmentType { get; set; }

        public Guid? ApplicationConfigurationBlobUuid { get; set; }

        public string AppTrackId { get; set; }

        public int? AppPreReleaseVersion { get; set; }

        public Guid? VPNProfileUuid { get; set; }

        public bool KeepAppUpdatedAutomatically { get; set; }

        public Guid? AFWVPNProfileUuid { get; set; }

        /// <summary>
        /// Defaults to the INTERNAL member's name as a string, so an entitlement that never sets a
        /// source reads as internal.
        /// </summary>
        public string ApplicationSourceType { get; set; } = DesiredStateManagement.Entity.ApplicationSourceType.INTERNAL.ToString();

        public int? InstallContext { get; set; }


        public Guid? SDKSettingsProfileUuid { get; set; }

        public Guid? AppSettingsProfileUuid { get; set; }

        public int? Size { get; set; }

        public DateTime? ModifiedOn { get; set; }

        public Guid? MacOSPKGInfoBlobUuid { get; set; }

        public DateTime? EffectiveDate { get; set; }

        public Guid? AppDeploymentVersionUuid { get; set; }

        /// <summary>
        /// Each of the four version parts is nullable and stored apart from the BuildVersion
        /// string; nothing here keeps them consistent.
        /// </summary>
        public int? VersionMajor { get; set; }

        public int? VersionMinor { get; set; }

        public int? VersionBuild { get; set; }

        public int? VersionRevision { get; set; }

        /// <summary>
        /// These bool flags default to false when not assigned.
        /// </summary>
        public bool IsResourceManagementAllowed { get; set; }

        public string ApplicationDeploymentParameters { get; set; }

        public bool IsApplicationBackupPrevented { get; set; }

        public bool IsApplicationRemovedOnUnenroll { get; set; }
    }

}
