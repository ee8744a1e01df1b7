/*
 * Carries the print control group of a device sample, such as offsets, darkness, heat and speeds,
 * as strings under "sys.PrintControl." keys. Because every property is a string, offsets and
 * speeds are neither converted nor range-checked here. Any numeric meaning must be worked out by
 * whatever reads these values.
 */
using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.Printers.DataMaxPrinter
{
	/// <summary>
	/// DataContractSerializer writes members that have no Order alphabetically by data member name,
	/// so its XML lists these keys in sorted order, not in the order declared below.
	/// </summary>
	[System.Runtime.Serialization.DataContract]
	public class DataMaxPrintControlPayload
	{
		/// <summary>
		/// With default System.Text.Json options, a JSON number where this string is expected makes
		/// deserialization throw, while Json.NET turns the number into text. Inputs read with
		/// System.Text.Json therefore need quoted values for keys like this one.
		/// </summary>
		[JsonPropertyName("sys.PrintControl.RowOffset")]
		[System.Runtime.Serialization.DataMember(Name = "sys.PrintControl.RowOffset")]
		public string RowOffset { get; set; }

		[JsonPropertyName("sys.PrintControl.ColumnOffset")]
		[System.Runtime.Serialization.DataMember(Name = "sys.PrintControl.ColumnOffset")]
		public string ColumnOffset { get; set; }

		[JsonPropertyName("sys.PrintControl.Darkness")]
		[System.Runtime.Serialization.DataMember(Name = "sys.PrintControl.Darkness")]
		public string Darkness { get; set; }

		[JsonPropertyName("sys.PrintControl.Heat")]
		[System.Runtime.Serialization.DataMember(Name = "sys.PrintControl.Heat")]
		public string Heat { get; set; }

		[JsonPropertyName("sys.PrintControl.ReverseSpeed")]
		[System.Runtime.Serialization.DataMember(Name = "sys.PrintControl.ReverseSpeed")]
		public string ReverseSpeed { get; set; }

		[JsonPropertyName("sys.PrintControl.FeedSpeed")]
		[System.Runtime.Serialization.DataMember(Name = "sys.PrintControl.FeedSpeed")]
		public string FeedSpeed { get; set; }

		[JsonPropertyName("sys.PrintControl.PrintSpeed")]
		[System.Runtime.Serialization.DataMember(Name = "sys.PrintControl.PrintSpeed")]
		public string PrintSpeed { get; set; }

		[JsonPropertyName("sys.PrintControl.SlewSpeed")]
		[System.Runtime.Serialization.DataMember(Name = "sys.PrintControl.SlewSpeed")]
		public string SlewSpeed { get; set; }

		[JsonPropertyName("sys.PrintControl.BackupDelay")]
		[System.Runtime.Serialization.DataMember(Name = "sys.PrintControl.BackupDelay")]
		public string BackupDelay { get; set; }

		[JsonPropertyName("sys.PrintControl.ColumnAdjust")]
		[System.Runtime.Serialization.DataMember(Name = "sys.PrintControl.ColumnAdjust")]
		public string ColumnAdjust { get; set; }

		[JsonPropertyName("sys.PrintControl.PresentAdjust")]
		[System.Runtime.Serialization.DataMember(Name = "sys.PrintControl.PresentAdjust")]
		public string PresentAdjust { get; set; }

		[JsonPropertyName("sys.PrintControl.RowAdjust")]
		[System.Runtime.Serialization.DataMember(Name = "sys.PrintControl.RowAdjust")]
		public string RowAdjust { get; set; }

		[JsonPropertyName("sys.PrintControl.Contrast")]
		[System.Runtime.Serialization.DataMember(Name = "sys.PrintControl.Contrast")]
		public string Contrast { get; set; }

	}
	}
