/*
 * Maps the server's resource-signing configuration JSON: whether signing is on, which resource
 * types are signed, the JWKS URLs, and an optional key-cache lifetime in seconds.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;

namespace EvviNo.Hub.Win32Agent.Business.RootOfTrust
{
    /// <summary>
    /// For Customer Configure Jwks Response 
    /// </summary>
    public class ResourceSigningDeviceConfigurationV1Model
    {
        [JsonProperty(PropertyName = "resource_signing_enabled")]
        public bool ResourceSigningEnabled { get; set; }
        /// <summary>
        /// Each item is read by StringEnumConverter, so resource types arrive as strings and are
        /// matched against the enum's names.
        /// </summary>
        [JsonProperty(PropertyName = "signed_resource_types", ItemConverterType = typeof(StringEnumConverter))]
        public IList<ResourceSigningSignedResourceType> SignedResourceTypes { get; set; }
        [JsonProperty(PropertyName = "jwks_urls")]
        public IList<string> JwksUrls { get; set; }
        /// <summary>
        /// Nullable, so a missing or null TTL stays null here; JwksConfigHandler then saves it as
        /// "0".
        /// </summary>
        [JsonProperty(PropertyName = "jwks_cache_ttl_seconds", NullValueHandling = NullValueHandling.Include)]
        public int? JwksCacheTtlSeconds { get; set; }
    }
}
