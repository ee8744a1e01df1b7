using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.Printers.ZebraPrinter
{
    /// <summary>
    /// Payload of Power interrogators.
    /// </summary>
    [DataContract]
    public class PowerPayload
    {
        /// <summary>
        /// Gets or sets power low battery timeout.
        /// </summary>
        [JsonPropertyName("power.low_battery_timeout")]
        [DataMember(Name = "power.low_battery_timeout")]
        public string PowerLowBatteryTimeout { get; set; }

        /// <summary>
        /// Gets or sets power inactivity timeout.
        /// </summary>
        [JsonPropertyName("power.inactivity_timeout")]
        [DataMember(Name = "power.inactivity_timeout")]
        public string PowerInactivityTimeout { get; set; }

        /// <summary>
        /// Gets or sets power low battery audio alert.
        /// </summary>
        [JsonPropertyName("power.low_battery_audio_alert")]
        [DataMember(Name = "power.low_battery_audio_alert")]
        public string PowerLowBatteryAudioAlert { get; set; }

        /// <summary>
        /// Gets or sets power cradle shutdown timeout.
        /// </summary>
        [JsonPropertyName("power.cradle_shutdown_timeout")]
        [DataMember(Name = "power.cradle_shutdown_timeout")]
        public string PowerCradleShutdownTimeout { get; set; }

        /// <summary>
        /// Gets or sets power label queue shutdown.
        /// </summary>
        [JsonPropertyName("power.label_queue.shutdown")]
        [DataMember(Name = "power.label_queue.shutdown")]
        public string PowerLabelQueueShutdown { get; set; }

        /// <summary>
        /// Gets or sets power percent full.
        /// </summary>
        [JsonPropertyName("power.percent_full")]
        [DataMember(Name = "power.percent_full", EmitDefaultValue = false)]
        public string PercentFull { get; set; }

        /// <summary>
        /// Gets or sets the power status.
        /// </summary>
        [JsonPropertyName("power.status")]
        [DataMember(Name = "power.status", EmitDefaultValue = false)]
        public string Status { get; set; }

        /// <summary>
        /// Gets or sets the power on cycles.
        /// </summary>
        [JsonPropertyName("power.power_on_cycles")]
        [DataMember(Name = "power.power_on_cycles", EmitDefaultValue = false)]
        public string PowerOnCycles { get; set; }

        /// <summary>
        /// Gets or sets the health.
        /// </summary>
        [JsonPropertyName("power.health")]
        [DataMember(Name = "power.health", EmitDefaultValue = false)]
        public string Health { get; set; }
    }
}
