/*
 * Newtonsoft.Json shape of a state-service reply: snake_case fields bound to properties.
 * Connection times stay as raw strings, and the KVM, SOL and IDER channels each have a boolean.
 */
namespace C2CClientModule.DTOs.C2C
{
    using Newtonsoft.Json;
    using System;
    public class StateServiceResponse
    {
        [JsonProperty("amt_uuid")]
        public String AmtUUID { get; set; }
        [JsonProperty("activated")]
        public bool Activated { get; set; }
        [JsonProperty("connected")]
        public bool Connected { get; set; }
        /// <summary>
        /// The timestamps are kept as unparsed strings, so their format is whatever the service
        /// sends.
        /// </summary>
        [JsonProperty("last_connected")]
        public string LastConnected { get; set; }
        [JsonProperty("last_heartbeat")]
        public string LastHeartbeat { get; set; }
        [JsonProperty("last_disconnected")]
        public string LastDisconnected { get; set; }
        [JsonProperty("kvm_connected")]
        public bool KvmConnected { get; set; }
        [JsonProperty("sol_connected")]
        public bool SolConnected { get; set; }
        [JsonProperty("ider_connected")]
        public bool IderConnected { get; set; }
    }
}
