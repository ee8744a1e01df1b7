using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// Describes possible action statuses for file action events
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<FileActionEventActionStatus>))]
    public enum FileActionEventActionStatus
    {
        /// <summary>
        /// Pending Install
        /// </summary>
        [EnumMember(Value = "PENDING_INSTALL")]
        PendingInstall = 1,
        /// <summary>
        /// Unconfirmed Install
        /// </summary>
        [EnumMember(Value = "UNCONFIRMED_INSTALL")]
        UnconfirmedInstall = 2,
        /// <summary>
        /// Confirmed Install
        /// </summary>
        [EnumMember(Value = "CONFIRMED_INSTALL")]
        ConfirmedInstall = 3,
        /// <summary>
        /// Pending Removal
        /// </summary>
        [EnumMember(Value = "PENDING_REMOVAL")]
        PendingRemoval = 4,
        /// <summary>
        /// Unconfirmed Removal
        /// </summary>
        [EnumMember(Value = "UNCONFIRMED_REMOVAL")]
        UnconfirmedRemoval = 5,
        /// <summary>
        /// Confirmed Removal
        /// </summary>
        [EnumMember(Value = "CONFIRMED_REMOVAL")]
        ConfirmedRemoval = 6,
        /// <summary>
        /// Pending Information
        /// </summary>
        [EnumMember(Value = "PENDING_INFORMATION")]
        PendingInformation = 7,
    }
}
