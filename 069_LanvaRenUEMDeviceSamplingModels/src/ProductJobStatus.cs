using System;
using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// Describes possible job statuses for products
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<ProductJobStatus>))]
    public enum ProductJobStatus
    {
        /// <summary>
        /// No Jobs
        /// </summary>
        [EnumMember(Value = "NO_JOBS")]
        NoJobs = 0,
        /// <summary>
        /// Completed
        /// </summary>
        [EnumMember(Value = "COMPLETED")]
        Completed = 1,
        /// <summary>
        /// Delivered
        /// </summary>
        [EnumMember(Value = "DELIVERED")]
        Delivered = 2,
        /// <summary>
        /// Failed
        /// </summary>
        [EnumMember(Value = "FAILED")]
        Failed = 3,
        /// <summary>
        /// Detached
        /// </summary>
        [EnumMember(Value = "DETACHED")]
        Detached = 4,
        /// <summary>
        /// Queued
        /// </summary>
        [EnumMember(Value = "QUEUED")]
        Queued = 5,
        /// <summary>
        /// Deferred
        /// </summary>
        [EnumMember(Value = "DEFERRED")]
        Deferred = 6,
        /// <summary>
        /// Started
        /// </summary>
        [EnumMember(Value = "STARTED")]
        Started = 7,
        /// <summary>
        /// Deleted
        /// </summary>
        [EnumMember(Value = "DELETED")]
        Deleted = 8,
        /// <summary>
        /// Waiting
        /// </summary>
        [EnumMember(Value = "WAITING")]
        Waiting = 9,
        /// <summary>
        /// Cancelled
        /// </summary>
        [EnumMember(Value = "CANCELLED")]
        Cancelled = 10,
        /// <summary>
        /// Orphaned
        /// </summary>
        [EnumMember(Value = "ORPHANED")]
        Orphaned = 11,
        /// <summary>
        /// Installing
        /// </summary>
        [EnumMember(Value = "INSTALLING")]
        Installing = 12,
        /// <summary>
        /// Paused
        /// </summary>
        [EnumMember(Value = "PAUSED")]
        Paused = 13,
        /// <summary>
        /// YetToCheckIn
        /// </summary>
        [EnumMember(Value = "YET_TO_CHECK_IN")]
        YetToCheckIn = 14,
        /// <summary>
        /// Seeding In Progress
        /// </summary>
        [EnumMember(Value = "SEEDING_IN_PROGRESS")]
        SeedingInProgress = 15,
        /// <summary>
        /// Has Dependency
        /// </summary>
        [EnumMember(Value = "HAS_DEPENDENCY")]
        HasDependency = 16,
        /// <summary>
        /// Must Push
        /// </summary>
        [EnumMember(Value = "MUST_PUSH")]
        MustPush = 17,
        /// <summary>
        /// Instructions Sent
        /// </summary>
        [EnumMember(Value = "INSTRUCTIONS_SENT")]
        InstructionsSent = 18,
        /// <summary>
        /// Download Pending
        /// </summary>
        [EnumMember(Value = "DOWNLOAD_PENDING")]
        DownloadPending = 19,
        /// <summary>
        /// Install Pending
        /// </summary>
        [EnumMember(Value = "INSTALL_PENDING")]
        InstallPending = 20,
        /// <summary>
        /// Installed
        /// </summary>
        [EnumMember(Value = "INSTALLED")]
        Installed = 21,
    }
}
