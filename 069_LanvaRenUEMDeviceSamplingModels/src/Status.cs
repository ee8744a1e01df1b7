using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// Describes possible statuses
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<Status>))]
    public enum Status
    {
        /// <summary>
        /// Unknown
        /// </summary>
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 0,
        /// <summary>
        /// Active
        /// </summary>
        [EnumMember(Value = "ACTIVE")]
        Active = 1,
        /// <summary>
        /// Not In Use
        /// </summary>
        [EnumMember(Value = "NOT_IN_USE")]
        NotInUse = 2,
        /// <summary>
        /// Not Reported
        /// </summary>
        [EnumMember(Value = "NOT_REPORTED")]
        NotReported = 3,
        /// <summary>
        /// Pending Install
        /// </summary>
        [EnumMember(Value = "PENDING_INSTALL")]
        PendingInstall = 4,
        /// <summary>
        /// Revoked
        /// </summary>
        [EnumMember(Value = "REVOKED")]
        Revoked = 5,
        /// <summary>
        /// Revoke Error
        /// </summary>
        [EnumMember(Value = "REVOKE_ERROR")]
        RevokeError = 6,
        /// <summary>
        /// Revoke Pending
        /// </summary>
        [EnumMember(Value = "REVOKE_PENDING")]
        RevokePending = 7,
    }
}
