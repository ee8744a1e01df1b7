/*
 * Command settings shared by Install and UnInstall: type, retry count and interval, reboot flags,
 * elevation, timeout and command line.
 */
using Newtonsoft.Json;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api.Windows
{
    public class DeploymentMethodCommonProperties
    {
        /// <summary>
        /// Order fixes these as the first eight JSON properties; the subclasses add theirs from
        /// Order 9, so a new shared field must fit below 9 or shift the subclass numbers.
        /// </summary>
        [JsonProperty("type", Order = 1)]
        public string Type { get; set; }

        [JsonProperty("retry_count", Order = 2)]
        public int? RetryCount { get; set; }

        [JsonProperty("retry_interval_mins", Order = 3)]
        public int? RetryIntervalMins { get; set; }

        [JsonProperty("force_reboot", Order = 4)]
        public bool? ForceReboot { get; set; }

        [JsonProperty("perform_reboot", Order = 5)]
        public bool? PerformReboot { get; set; }

        [JsonProperty("use_elevated_token", Order = 6)]
        public bool? UseElevatedToken { get; set; }

        [JsonProperty("max_execute_timeout_mins", Order = 7)]
        public int? MaxExecuteTimeoutMins { get; set; }

        [JsonProperty("command_line", Order = 8)]
        public string CommandLine { get; set; }
    }
}
