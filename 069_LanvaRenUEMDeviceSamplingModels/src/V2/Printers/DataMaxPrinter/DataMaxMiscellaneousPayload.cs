/*
 * Carries the miscellaneous settings group as string properties, each mapped to a
 * "sys.Miscellaneous." key by both a JsonPropertyName and a DataMember attribute. Some keys
 * contain hyphens, such as "Cntrl-codes" and "STX-V_SW_Settings". A hyphen cannot appear in a C#
 * identifier, so the attributes are what link those keys to properties.
 */
using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.Printers.DataMaxPrinter
{
	[System.Runtime.Serialization.DataContract]
	public class DataMaxMiscellaneousPayload
	{
		[System.Runtime.Serialization.DataMember(Name = "sys.Miscellaneous.PresentSensor")]
		[JsonPropertyName("sys.Miscellaneous.PresentSensor")]
		public string PresentSensor { get; set; }

		/// <summary>
		/// From here on the two attributes are listed in the other order, which has no effect. What
		/// matters is that the JsonPropertyName and DataMember Name strings stay identical, since
		/// each serializer reads only its own attribute.
		/// </summary>
		[JsonPropertyName("sys.Miscellaneous.Cutter")]
		[System.Runtime.Serialization.DataMember(Name = "sys.Miscellaneous.Cutter")]
		public string Cutter { get; set; }

		[JsonPropertyName("sys.Miscellaneous.ControlCodes")]
		[System.Runtime.Serialization.DataMember(Name = "sys.Miscellaneous.ControlCodes")]
		public string ControlCodes { get; set; }

		[JsonPropertyName("sys.Miscellaneous.FeedbackCharacters")]
		[System.Runtime.Serialization.DataMember(Name = "sys.Miscellaneous.FeedbackCharacters")]
		public string FeedbackCharacters { get; set; }

		[JsonPropertyName("sys.Miscellaneous.PauseMode")]
		[System.Runtime.Serialization.DataMember(Name = "sys.Miscellaneous.PauseMode")]
		public string PauseMode { get; set; }

		[JsonPropertyName("sys.Miscellaneous.PeelMode")]
		[System.Runtime.Serialization.DataMember(Name = "sys.Miscellaneous.PeelMode")]
		public string PeelMode { get; set; }

		[JsonPropertyName("sys.Miscellaneous.HeatCommand")]
		[System.Runtime.Serialization.DataMember(Name = "sys.Miscellaneous.HeatCommand")]
		public string HeatCommand { get; set; }

		[JsonPropertyName("sys.Miscellaneous.SpeedCommands")]
		[System.Runtime.Serialization.DataMember(Name = "sys.Miscellaneous.SpeedCommands")]
		public string SpeedCommands { get; set; }

		[JsonPropertyName("sys.Miscellaneous.TofSensingCommands")]
		[System.Runtime.Serialization.DataMember(Name = "sys.Miscellaneous.TofSensingCommands")]
		public string TofSensingCommands { get; set; }

		[JsonPropertyName("sys.Miscellaneous.BritishPound")]
		[System.Runtime.Serialization.DataMember(Name = "sys.Miscellaneous.BritishPound")]
		public string BritishPound { get; set; }

		/// <summary>
		/// ControlCodesData binds to "Cntrl-codes", a key separate from "ControlCodes" above, so
		/// the two values are carried independently and one never fills the other.
		/// </summary>
		[JsonPropertyName("sys.Miscellaneous.Cntrl-codes")]
		[System.Runtime.Serialization.DataMember(Name = "sys.Miscellaneous.Cntrl-codes")]
		public string ControlCodesData { get; set; }

		[JsonPropertyName("sys.Miscellaneous.STX-V_SW_Settings")]
		[System.Runtime.Serialization.DataMember(Name = "sys.Miscellaneous.STX-V_SW_Settings")]
		public string STX_V_SW_Settings { get; set; }

		[JsonPropertyName("sys.Miscellaneous.MaxLengthCommand")]
		[System.Runtime.Serialization.DataMember(Name = "sys.Miscellaneous.MaxLengthCommand")]
		public string MaxLengthCommand { get; set; }

		/// <summary>
		/// The property name adds "Data" while the key stays "ProcessSOH", so anything matching
		/// against the source must use the attribute text rather than the property name.
		/// </summary>
		[JsonPropertyName("sys.Miscellaneous.ProcessSOH")]
		[System.Runtime.Serialization.DataMember(Name = "sys.Miscellaneous.ProcessSOH")]
		public string ProcessSOHData { get; set; }

		[JsonPropertyName("sys.Miscellaneous.WD")]
		[System.Runtime.Serialization.DataMember(Name = "sys.Miscellaneous.WD")]
		public string WD { get; set; }

		[JsonPropertyName("sys.Miscellaneous.DelayRate")]
		[System.Runtime.Serialization.DataMember(Name = "sys.Miscellaneous.DelayRate")]
		public string DelayRate { get; set; }

		/// <summary>
		/// The keys "USB_DeviceClass" and "DNS_DisplayMode" keep underscores that the property
		/// names drop, so renaming a property is harmless but editing one attribute string alone
		/// breaks binding for that serializer only.
		/// </summary>
		[JsonPropertyName("sys.Miscellaneous.USB_DeviceClass")]
		[System.Runtime.Serialization.DataMember(Name = "sys.Miscellaneous.USB_DeviceClass")]
		public string USBDeviceClass { get; set; }

		[JsonPropertyName("sys.Miscellaneous.DNS_DisplayMode")]
		[System.Runtime.Serialization.DataMember(Name = "sys.Miscellaneous.DNS_DisplayMode")]
		public string DNSDisplayMode { get; set; }

	}


}
