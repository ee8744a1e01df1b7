namespace EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.Entity
{
    using Newtonsoft.Json;
    using System;

    /// <summary>
    /// Application identifier with type and value.
    /// </summary>
    public class ApplicationIdentifier
    {
        
        /// <summary>
        /// Application identifier type.
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// Application identifier value.
        /// </summary>
        [JsonProperty("value")]
        public Guid Value { get; set; }
    }
}
