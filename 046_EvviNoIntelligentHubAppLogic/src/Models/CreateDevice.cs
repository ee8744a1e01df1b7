using Newtonsoft.Json;

namespace EvviNo.IntelligentHub.App.Logic.Models
{
    /// <summary>
    /// The create device request.
    /// </summary>
    public class CreateDeviceRequest
    {
        /// <summary>
        /// Gets or sets the application group.
        /// </summary>
        [JsonProperty(PropertyName = "appGroup")]
        public string ApplicationGroup { get; set; }

        /// <summary>
        /// Gets or sets the group id.
        /// </summary>
        [JsonProperty(PropertyName = "groupId")]
        public string GroupId { get; set; }

        /// <summary>
        /// Gets or sets the parent group id.
        /// </summary>
        [JsonProperty(PropertyName = "parentGroupId")]
        public string ParentGroupId { get; set; }

        /// <summary>
        /// Gets or sets the device details.
        /// </summary>
        [JsonProperty(PropertyName = "devicePlatformDetails")]
        public DevicePlatformDetails PlatformDetails { get; set; }
    }

    /// <summary>
    /// The device platform details.
    /// </summary>
    public class DevicePlatformDetails
    {
        /// <summary>
        /// Gets or sets the device udid.
        /// </summary>
        [JsonProperty(PropertyName = "deviceUdid")]
        public string DeviceUdid { get; set; }

        /// <summary>
        /// Gets or sets the device platform.
        /// </summary>
        [JsonProperty(PropertyName = "deviceModel")]
        public string DeviceModel { get; set; }

        /// <summary>
        /// Gets or sets the device operating system.
        /// </summary>
        [JsonProperty(PropertyName = "deviceOs")]
        public string DeviceOs { get; set; }

        /// <summary>
        /// Gets or sets the platform.
        /// </summary>
        [JsonProperty(PropertyName = "devicePlatformType")]
        public string DevicePlatformType { get; set; }
    }
}
