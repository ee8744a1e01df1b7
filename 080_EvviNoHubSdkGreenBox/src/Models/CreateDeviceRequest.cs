/*
 * Request body for creating a device, written with camelCase JSON names; ApplicationGroup is sent
 * as appGroup, and PlatformDetails nests a DevicePlatformDetails object.
 */
using Newtonsoft.Json;

namespace EvviNo.Hub.Sdk.GreenBox.Models;

public class CreateDeviceRequest
{
    [JsonProperty(PropertyName = "appGroup")]
    public string ApplicationGroup { get; set; }

    [JsonProperty(PropertyName = "groupId")]
    public string GroupId { get; set; }

    [JsonProperty(PropertyName = "parentGroupId")]
    public string ParentGroupId { get; set; }

    [JsonProperty(PropertyName = "devicePlatformDetails")]
    public DevicePlatformDetails PlatformDetails { get; set; }
}
