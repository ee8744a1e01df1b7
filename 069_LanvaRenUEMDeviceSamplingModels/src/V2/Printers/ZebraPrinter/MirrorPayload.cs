using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.Printers.ZebraPrinter
{
    /// <summary>
    /// Payload of Mirror interrogators.
    /// </summary>
    [DataContract]
    public class MirrorPayload
    {
        /// <summary>
        /// Gets or sets the automatically replicates/mirrors files.
        /// </summary>
        [JsonPropertyName("ip.mirror.auto")]
        [DataMember(Name = "ip.mirror.auto")]
        public string IpMirrorAuto { get; set; }

        /// <summary>
        /// Gets or sets the username required to connect to the server.
        /// </summary>
        [JsonPropertyName("ip.mirror.username")]
        [DataMember(Name = "ip.mirror.username")]
        public string IpMirrorUsername { get; set; }

        /// <summary>
        /// Gets or sets the password required to connect to the server.
        /// </summary>
        [JsonPropertyName("ip.mirror.password")]
        [DataMember(Name = "ip.mirror.password")]
        public string IpMirrorPassword { get; set; }

        /// <summary>
        /// Gets or sets the name or IP address of the server.
        /// </summary>
        [JsonPropertyName("ip.mirror.server")]
        [DataMember(Name = "ip.mirror.server")]
        public string IpMirrorServer { get; set; }

        /// <summary>
        /// Gets or sets the directory on the server to mirror to.
        /// </summary>
        [JsonPropertyName("ip.mirror.path")]
        [DataMember(Name = "ip.mirror.path")]
        public string IpMirrorpath { get; set; }

        /// <summary>
        /// Gets or sets whether to send feedback files.
        /// </summary>
        [JsonPropertyName("ip.mirror.feedback.auto")]
        [DataMember(Name = "ip.mirror.feedback.auto")]
        public string IpMirrorFeedbackAuto { get; set; }

        /// <summary>
        /// Gets or sets the path at the external server for the files to be fed back.
        /// </summary>
        [JsonPropertyName("ip.mirror.feedback.path")]
        [DataMember(Name = "ip.mirror.feedback.path")]
        public string IpMirrorFeedbackPath { get; set; }

        /// <summary>
        /// Gets or sets the mirror mode.
        /// </summary>
        [JsonPropertyName("ip.mirror.mode")]
        [DataMember(Name = "ip.mirror.mode")]
        public string IpMirrorMode { get; set; }

        /// <summary>
        /// Gets or sets the mirror success.
        /// </summary>
        [JsonPropertyName("ip.mirror.success")]
        [DataMember(Name = "ip.mirror.success")]
        public string IpMirrorSuccess { get; set; }

        /// <summary>
        /// Gets or sets mirror last error.
        /// </summary>
        [JsonPropertyName("ip.mirror.last_error")]
        [DataMember(Name = "ip.mirror.last_error")]
        public string IpMirrorLastError { get; set; }
    }
}
