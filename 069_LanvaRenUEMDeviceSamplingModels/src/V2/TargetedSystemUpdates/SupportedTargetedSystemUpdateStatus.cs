/*
 * Status values for a targeted system update, written by Newtonsoft as upper-case EnumMember
 * strings such as "DOWNLOAD_FAILED" and by System.Text.Json through JsonStringEnumMemberConverter.
 * The numbers run from 0 to 10 with no gaps, and default(T) is Unknown.
 */
using System;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.TargetedSystemUpdates
{
    [Serializable]
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(LanvaRen.UEM.Extensions.Json.JsonStringEnumMemberConverter<SupportedTargetedSystemUpdateStatus>))]
    public enum SupportedTargetedSystemUpdateStatus
    {
        [System.Runtime.Serialization.EnumMember(Value = "UNKNOWN")]
        Unknown = 0,

        [System.Runtime.Serialization.EnumMember(Value = "DOWNLOAD_COMPLETE")]
        DownloadComplete = 1,

        [System.Runtime.Serialization.EnumMember(Value = "DOWNLOAD_FAILED")]
        DownloadFailed = 2,

        [System.Runtime.Serialization.EnumMember(Value = "DOWNLOAD_IN_PROGRESS")]
        DownloadInProgress = 3,

        [System.Runtime.Serialization.EnumMember(Value = "INSTALL_DEFERRED")]
        InstallDeferred = 4,

        [System.Runtime.Serialization.EnumMember(Value = "INSTALL_FAILED")]
        InstallFailed = 5,

        [System.Runtime.Serialization.EnumMember(Value = "INSTALLED")]
        Installed = 6,

        /// <summary>
        /// The numbers follow declaration order rather than any stage order. NotStarted is 7, while
        /// DownloadComplete is 1, so comparing values with &lt; or &gt; does not place statuses in
        /// sequence.
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "NOT_STARTED")]
        NotStarted = 7,

        [System.Runtime.Serialization.EnumMember(Value = "REBOOT_PENDING")]
        RebootPending = 8,

        /// <summary>
        /// InstallScheduled and InstallInProgress come after RebootPending, at 9 and 10. This keeps
        /// the numbers of the earlier members unchanged.
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "INSTALL_SCHEDULED")]
        InstallScheduled = 9,

        [System.Runtime.Serialization.EnumMember(Value = "INSTALL_IN_PROGRESS")]
        InstallInProgress = 10,
    }
}
