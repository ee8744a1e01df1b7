using Newtonsoft.Json;

namespace EvviNo.Hub.Win32Agent.DSM.Deem
{
    /// <summary>
    /// Represents the JSON-serialized DEEM health status.
    ///
    /// Note that the Properties are nullable.  That is because DEEM will
    /// sometimes not give us all the properties in the contract; if the JSON
    /// does not contain the property, it will be null in the C# object.
    /// </summary>
    public class DeemHealthStatus
    {
        [JsonProperty("dynamic_config_supported")]
        public bool? DynamicConfigSupported { get; set; }

        [JsonProperty("service_installed")]
        public bool? ServiceInstalled { get; set; }

        [JsonProperty("service_running")]
        public bool? ServiceRunning { get; set; }

        [JsonProperty("deem_enabled")]
        public bool? DeemEnabled { get; set; }

        [JsonProperty("uem_policy_id")]
        public string UemPolicyId { get; set; }

        [JsonProperty("service_status")]
        public string ServiceStatus { get; set; }

        [JsonProperty("status_description")]
        public string StatusDescription { get; set; }

        [JsonProperty("deem_version")]
        public string DeemVersion { get; set; }

        [JsonIgnore]
        public bool IsDynamicConfigSupported => this.DynamicConfigSupported.GetValueOrDefault();

        public static bool TryParse(string statusJson, out DeemHealthStatus status)
        {
            status = null;

            if (string.IsNullOrWhiteSpace(statusJson))
            {
                return false;
            }

            try
            {
                status = JsonConvert.DeserializeObject<DeemHealthStatus>(statusJson);
                return status != null;
            }
            catch (JsonException)
            {
                status = null;
                return false;
            }
        }
    }
}
