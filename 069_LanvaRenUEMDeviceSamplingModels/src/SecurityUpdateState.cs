using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// Describes possible security update states
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<SecurityUpdateState>))]
    public enum SecurityUpdateState
    {
        /// <summary>
        /// Install Updates Automatically
        /// </summary>
        InstallUpdatesAutomatically = 0,
        /// <summary>
        /// Check Updates, Install Update On Prompt
        /// </summary>
        CheckUpdatesInstallUpdateOnPrompt = 1,
        /// <summary>
        /// Disable Updates
        /// </summary>
        DisableUpdates = 2,
        /// <summary>
        /// Download Updates. Install Update On Prompt
        /// </summary>
        DownloadUpdatesInstallUpdateOnPrompt = 3,
        /// <summary>
        /// Download and install Updates Automatically. Let User Schedule Install Time
        /// </summary>
        InstallUpdatesAutomaticallyButLetUserSchedule = 4,
        /// <summary>
        /// Install updates automatically and restart at specified time
        /// </summary>
        InstallUpdatesAutoAndRestartAtSpecifiedTime = 5,
        /// <summary>
        /// Install updates automatically and prevent user from modifying
        /// </summary>
        InstallUpdatesAutoAndPreventUserFromModifying = 6,
    }
}
