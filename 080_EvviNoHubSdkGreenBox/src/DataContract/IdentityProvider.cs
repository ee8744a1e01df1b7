using Newtonsoft.Json;

namespace EvviNo.Hub.Sdk.GreenBox.DataContract
{
    /// <summary>
    /// Identity Provider Data Contract
    /// </summary>
    public class IdentityProvider
    {
        /// <summary>
        /// Gets or sets the Auth Provider Adapter.
        /// </summary>
        /// <value>The type of the IDP.</value>
        [JsonProperty(PropertyName = "authProviderAdapter")] // this property must remain authProviderAdapter as this is what the portal expects.
        public string? AuthenticationProviderAdapter { get; set; } = "workspace";
    }
}
