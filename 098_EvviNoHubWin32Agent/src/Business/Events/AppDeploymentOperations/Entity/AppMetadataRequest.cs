namespace EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.Entity
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    /// <summary>
    /// App Metadata LCM intent request.
    /// </summary>
    public class AppMetadataRequest
    {
        /// <summary>
        /// List of application IDs.
        /// </summary>
        [JsonProperty("application_identifiers")]
        public IEnumerable<ApplicationIdentifier> ApplicationIdentifiers { get; set; }

        /// <summary>
        /// Access token of the request.
        /// </summary>
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        /// <summary>
        /// Collection of actions for which apps are needed to download metadata.
        /// </summary>
        [JsonProperty("metadata_type")]
        public IEnumerable<string> MetadataType { get; set; }
    }
}
