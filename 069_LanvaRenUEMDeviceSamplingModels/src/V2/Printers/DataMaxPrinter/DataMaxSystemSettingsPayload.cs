/*
 * Carries the system settings group as string properties mapped to "sys.SystemSettings." keys
 * through paired JsonPropertyName and DataMember attributes. Related values sit side by side, such
 * as the four fault handling entries and the sleep, power-down and backlight timers. The class
 * neither links nor checks them, so each is set and read on its own. Deserializing fills only the
 * keys present in the input and leaves the rest null.
 */
using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.Printers.DataMaxPrinter
{
	/// <summary>
	/// Keep every property marked with DataMember: under DataContract rules an unmarked property is
	/// left out of DataContractSerializer output while System.Text.Json still writes it, and the
	/// two outputs would then differ.
	/// </summary>
	[System.Runtime.Serialization.DataContract]
	public class DataMaxSystemSettingsPayload
	{
		[JsonPropertyName("sys.SystemSettings.EscSequences")]
		[System.Runtime.Serialization.DataMember(Name = "sys.SystemSettings.EscSequences")]
		public string EscSequences { get; set; }

		[JsonPropertyName("sys.SystemSettings.SingleByteSymbols")]
		[System.Runtime.Serialization.DataMember(Name = "sys.SystemSettings.SingleByteSymbols")]
		public string SingleByteSymbols { get; set; }

		[JsonPropertyName("sys.SystemSettings.DoubleByteSymbols")]
		[System.Runtime.Serialization.DataMember(Name = "sys.SystemSettings.DoubleByteSymbols")]
		public string DoubleByteSymbols { get; set; }

		[JsonPropertyName("sys.SystemSettings.FormatAttributes")]
		[System.Runtime.Serialization.DataMember(Name = "sys.SystemSettings.FormatAttributes")]
		public string FormatAttributes { get; set; }

		[JsonPropertyName("sys.SystemSettings.SopEmulation")]
		[System.Runtime.Serialization.DataMember(Name = "sys.SystemSettings.SopEmulation")]
		public string SopEmulation { get; set; }

		[JsonPropertyName("sys.SystemSettings.DefaultModule")]
		[System.Runtime.Serialization.DataMember(Name = "sys.SystemSettings.DefaultModule")]
		public string DefaultModule { get; set; }

		[JsonPropertyName("sys.SystemSettings.ImagingMode")]
		[System.Runtime.Serialization.DataMember(Name = "sys.SystemSettings.ImagingMode")]
		public string ImagingMode { get; set; }

		/// <summary>
		/// System.Text.Json matches property names case-sensitively by default, so a source sending
		/// this key in different letter case would leave DpiEmulation null unless the serializer
		/// options say otherwise.
		/// </summary>
		[JsonPropertyName("sys.SystemSettings.DpiEmulation")]
		[System.Runtime.Serialization.DataMember(Name = "sys.SystemSettings.DpiEmulation")]
		public string DpiEmulation { get; set; }

		/// <summary>
		/// HostTimeout, like the delay and timer entries further down, is kept as text, so no unit
		/// or range is applied; an empty value arrives as "" while a missing key stays null, and
		/// the two remain distinguishable.
		/// </summary>
		[JsonPropertyName("sys.SystemSettings.HostTimeout")]
		[System.Runtime.Serialization.DataMember(Name = "sys.SystemSettings.HostTimeout")]
		public string HostTimeout { get; set; }

		[JsonPropertyName("sys.SystemSettings.MenuLanguage")]
		[System.Runtime.Serialization.DataMember(Name = "sys.SystemSettings.MenuLanguage")]
		public string MenuLanguage { get; set; }

		[JsonPropertyName("sys.SystemSettings.ScaleableFontCache")]
		[System.Runtime.Serialization.DataMember(Name = "sys.SystemSettings.ScaleableFontCache")]
		public string ScaleableFontCache { get; set; }

		/// <summary>
		/// The fault handling level, retry count, void distance and retract entries are four
		/// independent keys; setting one neither sets nor clears the others.
		/// </summary>
		[JsonPropertyName("sys.SystemSettings.FaultHandlingLevel")]
		[System.Runtime.Serialization.DataMember(Name = "sys.SystemSettings.FaultHandlingLevel")]
		public string FaultHandlingLevel { get; set; }

		[JsonPropertyName("sys.SystemSettings.FaultHandlingRetryCount")]
		[System.Runtime.Serialization.DataMember(Name = "sys.SystemSettings.FaultHandlingRetryCount")]
		public string FaultHandlingRetryCount { get; set; }

		[JsonPropertyName("sys.SystemSettings.FaultHandlingVoidDistance")]
		[System.Runtime.Serialization.DataMember(Name = "sys.SystemSettings.FaultHandlingVoidDistance")]
		public string FaultHandlingVoidDistance { get; set; }

		[JsonPropertyName("sys.SystemSettings.FaultHandlingRetract")]
		[System.Runtime.Serialization.DataMember(Name = "sys.SystemSettings.FaultHandlingRetract")]
		public string FaultHandlingRetract { get; set; }

		[JsonPropertyName("sys.SystemSettings.ColumnEmulation")]
		[System.Runtime.Serialization.DataMember(Name = "sys.SystemSettings.ColumnEmulation")]
		public string ColumnEmulation { get; set; }

		[JsonPropertyName("sys.SystemSettings.RowEmulation")]
		[System.Runtime.Serialization.DataMember(Name = "sys.SystemSettings.RowEmulation")]
		public string RowEmulation { get; set; }

		[JsonPropertyName("sys.SystemSettings.SymbolSetCommand")]
		[System.Runtime.Serialization.DataMember(Name = "sys.SystemSettings.SymbolSetCommand")]
		public string SymbolSetCommand { get; set; }

		[JsonPropertyName("sys.SystemSettings.FontEmulation")]
		[System.Runtime.Serialization.DataMember(Name = "sys.SystemSettings.FontEmulation")]
		public string FontEmulation { get; set; }

		[JsonPropertyName("sys.SystemSettings.InputMode")]
		[System.Runtime.Serialization.DataMember(Name = "sys.SystemSettings.InputMode")]
		public string InputMode { get; set; }

		[JsonPropertyName("sys.SystemSettings.RetractDelay")]
		[System.Runtime.Serialization.DataMember(Name = "sys.SystemSettings.RetractDelay")]
		public string RetractDelay { get; set; }

		[JsonPropertyName("sys.SystemSettings.LabelRotation")]
		[System.Runtime.Serialization.DataMember(Name = "sys.SystemSettings.LabelRotation")]
		public string LabelRotation { get; set; }

		[JsonPropertyName("sys.SystemSettings.LabelStore")]
		[System.Runtime.Serialization.DataMember(Name = "sys.SystemSettings.LabelStore")]
		public string LabelStore { get; set; }

		[JsonPropertyName("sys.SystemSettings.Buzzer")]
		[System.Runtime.Serialization.DataMember(Name = "sys.SystemSettings.Buzzer")]
		public string Buzzer { get; set; }

		[JsonPropertyName("sys.SystemSettings.MenuMode")]
		[System.Runtime.Serialization.DataMember(Name = "sys.SystemSettings.MenuMode")]
		public string MenuMode { get; set; }

		/// <summary>
		/// The key keeps the "SYS_" prefix with its underscore while the property drops the
		/// underscore, so the attribute text, not the property name, must match the source.
		/// </summary>
		[JsonPropertyName("sys.SystemSettings.SYS_SleepTime")]
		[System.Runtime.Serialization.DataMember(Name = "sys.SystemSettings.SYS_SleepTime")]
		public string SYSSleepTime { get; set; }

		[JsonPropertyName("sys.SystemSettings.SYS_PowerDownTime")]
		[System.Runtime.Serialization.DataMember(Name = "sys.SystemSettings.SYS_PowerDownTime")]
		public string SYSPowerDownTime { get; set; }

		/// <summary>
		/// Same mapping pattern for "RF_PowerDownTime": both attribute strings must change
		/// together, or only one serializer will bind this value.
		/// </summary>
		[JsonPropertyName("sys.SystemSettings.RF_PowerDownTime")]
		[System.Runtime.Serialization.DataMember(Name = "sys.SystemSettings.RF_PowerDownTime")]
		public string RFPowerDownTime { get; set; }

		[JsonPropertyName("sys.SystemSettings.BacklightMode")]
		[System.Runtime.Serialization.DataMember(Name = "sys.SystemSettings.BacklightMode")]
		public string BacklightMode { get; set; }

		/// <summary>
		/// The abbreviation "Backlt" appears in the key and must stay exactly as written in both
		/// attributes for the value to bind.
		/// </summary>
		[JsonPropertyName("sys.SystemSettings.BackltAutoOnTimer")]
		[System.Runtime.Serialization.DataMember(Name = "sys.SystemSettings.BackltAutoOnTimer")]
		public string BackltAutoOnTimer { get; set; }

		[JsonPropertyName("sys.SystemSettings.UserLabelMode")]
		[System.Runtime.Serialization.DataMember(Name = "sys.SystemSettings.UserLabelMode")]
		public string UserLabelMode { get; set; }

		/// <summary>
		/// StartupScript, RunOnceScript and StartupConfig hold whatever text the source sends,
		/// carried unchanged with no length limit or decoding here.
		/// </summary>
		[JsonPropertyName("sys.SystemSettings.StartupScript")]
		[System.Runtime.Serialization.DataMember(Name = "sys.SystemSettings.StartupScript")]
		public string StartupScript { get; set; }

		[JsonPropertyName("sys.SystemSettings.RunOnceScript")]
		[System.Runtime.Serialization.DataMember(Name = "sys.SystemSettings.RunOnceScript")]
		public string RunOnceScript { get; set; }

		[JsonPropertyName("sys.SystemSettings.StartupConfig")]
		[System.Runtime.Serialization.DataMember(Name = "sys.SystemSettings.StartupConfig")]
		public string StartupConfig { get; set; }

		/// <summary>
		/// TopLevelMenu is declared last, but DataContractSerializer writes it in its alphabetical
		/// place among the data member names, not at the end.
		/// </summary>
		[JsonPropertyName("sys.SystemSettings.TopLevelMenu")]
		[System.Runtime.Serialization.DataMember(Name = "sys.SystemSettings.TopLevelMenu")]
		public string TopLevelMenu { get; set; }
	}
}
