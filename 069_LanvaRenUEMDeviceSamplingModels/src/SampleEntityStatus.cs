using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// Describes possible status values that can apply to a sample entity
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<SampleEntityStatus>))]
    public enum SampleEntityStatus
    {
        /// <summary>
        /// Unknown
        /// </summary>
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 0,
        /// <summary>
        /// Pending Install
        /// </summary>
        [EnumMember(Value = "PENDING_INSTALL")]
        PendingInstall = 1,
        /// <summary>
        /// Install Failed
        /// </summary>
        [EnumMember(Value = "INSTALL_FAILED")]
        InstallFailed = 2,
        /// <summary>
        /// Installed
        /// </summary>
        [EnumMember(Value = "INSTALLED")]
        Installed = 3,
    }
}
