/*
 * Holds the serial port settings, namely baud rate, protocol, parity, data bits and stop bits, as
 * strings under "sys.RS232." keys, bound for both System.Text.Json and DataContract-based
 * serializers; a value such as "9600" stays text and is not validated here.
 */
using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.Printers.DataMaxPrinter
{
	[System.Runtime.Serialization.DataContract]
	public class DataMaxRS232Payload
	{
		[JsonPropertyName("sys.RS232.BaudRate")]
		[System.Runtime.Serialization.DataMember(Name = "sys.RS232.BaudRate")]
		public string BaudRate { get; set; }

		[JsonPropertyName("sys.RS232.Protocol")]
		[System.Runtime.Serialization.DataMember(Name = "sys.RS232.Protocol")]
		public string Protocol { get; set; }

		[JsonPropertyName("sys.RS232.Parity")]
		[System.Runtime.Serialization.DataMember(Name = "sys.RS232.Parity")]
		public string Parity { get; set; }

		[JsonPropertyName("sys.RS232.DataBits")]
		[System.Runtime.Serialization.DataMember(Name = "sys.RS232.DataBits")]
		public string DataBits { get; set; }

		[JsonPropertyName("sys.RS232.StopBits")]
		[System.Runtime.Serialization.DataMember(Name = "sys.RS232.StopBits")]
		public string StopBits { get; set; }

	}
}
