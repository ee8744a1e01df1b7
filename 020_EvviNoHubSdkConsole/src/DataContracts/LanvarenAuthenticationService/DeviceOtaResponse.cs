/*
 * Reads the "token" JSON field of a device OTA reply.
 */
using Newtonsoft.Json;

namespace EvviNo.Hub.Sdk.Console.DataContracts.LanvarenAuthenticationService
{
    public class DeviceOtaResponse
    {
        [JsonProperty(PropertyName = "token")]
        public string Token { get; set; }
    }
}
