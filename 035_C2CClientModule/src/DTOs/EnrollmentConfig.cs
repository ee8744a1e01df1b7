/*
 * Configuration object serialized by Newtonsoft.Json under the camelCase keys set by JsonProperty.
 * It carries a client id, an integer timeout, a log level, a base URL, SCEP credentials and a
 * hostname. A nested CustomHeaders holds an auth token and a device id. Both classes are internal
 * to this assembly.
 */
using Newtonsoft.Json;

namespace C2CClientModule.DTOs
{

    internal class EnrollmentConfig
    {
        [JsonProperty("clientId")]
        public string ClientId { get; set; }

        [JsonProperty("timeout")]
        public int Timeout { get; set; }

        [JsonProperty("logLevel")]
        public string LogLevel { get; set; }

        [JsonProperty("customHeaders")]
        public CustomHeaders CustomHeaders { get; set; }

        [JsonProperty("baseUrl")]
        public string BaseUrl { get; set; }

        [JsonProperty("scepUsername")]
        public string ScepUsername { get; set; }

        [JsonProperty("scepPassword")]
        public string ScepPassword { get; set; }

        [JsonProperty("hostname")]
        public string Hostname { get; set; }
    }

    internal class CustomHeaders
    {
        [JsonProperty("authToken")]
        public string AuthToken { get; set; }

        [JsonProperty("deviceId")]
        public string DeviceId { get; set; }
    }

}
