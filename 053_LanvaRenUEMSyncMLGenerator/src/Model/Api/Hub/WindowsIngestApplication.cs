using Newtonsoft.Json;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api.Hub
{
    /// <summary>
    /// Holds both manifests in the JSON names the hub reads, deployment_v1_5 and content_v1_0.
    /// </summary>
    public class WindowsIngestApplication
    {
        /// <summary>
        /// The deployment manifest for an application, base64 encoded
        /// </summary>
        [JsonProperty("deployment_v1_5")]
        public string DeploymentManifest { get; set; }

        /// <summary>
        /// The content manifest for an application, base64 encoded
        /// </summary>
        [JsonProperty("content_v1_0")]
        public string ContentManifest { get; set; }

    }
}
