/*
 * Holds the device HMAC and the MDM device ID, group, authentication group and services URL.
 * Several C# names differ from their keys, for example HMAC is read from deviceHmac and
 * MdmDeviceServiceUrl from mdmDeviceServicesUrl.
 */
using Newtonsoft.Json;
using EvviNo.Hub.Sdk.Http.HttpResource;

namespace EvviNo.Hub.Sdk.GreenBox.DataContract
{
    public class DeviceRegistrationDetails : IHttpResource
    {
        [JsonProperty(PropertyName = "deviceHmac")]
        public string HMAC { get; set; }
        [JsonProperty(PropertyName = "mdmUdid")]
        public string MdmUdid { get; set; }
        [JsonProperty(PropertyName = "mdmGroupId")]
        public string MdmGroupId { get; set; }
        [JsonProperty(PropertyName = "mdmAuthenticationGroup")]
        public string MdmAuthenticationGroup { get; set; }
        [JsonProperty(PropertyName = "mdmDeviceServicesUrl")]
        public string MdmDeviceServiceUrl { get; set; }
    }
}
