namespace EvviNo.Hub.Win32Agent.DSM.Entities
{
    using Newtonsoft.Json;

    /// <summary>
    /// ActionStatusEntity
    /// </summary>
    public class ActionStatusEntity
    {
        /// <summary>
        /// Gets the resource UUID
        /// </summary>
        [JsonProperty("resource_uuid")]
        public string ResourceUuid { get; set; }

        /// <summary>
        /// Gets the action performed on resource
        /// </summary>
        [JsonProperty("action")]
        public string Action { get; set; }

        /// <summary>
        /// Gets the action status
        /// </summary>
        [JsonProperty("status")]
        public string Status { get; set; }

        /// <summary>
        /// Gets the available version of resource
        /// </summary>
        [JsonProperty("version")]
        public string Version { get; set; }

        /// <summary>
        /// Gets the available target of resource
        /// </summary>
        [JsonProperty("target")]
        public string Target { get; set; }
    }
}
