/*
 * Describes a device for entitlement evaluation: identity, type, management and ownership,
 * organization group, enrollment details, model, OS version, group memberships, segments, and a
 * schema registry device object.
 */
using EvviNo.Hub.DeviceState;
using System;
using System.Collections.Generic;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public class DeviceEntitlementsRequest
    {
        public Guid DeviceUUID { get; set; }

        public string DeviceType { get; set; }

        public DeviceManagedBy ManagedBy { get; set; }

        public DeviceOwnershipType OwnershipType { get; set; }

        public Guid OrganizationGroupUuid { get; set; }

        public EnrollmentCategory EnrollmentCategory { get; set; }

        public string DeviceModelName { get; set; }
        
        public string ModelFamilyName { get; set; }

        /// <summary>
        /// The OS version appears as three integer parts and also as the OsVersion string; they are
        /// separate properties and nothing here keeps them in step.
        /// </summary>
        public int OSVersionMajor { get; set; }

        public int OSVersionMinor { get; set; }

        public int OSBuildNumber { get; set; }
        
        /// <summary>
        /// Nullable flag and enums let "unknown" stay distinct from false or a default member.
        /// </summary>
        public bool? IsDeviceRestrictedToSilentInstall {get; set; }

        public AndroidDeviceEnrollmentType? AndroidEnrollmentTarget { get; set; }
        
        public AndroidWorkEnrollmentMode? AndroidWorkEnrollmentMode { get; set; }

        /// <summary>
        /// A set, so smart group UUIDs are unique, while UserGroupUuids is a list that can hold
        /// duplicates.
        /// </summary>
        public ISet<Guid> SmartGroupUuids { get; set; }

        public bool IsSharedDevice { get; set; }

        public int? ProcessorArchitecture { get; set; }

        public Guid EnrollmentUserUuid { get; set; }
        public string OsVersion { get; set; }        
        public SafeNameValueMap<DeviceSegmentEntity> Segments { get; set; }

        public IList<Guid> UserGroupUuids { get; set; }

        public SchemaRegistry.V1.Uem.Device Device { get; set; }
    }
}
