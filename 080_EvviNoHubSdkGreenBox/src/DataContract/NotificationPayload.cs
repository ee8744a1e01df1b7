using Newtonsoft.Json;

namespace EvviNo.Hub.Sdk.GreenBox.DataContract
{
    /// <summary>
    /// Data Contract for a notification payload
    /// </summary>
    public class NotificationPayload
    {
        /// <summary>
        /// Gets or sets the name of the application.
        /// </summary>
        /// <value>The name of the application.</value>
        [JsonProperty(PropertyName = "application_name")]
        public string? ApplicationName { get; set; }

        /// <summary>
        /// Gets or sets the device udid.
        /// </summary>
        /// <value>The device udid.</value>
        [JsonProperty(PropertyName = "device_id")]
        public string? DeviceUdid { get; set; }

        /// <summary>
        /// Gets or sets the push token.
        /// </summary>
        /// <value>The push token.</value>
        [JsonProperty(PropertyName = "push_token")]
        public string? PushToken { get; set; }
    }
}
