using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    /// <summary>
    /// Represents the infrastructure contract.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ApiEndpoints
    {
        /// <summary>
        /// Gets or sets the protocol version.
        /// </summary>
        [JsonProperty(PropertyName = "protocolVersion")]
        public string ProtocolVersion { get; set; }

        /// <summary>
        /// Gets or sets the standard media type support status.
        /// </summary>
        [JsonProperty(PropertyName = "standardMediaTypeSupported")]
        public bool? StandardMediaTypeSupported { get; set; }

        /// <summary>
        /// Gets or sets the list of fully qualified endpoint URLs that hub will use.
        /// </summary>
        [JsonProperty(PropertyName = "_links")]
        public Links EndpointLinks { get; set; }
    }
}
