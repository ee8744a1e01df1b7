using System;
using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// Describes possible installation statuses
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<InstallationStatus>))]
    public enum InstallationStatus
    {
        /// <summary>
        /// Unknown
        /// </summary>
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 0,
        /// <summary>
        /// In Progress
        /// </summary>
        [EnumMember(Value = "IN_PROGRESS")]
        InProgress = 1,
        /// <summary>
        /// Failed
        /// </summary>
        [EnumMember(Value = "FAILED")]
        Failed = 2,
        /// <summary>
        /// Installed
        /// </summary>
        [EnumMember(Value = "INSTALLED")]
        Installed = 3,
    }
}
