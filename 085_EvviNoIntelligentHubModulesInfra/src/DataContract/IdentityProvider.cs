/*
 * Names the authentication provider adapter, defaulting to workspace when the JSON key is absent.
 */
using Newtonsoft.Json;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    public class IdentityProvider
    {
        [JsonProperty(PropertyName = "authProviderAdapter")]
        public string AuthenticationProviderAdapter { get; set; } = "workspace";

    }
}
