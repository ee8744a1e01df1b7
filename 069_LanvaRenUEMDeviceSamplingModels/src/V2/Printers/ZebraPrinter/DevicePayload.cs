using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.Printers.ZebraPrinter
{
    /// <summary>
    /// Payload of Device interrogators.
    /// </summary>
    [DataContract]
    public class DevicePayload
    {
        /// <summary>
        /// Gets or sets device location.
        /// </summary>
        [JsonPropertyName("device.location")]
        [DataMember(Name = "device.location")]
        public string DeviceLocation { get; set; }

        /// <summary>
        /// Gets or sets the format in which to display the product description or other ASCII string on the printer display.
        /// </summary>
        [JsonPropertyName("device.idle_display_format")]
        [DataMember(Name = "device.idle_display_format", EmitDefaultValue = false)]
        public string DeviceIdleDisplayFormat { get; set; }

        /// <summary>
        /// Gets or sets whether the printer returns its display message (as set by device.idle_display_format) to
        /// the sender when queried.
        /// </summary>
        [JsonPropertyName("device.idle_display_value")]
        [DataMember(Name = "device.idle_display_value", EmitDefaultValue = false)]
        public string DeviceIdleDisplayValue { get; set; }

        /// <summary>
        /// Gets or sets the device cph enable setting.
        /// </summary>
        [JsonPropertyName("device.cph_enable")]
        [DataMember(Name = "device.cph_enable")]
        public string DeviceCphEnable { get; set; }

        /// <summary>
        /// Gets or sets the device cph interval.
        /// </summary>
        [JsonPropertyName("device.cph_interval")]
        [DataMember(Name = "device.cph_interval")]
        public string DeviceCphInterval { get; set; }

        /// <summary>
        /// Gets or sets custom printer parameters.
        /// </summary>
        [JsonPropertyName("device.user_p1")]
        [DataMember(Name = "device.user_p1")]
        public string DeviceUserP1 { get; set; }

        /// <summary>
        /// Gets or sets custom printer parameters.
        /// </summary>
        [JsonPropertyName("device.user_p2")]
        [DataMember(Name = "device.user_p2")]
        public string DeviceUserP2 { get; set; }

        /// <summary>
        /// Gets or sets the amount of time before a printer will assume the PC has stopped sending or receiving data/bytes 
        /// and will abandon the download.
        /// </summary>
        [JsonPropertyName("device.download_connection_timeout")]
        [DataMember(Name = "device.download_connection_timeout")]
        public string DeviceDownloadConnectionTimeout { get; set; }

        /// <summary>
        /// Gets or sets the speed at which to print, in inches per second. Not all speed settings are valid for all printers.
        /// </summary>
        [JsonPropertyName("media.speed")]
        [DataMember(Name = "media.speed")]
        public string MediaSpeed { get; set; }

        /// <summary>
        /// Gets or sets the audio sequence or tone played after a label print is completed.
        /// </summary>
        [JsonPropertyName("print.tone")]
        [DataMember(Name = "print.tone")]
        public string PrintTone { get; set; }

        /// <summary>
        /// Gets or sets name of the application or test e.g. BCS 3.21, Link-OS.
        /// </summary>
        [JsonPropertyName("appl.name")]
        [DataMember(Name = "appl.name")]
        public string ApplName { get; set; }

        /// <summary>
        /// Gets or sets the product name of the device.
        /// </summary>
        [JsonPropertyName("device.product_name")]
        [DataMember(Name = "device.product_name")]
        public string ProductName { get; set; }

        /// <summary>
        /// Gets or sets the device id.
        /// </summary>
        [JsonPropertyName("device.unique_id")]
        [DataMember(Name = "device.unique_id")]
        public string UniqueId { get; set; }

        /// <summary>
        /// Gets or sets the PnP string.
        /// </summary>
        [JsonPropertyName("device.pnp_string")]
        [DataMember(Name = "device.pnp_string")]
        public string PnpString { get; set; }

        /// <summary>
        /// Gets or sets the device host identification.
        /// </summary>
        [JsonPropertyName("device.host_identification")]
        [DataMember(Name = "device.host_identification")]
        public string HostIdentification { get; set; }

        /// <summary>
        /// Gets or sets the device host status.
        /// </summary>
        [JsonPropertyName("device.host_status")]
        [DataMember(Name = "device.host_status")]
        public string HostStatus { get; set; }

        /// <summary>
        /// Gets or sets the input capture.
        /// </summary>
        [DataMember(Name = "input.capture", EmitDefaultValue = false)]
        [JsonPropertyName("input.capture")]
        public string InputCapture { get; set; }

        /// <summary>
        /// Gets or sets the USB connected check.
        /// </summary>
        [DataMember(Name = "usb.connected", EmitDefaultValue = false)]
        [JsonPropertyName("usb.connected")]
        public string UsbConnected { get; set; }

        /// <summary>
        /// Gets or sets the media status.
        /// </summary>
        [DataMember(Name = "media.status", EmitDefaultValue = false)]
        [JsonPropertyName("media.status")]
        public string MediaStatus { get; set; }

        /// <summary>
        /// Gets or sets the product name set on the printer.
        /// </summary>
        [DataMember(Name = "device.friendly_name", EmitDefaultValue = false)]
        [JsonPropertyName("device.friendly_name")]
        public string FriendlyName { get; set; }
    }
}
