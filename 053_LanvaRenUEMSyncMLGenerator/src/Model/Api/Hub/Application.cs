# nullable disable

using LanvaRen.UEM.SyncML.Generator.Model.Api.Hub.Converters;
using Newtonsoft.Json;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api.Hub
{
    /// <summary>
    /// Represents an Application to be produced to Hub
    /// </summary>
    public class Application
    {
        /// <summary>
        /// The identifier for the version. 
        /// This is either a GUID or semantic versioning (Preferably GUID)
        /// </summary>
        [JsonProperty("version_identifier")]
        public string VersionIdentifier { get; set; }

        /// <summary>
        /// Updates can modify any of the following properties by providing a new values below. 
        /// Unspecified values will remain unchanged
        /// </summary>
        [JsonProperty("source")]
        [JsonConverter(typeof(SourceConverter))]
        public ISource Source { get; set; }

        /// <summary>
        /// OS Specific manifests.
        /// E.g.
        /// "manifests": {
        ///    "windows_manifests": {
        ///      "deployment_v1_5": "base64 encoded string of xml document",
        ///      "content_v1_0": "base64 encoded string"
        /// }
        /// </summary>
        [JsonProperty("manifests")]
        public WindowsIngestApplication Manifests { get; set; }
    }
}
