using Newtonsoft.Json;

namespace EvviNo.Hub.Sdk.GreenBox.DataContract
{
    /// <summary>
    /// Data Contract for user device
    /// </summary>
    public class UserDevice
    {
        /// <summary>
        /// Gets or sets the OS name.
        /// </summary>
        /// <value>The OS name.</value>
        [JsonProperty(PropertyName = "osName")]
        public string? OSName { get; set; }

        /// <summary>
        /// Gets or sets the OS version.
        /// </summary>
        /// <value>The OS version.</value>
        [JsonProperty(PropertyName = "osVersion")]
        public string? OSVersion { get; set; }

        /// <summary>
        /// Gets or sets the device identifier.
        /// </summary>
        /// <value>The device identifier.</value>
        [JsonProperty(PropertyName = "deviceId")]
        public string? DeviceId { get; set; }

        /// <summary>
        /// Gets or sets the name of the machine.
        /// </summary>
        /// <value>The name of the machine.</value>
        [JsonProperty(PropertyName = "machineName")]
        public string? MachineName { get; set; }

        /// <summary>
        /// Gets or sets the OS family.
        /// </summary>
        /// <value>The OS family.</value>
        [JsonProperty(PropertyName = "osFamily")]
        public string? OSFamily { get; set; }

        /// <summary>
        /// Gets or sets the extended attribute.
        /// </summary>
        /// <value>The extended attribute.</value>
        [JsonProperty(PropertyName = "extendedAttributeMap")]
        public ExtendedAttributeMap ExtendedAttribute { get; set; } = new ExtendedAttributeMap();
    }

    /// <summary>
    /// Data Contract for extended attribute map for user devices
    /// </summary>
    public class ExtendedAttributeMap
    {
        /// <summary>
        /// When the server omits "model" or the map is never filled, this default is what gets
        /// serialized, so a device always reports some model value. Because UserDevice also creates
        /// the map up front, ExtendedAttribute is non-null unless a caller or the JSON explicitly
        /// sets it to null. An explicit JSON null for "model" replaces the default with null.
        /// </summary>
        [JsonProperty(PropertyName = "model")]
        public string? Model { get; set; } = "Windows Mobile";
    }
}
