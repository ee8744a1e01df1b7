/*
 * Sends the bundle ID, device type and MDM UDID under camelCase JSON names.
 */
using Newtonsoft.Json;

namespace EvviNo.Hub.Sdk.Console.DataContracts.LanvarenAuthenticationService
{
    public class EvviNoOtaHandlerRequest
    {
        [JsonProperty(PropertyName = "applicationBundleId")]
        public string ApplicationBundleId { get; set; }

        [JsonProperty(PropertyName = "deviceType")]
        public string DeviceType { get; set; }

        [JsonProperty(PropertyName = "mdmUdid")]
        public string MdmUdid { get; set; }
    }
}
