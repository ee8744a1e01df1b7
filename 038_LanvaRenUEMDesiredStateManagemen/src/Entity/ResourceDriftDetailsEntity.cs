using System;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Entity used for tracking resource drift from Device checkin perspective
    /// </summary>
    public class ResourceDriftDetailsEntity
    {
        /// <summary>
        /// Represents device checkin time.
        /// </summary>
        public DateTimeOffset DeviceCheckInTime { get; set; }

        /// <summary>
        /// Represents device UUID.
        /// </summary>
        public Guid DeviceUuid { get; set; }

        /// <summary>
        /// Represents device user UUID.
        /// </summary>
        public Guid UserUuid { get; set; }

        /// <summary>
        /// Represents device tenant UUID.
        /// </summary>
        public Guid TenantUuid { get; set; }

        /// <summary>
        /// Represents a specific drift resource type.
        /// </summary>
        public string ResourceType { get; set; }

        /// <summary>
        /// Represents the resource uuids in CP
        /// </summary>
        public string ResourcesFromCP { get; set; }

        /// <summary>
        /// Represents the resource uuids in IIS
        /// </summary>
        public string ResourcesFromIIS { get; set; }

        /// <summary>
        /// Represents the drift in resources between CPs and IIS
        /// </summary>
        public string ResourceDrift { get; set; }

        /// <summary>
        /// Represents whether drift is calculated.
        /// </summary>
        public bool IsDriftCalculated { get; set; }

        /// <summary>
        /// Represents the time of calculating drift
        /// </summary>
        public DateTimeOffset? DriftCalculatedAt { get; set; }

        /// <summary>
        /// Represents the time of querying CP for a resource.
        /// </summary>
        public DateTimeOffset? CpResourceQueriedAt { get; set; }

        /// <summary>
        /// Represents the time of querying Integration Microservice for a resource.
        /// </summary>
        public DateTimeOffset? IhResourceQueriedAt { get; set; }

        /// <summary>
        /// Represent the notes which conveys the difference of resources in our system and CP.
        /// </summary>
        public string Notes { get; set; }

        /// <summary>
        /// Represents the device type of the device
        /// </summary>
        public string DeviceType { get; set; }

        /// <summary>
        /// Represents whether CheckIn Failed.
        /// </summary>
        public bool IsFailed { get; set; }

        /// <summary>
        /// Represents whether Device is stale.
        /// </summary>
        public bool IsStaleDevice { get; set; }
    }
}
