/*
 * Device description nested in CreateDeviceRequest under devicePlatformDetails; each property maps
 * to a camelCase JSON name, and all values are plain strings.
 */
using Newtonsoft.Json;

namespace EvviNo.Hub.Sdk.GreenBox.Models;

public class DevicePlatformDetails
{
    [JsonProperty(PropertyName = "deviceUdid")]
    public string DeviceUdid { get; set; }

    [JsonProperty(PropertyName = "deviceModel")]
    public string DeviceModel { get; set; }

    [JsonProperty(PropertyName = "deviceOs")]
    public string DeviceOs { get; set; }

    [JsonProperty(PropertyName = "devicePlatformType")]
    public string DevicePlatformType { get; set; }
}
