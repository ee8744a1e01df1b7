/*
 * Only token_endpoint is mapped from the discovery document; its other fields are not read.
 */
using System.Text.Json.Serialization;

namespace Intel.Ccs.Client.OAuth
{
    internal class OpenIdConfiguration
    {
        [JsonPropertyName("token_endpoint")]
        public string TokenEndpoint { get; set; }
    }
}
