using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.Printers.ToshibaPrinter
{
    /// <summary>
    /// Represents the payload structure for Toshiba adjustment.
    /// </summary>
    [DataContract]
    public class ToshibaAdjustmentPayload
    {
        /// <summary>
        /// Feed mode
        /// Values: Head Feed Amount, Peeloff Length, Direct Thermal, X Coordinate
        /// </summary>
        [DataMember(Name = "Adjustment.Feed")]
        [JsonPropertyName("Adjustment.Feed")]
        public string AdjustmentFeed { get; set; }

        /// <summary>
        /// Peel Mode
        /// Values: Off On
        /// </summary>
        [DataMember(Name = "Adjustment.Peeloff")]
        [JsonPropertyName("Adjustment.Peeloff")]
        public string AdjustmentPeeloff { get; set; }

        /// <summary>
        /// X position mode
        /// Values: Top left Centering
        /// </summary>
        [DataMember(Name = "Adjustment.Xcoordinate")]
        [JsonPropertyName("Adjustment.Xcoordinate")]
        public string XCoordinate { get; set; }

        /// <summary>
        /// Direct Mode thermal
        /// Values: Off On
        /// </summary>
        [DataMember(Name = "Adjustment.DirectThemal")]
        [JsonPropertyName("Adjustment.DirectThemal")]
        public string DirectThermal { set; get; }
    }
}
