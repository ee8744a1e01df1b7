/*
 * Describes how a device restarts after an update: a restart option and a deadline counted in
 * whole days.
 */
namespace LanvaRen.UEM.SyncML.Generator.Model.Api.TargetedSystemUpdate
{
    using Newtonsoft.Json;

    public class RestartBehaviour
    {
        [JsonProperty("device_restart_option")]
        public DeviceRestartOption DeviceRestartOption { get; set; }

        [JsonProperty("restart_deadline_in_days")]
        public int RestartDeadlineInDays { get; set; }
    }
}
