/*
 * Holds the media label settings of a device sample as flat string values, each bound to one full
 * dotted key such as "sys.MediaLabel.LabelLength". The paired attributes let System.Text.Json bind
 * through JsonPropertyName and DataContract-based serializers bind through DataMember, so both
 * strings must stay identical. Nothing is parsed or checked: numbers and flags stay as the text
 * the source sent, and a key absent from the input leaves its property null.
 */
using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.Printers.DataMaxPrinter
{
	/// <summary>
	/// DataContract makes serialization opt-in, so DataContractSerializer writes only members
	/// marked DataMember; a new property without that attribute would be dropped there but still
	/// written by System.Text.Json.
	/// </summary>
	[System.Runtime.Serialization.DataContract]
	public class DataMaxMediaLabelPayload
	{
		[System.Runtime.Serialization.DataMember(Name = "sys.MediaLabel.UnitsOfMeasure")]
		[JsonPropertyName("sys.MediaLabel.UnitsOfMeasure")]
		public string UnitOfMeasure { get; set; }

		[System.Runtime.Serialization.DataMember(Name = "sys.MediaLabel.PresentDistance")]
		[JsonPropertyName("sys.MediaLabel.PresentDistance")]
		public string PresentDistance { get; set; }

		/// <summary>
		/// The key spells "Prsent" and the property follows it; keys match by exact text, so the
		/// attribute strings must keep this spelling for the value to bind.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name = "sys.MediaLabel.AllowPrsentBackup")]
		[JsonPropertyName("sys.MediaLabel.AllowPrsentBackup")]
		public string AllowPrsentBackup { get; set; }

		[System.Runtime.Serialization.DataMember(Name = "sys.MediaLabel.LabelLength")]
		[JsonPropertyName("sys.MediaLabel.LabelLength")]
		public string LabelLength { get; set; }

		[System.Runtime.Serialization.DataMember(Name = "sys.MediaLabel.MaximumLabelLength")]
		[JsonPropertyName("sys.MediaLabel.MaximumLabelLength")]
		public string MaximumLabelLength { get; set; }

		[System.Runtime.Serialization.DataMember(Name = "sys.MediaLabel.SensorType")]
		[JsonPropertyName("sys.MediaLabel.SensorType")]
		public string SensorType { get; set; }

		[System.Runtime.Serialization.DataMember(Name = "sys.MediaLabel.GapAlternateMode")]
		[JsonPropertyName("sys.MediaLabel.GapAlternateMode")]
		public string GapAlternateMode { get; set; }

		[System.Runtime.Serialization.DataMember(Name = "sys.MediaLabel.BackAfterPrint")]
		[JsonPropertyName("sys.MediaLabel.BackAfterPrint")]
		public string BackAfterPrint { get; set; }

		[System.Runtime.Serialization.DataMember(Name = "sys.MediaLabel.LabelWidth")]
		[JsonPropertyName("sys.MediaLabel.LabelWidth")]
		public string LabelWidth { get; set; }

		[System.Runtime.Serialization.DataMember(Name = "sys.MediaLabel.PaperOutDistance")]
		[JsonPropertyName("sys.MediaLabel.PaperOutDistance")]
		public string PaperOutDistance { get; set; }

		/// <summary>
		/// The key has an underscore, "TOF_Precedence", while the property name drops it, so
		/// binding depends on the attribute text, not on the property name.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name = "sys.MediaLabel.TOF_Precedence")]
		[JsonPropertyName("sys.MediaLabel.TOF_Precedence")]
		public string TOFPrecedence { get; set; }

		[System.Runtime.Serialization.DataMember(Name = "sys.MediaLabel.CleanHeadCounter")]
		[JsonPropertyName("sys.MediaLabel.CleanHeadCounter")]
		public string CleanHeadCounter { get; set; }

		[System.Runtime.Serialization.DataMember(Name = "sys.MediaLabel.StopLocation")]
		[JsonPropertyName("sys.MediaLabel.StopLocation")]
		public string StopLocation { get; set; }
	}
}
