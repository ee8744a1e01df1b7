using Newtonsoft.Json;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    /// <summary>
    /// This device as the identity service registers it; sent as JSON in the authorization URL.
    /// </summary>
    public class UserDevice
    {
        [JsonProperty(PropertyName = "osName")]
        public string OSName { get; set; }

        [JsonProperty(PropertyName = "osVersion")]
        public string OSVersion { get; set; }

        [JsonProperty(PropertyName = "deviceId")]
        public string DeviceId { get; set; }

        [JsonProperty(PropertyName = "machineName")]
        public string MachineName { get; set; }

        [JsonProperty(PropertyName = "osFamily")]
        public string OSFamily { get; set; }
    }
}
