/*
 * Lists finer-grained installation detail codes, serialized as text through the same pair of
 * converter attributes as the other status enums. Each EnumMember value is the string
 * Newtonsoft.Json reads and writes, so the C# member name and the JSON text can differ in
 * spelling.
 */
using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    using JsonStringConverter = Newtonsoft.Json.Converters.StringEnumConverter;
    using JsonStringMemberConverter = JsonStringEnumMemberConverter<UpdateInstallationStatusDetail>;

    [Newtonsoft.Json.JsonConverter(typeof(JsonStringConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringMemberConverter))]
    public enum UpdateInstallationStatusDetail
    {
        /// <summary>
        /// Members are numbered from 0 in declaration order, so DownloadPending is 1 and
        /// DeploymentCreationFailed is 25. Adding a member anywhere but the end renumbers every
        /// member after it.
        /// </summary>
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 0,

        [EnumMember(Value = "DOWNLOAD_PENDING")]
        DownloadPending,

        [EnumMember(Value = "DOWNLOAD_IN_PROGRESS")]
        DownloadInProgress,

        [EnumMember(Value = "DOWNLOAD_COMPLETE")]
        DownloadComplete,

        [EnumMember(Value = "DOWNLOAD_FAILED_RETRY")]
        DownloadFailedRetry,

        [EnumMember(Value = "DOWNLOAD_FAILED")]
        DownloadFailed,

        [EnumMember(Value = "INSTALL_SUCCESS")]
        InstallSuccess,

        [EnumMember(Value = "INSTALL_AW")]
        InstallAw,

        [EnumMember(Value = "INSTALL_TRIGGER")]
        InstallTrigger,

        [EnumMember(Value = "INSTALL_IN_PROGRESS")]
        InstallInProgress,

        /// <summary>
        /// InstallFailure (10) and InstallFailed (11) are separate members with separate wire
        /// strings, so code that matches on one does not catch the other.
        /// </summary>
        [EnumMember(Value = "INSTALL_FAILURE")]
        InstallFailure,

        [EnumMember(Value = "INSTALL_FAILED")]
        InstallFailed,

        [EnumMember(Value = "MANIFEST_IN_PROGRESS")]
        ManifestInProgress,

        [EnumMember(Value = "MANIFEST_FAILED")]
        ManifestFailed,

        [EnumMember(Value = "INCOMING_JSON_RCVD")]
        IncomingJsonRcvd,

        [EnumMember(Value = "INCOMING_JSON_INVALID")]
        IncomingJsonInvalid,

        [EnumMember(Value = "EXECUTE_ENTERPRISE_RESET")]
        ExecuteEnterpriseReset,

        [EnumMember(Value = "DATA_CLEARED")]
        DataCleared,

        [EnumMember(Value = "WAITING_FOR_REBOOT")]
        WaitingForReboot,

        [EnumMember(Value = "MX_SETTINGS_FAILED")]
        MxSettingsFailed,

        [EnumMember(Value = "CANCELLED")]
        Cancelled,

        [EnumMember(Value = "AUTO_UPDATE_ACTIVE")]
        AutoUpdateActive,

        [EnumMember(Value = "QUEUED")]
        Queued,

        /// <summary>
        /// The wire string is SENT_TO_OEM_VENDOR, so renaming or recasing the member leaves the
        /// JSON unchanged as long as this EnumMember value stays the same.
        /// </summary>
        [EnumMember(Value = "SENT_TO_OEM_VENDOR")]
        SentToOEMVendor,

        [EnumMember(Value = "ACCEPTED_BY_OEM_VENDOR")]
        AcceptedByOEMVendor,
        
        [EnumMember(Value = "DEPLOYMENT_CREATION_FAILED")]
        DeploymentCreationFailed
    }
}
