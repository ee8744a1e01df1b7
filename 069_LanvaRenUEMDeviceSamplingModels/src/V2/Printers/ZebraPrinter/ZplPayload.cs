using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.Printers.ZebraPrinter
{
    /// <summary>
    /// Represents the payload structure for Zebra printer Zpl attributes.
    /// </summary>
    [DataContract]
    public class ZplPayload
    {
        /// <summary>
        /// Thermal label stock length
        /// </summary>

        [DataMember(Name = "zpl.label_length")]
        [JsonPropertyName("zpl.label_length")]
        public string ZplLabelLength { set; get; }

        /// <summary>
        /// Recommended leftposition value
        /// </summary>
        [DataMember(Name = "zpl.left_position")]
        [JsonPropertyName("zpl.left_position")]
        public string ZplLeftPosition { get; set; }

        /// <summary>
        /// Automatic Printing Language Support
        /// </summary>
        [DataMember(Name = "apl.enable")]
        [JsonPropertyName("apl.enable")]
        public string AplEnable { get; set; }

        /// <summary>
        /// EZPL print width
        /// </summary>
        [DataMember(Name = "ezpl.print_width")]
        [JsonPropertyName("ezpl.print_width")]
        public string EzplPrintWidth { set; get; }

        /// <summary>
        /// Current Ezpl mode
        /// </summary>
        [DataMember(Name = "ezpl.media_type")]
        [JsonPropertyName("ezpl.media_type")]
        public string EzplMediaType { set; get; }

        /// <summary>
        /// Print method media type
        /// </summary>
        [DataMember(Name = "ezpl.print_method")]
        [JsonPropertyName("ezpl.print_method")]
        public string EzplPrintMethod { set; get; }

        /// <summary>
        /// Ezpl tear off
        /// </summary>
        [DataMember(Name = "ezpl.tear_off")]
        [JsonPropertyName("ezpl.tear_off")]
        public string EzplTearOff { set; get; }

        /// <summary>
        /// Ezpl Print mode
        /// </summary>
        [DataMember(Name = "ezpl.print_mode")]
        [JsonPropertyName("ezpl.print_mode")]
        public string EzplPrintMode { set; get; }

        /// <summary>
        /// Ezpl head closing action
        /// </summary>
        [DataMember(Name = "ezpl.head_close_action")]
        [JsonPropertyName("ezpl.head_close_action")]
        public string EzplHeadCloseAction { set; get; }

        /// <summary>
        /// Ezpl power up action
        /// </summary>
        [DataMember(Name = "ezpl.power_up_action")]
        [JsonPropertyName("ezpl.power_up_action")]
        public string EzplPowerUpAction { set; get; }

        /// <summary>
        /// https://km.zebra.com/kb/index?page=content&id=SO3747&actp=LIST for
        /// the attributes below
        /// </summary>
        [DataMember(EmitDefaultValue = false, Name = "zbi.state")]
        [JsonPropertyName("zbi.state")]
        public string ZbiState { set; get; }

        /// <summary>
        /// With EmitDefaultValue set to false, the DataContract serializer leaves this key out when
        /// the value is null. System.Text.Json does not read that flag, so it still writes a null
        /// here unless its own options ignore nulls. The two attributes must keep the same key,
        /// since the wire name comes from them and not from the property name. The property can be
        /// renamed without changing the JSON, but changing the key breaks readers on the other
        /// side.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Name = "zbi.running_program_name")]
        [JsonPropertyName("zbi.running_program_name")]
        public string ZbirunningProgramName { set; get; }

        /// <summary>
        /// ZPL system status details
        /// </summary>
        [DataMember(EmitDefaultValue = false, Name = "zpl.system_status")]
        [JsonPropertyName("zpl.system_status")]
        public string ZplSystemStatus { set; get; }

        /// <summary>
        /// Zpl system error details
        /// </summary>
        [DataMember(EmitDefaultValue = false, Name = "zpl.system_error")]
        [JsonPropertyName("zpl.system_error")]
        public string ZplSystemError { set; get; }
    }
}
