using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.Printers.EpsonPrinter
{
    /// <summary>
    /// Represents the payload structure for Epson printer print settings attributes.
    /// </summary>
    [DataContract]
    public class EpsonPrintSettingsDetails
    {
        /// <summary>
        /// Accumulative Line Feed
        /// </summary>
        [DataMember(Name = "PrinterInfo.AccumulativeLineFeed")]
        [JsonPropertyName("PrinterInfo.AccumulativeLineFeed")]
        public string AccumulativeLineFeed { get; set; }

        /// <summary>
        /// Accumulative Head Replacement
        /// </summary>
        [DataMember(Name = "PrinterInfo.AccumulativeHeadEnergizations")]
        [JsonPropertyName("PrinterInfo.AccumulativeHeadEnergizations")]
        public string AccumulativeHeadEnergizations { get; set; }

        /// <summary>
        /// Accumulative Line Feed after Head Replacement
        /// </summary>
        [DataMember(Name = "PrinterInfo.AccumulativeLineFeedHeadReplaced")]
        [JsonPropertyName("PrinterInfo.AccumulativeLineFeedHeadReplaced")]
        public string AccumulativeLineFeedHeadReplaced { get; set; }

        /// <summary>
        /// Accumulative Auto Cutter
        /// </summary>
        [DataMember(Name = "PrinterInfo.AccumulativeAutoCutter")]
        [JsonPropertyName("PrinterInfo.AccumulativeAutoCutter")]
        public string AccumulativeAutoCutterOperations { get; set; }

        /// <summary>
        /// Accumulative Printer operations
        /// </summary>
        [DataMember(Name = "PrinterInfo.AccumulativePrinterOperations")]
        [JsonPropertyName("PrinterInfo.AccumulativePrinterOperations")]
        public string AccumulativePrinterOperations { get; set; }

        /// <summary>
        /// Resettable Line Feed
        /// </summary>
        [DataMember(Name = "PrinterInfo.ResetableLineFeed")]
        [JsonPropertyName("PrinterInfo.ResetableLineFeed")]
        public string ResetableLineFeed { get; set; }

        /// <summary>
        /// Resettable Head Replacement
        /// </summary>
        [DataMember(Name = "PrinterInfo.ResetableHeadEnergizations")]
        [JsonPropertyName("PrinterInfo.ResetableHeadEnergizations")]
        public string ResetableHeadEnergizations { get; set; }

        /// <summary>
        /// Resettable Line Feed after Resettable Head Replacement
        /// </summary>
        [DataMember(Name = "PrinterInfo.ResetableLineFeedHeadReplaced")]
        [JsonPropertyName("PrinterInfo.ResetableLineFeedHeadReplaced")]
        public string ResetableLineFeedHeadReplaced { get; set; }

        /// <summary>
        /// Resettable AutoCutter Operations
        /// </summary>
        [DataMember(Name = "PrinterInfo.ResetableAutoCutterOperations")]
        [JsonPropertyName("PrinterInfo.ResetableAutoCutterOperations")]
        public string ResetableAutoCutterOperations { get; set; }

        /// <summary>
        /// Resettable Printer Operations
        /// </summary>
        [DataMember(Name = "PrinterInfo.ResetablePrinterOperations")]
        [JsonPropertyName("PrinterInfo.ResetablePrinterOperations")]
        public string ResetablePrinterOperations { get; set; }

        /// <summary>
        /// Paper Used in Automatic Paper Cut
        /// </summary>
        [DataMember(Name = "PrinterInfo.AutomaticPaperCut")]
        [JsonPropertyName("PrinterInfo.AutomaticPaperCut")]
        public string AutomaticPaperCut { get; set; }

        /// <summary>
        /// Paper Used in Automatic Line Feed
        /// </summary>
        [DataMember(Name = "PrinterInfo.AutomaticLineFeed")]
        [JsonPropertyName("PrinterInfo.AutomaticLineFeed")]
        public string AutomaticLineFeed { get; set; }

        /// <summary>
        /// Print Density
        /// </summary>
        [DataMember(Name = "PrinterInfo.PrintDensity")]
        [JsonPropertyName("PrinterInfo.PrintDensity")]
        public string PrintDensity { get; set; }

        /// <summary>
        /// High Quality vs Paper Saving
        /// </summary>
        [DataMember(Name = "PrinterInfo.PaperSaving")]
        [JsonPropertyName("PrinterInfo.PaperSaving")]
        public string PaperSaving { get; set; }
    }
}
