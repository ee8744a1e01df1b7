/*
 * Wraps only the device management details, using the same deviceMgmtDetails key and type as the
 * combined registration response.
 */
using Newtonsoft.Json;
using EvviNo.Hub.Sdk.GreenBox.Enums;
using EvviNo.Hub.Sdk.Http.HttpResource;

namespace EvviNo.Hub.Sdk.GreenBox.DataContract
{
    public class DeviceRegistrationDetailsResponse : IHttpResource
    {
        [JsonProperty(PropertyName = "deviceMgmtDetails")]
        public DeviceManagementDetails DeviceManagementDetails { get; set; }
    }
}
