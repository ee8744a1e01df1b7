using Newtonsoft.Json;

namespace EvviNo.Hub.Sdk.GreenBox.DataContract
{
    /// <summary>
    /// Data Contract for MDM
    /// </summary>
    public class Mdm
    {
        /// <summary>
        /// Gets or sets the name of the product.
        /// </summary>
        /// <value>The name of the product.</value>
        [JsonProperty(PropertyName = "productName")]
        public string? ProductName { get; set; }

        /// <summary>
        /// Gets or sets the API server URL.
        /// </summary>
        /// <value>The API server URL.</value>
        [JsonProperty(PropertyName = "apiServerUrl")]
        public string? ApiServerUrl { get; set; }

        /// <summary>
        /// Gets or sets the device services URL.
        /// </summary>
        /// <value>The device services URL.</value>
        [JsonProperty(PropertyName = "deviceServicesUrl")]
        public string? DeviceServicesUrl { get; set; }

        /// <summary>
        /// Gets or sets the product version.
        /// </summary>
        /// <value>The product version.</value>
        [JsonProperty(PropertyName = "productVersion")]
        public string? ProductVersion { get; set; }

        /// <summary>
        /// Gets or sets the API version.
        /// </summary>
        /// <value>The API version.</value>
        [JsonProperty(PropertyName = "apiVersion")]
        public string? ApiVersion { get; set; }

        /// <summary>
        /// Gets or sets the user domain.
        /// </summary>
        /// <value>The user domain.</value>
        [JsonProperty(PropertyName = "userDomain")]
        public string? UserDomain { get; set; }

        /// <summary>
        /// Gets or sets the organization group identifier.
        /// </summary>
        /// <value>The organization group identifier.</value>
        [JsonProperty(PropertyName = "organizationGroupId")]
        public string? OrganizationGroupId { get; set; }

        /// <summary>
        /// Gets or sets the organization groups.
        /// </summary>
        /// <value>The organization groups.</value>
        [JsonProperty(PropertyName = "organizationGroups")]
        public string[]? OrganizationGroups { get; set; }
    }
}
