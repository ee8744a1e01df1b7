/*
 * Lists update installation states exchanged as JSON. The enum carries both a Newtonsoft.Json and
 * a System.Text.Json converter attribute, so either serializer handles it as text rather than a
 * number. The EnumMember value on each member is the wire string, and Newtonsoft's
 * StringEnumConverter honors it, so DownloadFailed is written as "DOWNLOAD_FAILED".
 */
using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    using JsonStringConverter = Newtonsoft.Json.Converters.StringEnumConverter;
    using JsonStringMemberConverter = JsonStringEnumMemberConverter<UpdateInstallationStatus>;

    [Newtonsoft.Json.JsonConverter(typeof(JsonStringConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringMemberConverter))]
    public enum UpdateInstallationStatus
    {
        /// <summary>
        /// Unknown is pinned to 0, so an unset field or default(UpdateInstallationStatus) lands
        /// here. Later members count up from it: Idle is 1 and Rejected is 21. Inserting a member
        /// anywhere but the end shifts every number after it.
        /// </summary>
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 0,

        [EnumMember(Value = "IDLE")]
        Idle,

        [EnumMember(Value = "DOWNLOADING")]
        Downloading,

        [EnumMember(Value = "DOWNLOAD_FAILED")]
        DownloadFailed,

        [EnumMember(Value = "DOWNLOAD_REQUIRES_COMPUTER")]
        DownloadRequiresComputer,

        [EnumMember(Value = "DOWNLOAD_INSUFFICIENT_SPACE")]
        DownloadInsufficientSpace,

        [EnumMember(Value = "DOWNLOAD_INSUFFICIENT_POWER")]
        DownloadInsufficientPower,

        [EnumMember(Value = "DOWNLOAD_INSUFFICIENT_NETWORK")]
        DownloadInsufficientNetwork,

        [EnumMember(Value = "INSTALLING")]
        Installing,

        [EnumMember(Value = "INSTALL_INSUFFICIENT_SPACE")]
        InstallInsufficientSpace,

        [EnumMember(Value = "INSTALL_INSUFFICIENT_POWER")]
        InstallInsufficientPower,

        /// <summary>
        /// This wire string reads INPROGRESS with no underscore, unlike IN_PROGRESS further down,
        /// so it can't be derived mechanically from the member name.
        /// </summary>
        [EnumMember(Value = "INSTALL_PHONE_CALL_INPROGRESS")]
        InstallPhoneCallInProgress,

        [EnumMember(Value = "INSTALL_FAILED")]
        InstallFailed,

        [EnumMember(Value = "DOWNLOAD_COMPLETE")]
        DownloadComplete,

        [EnumMember(Value = "INSTALL_COMPLETE")]
        InstallComplete,

        [EnumMember(Value = "NOT_STARTED")]
        NotStarted,

        [EnumMember(Value = "CREATED")]
        Created,

        [EnumMember(Value = "IN_PROGRESS")]
        InProgress,

        [EnumMember(Value = "FAILED")]
        Failed,

        [EnumMember(Value = "COMPLETED")]
        Completed,

        [EnumMember(Value = "CANCELLED")]
        Cancelled,

        [EnumMember(Value = "REJECTED")]
        Rejected
    }
}
