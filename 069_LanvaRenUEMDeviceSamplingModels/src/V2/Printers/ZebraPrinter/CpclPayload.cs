using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.Printers.ZebraPrinter
{
    /// <summary>
    /// Payload of Cpcl interrogators.
    /// </summary>
    [DataContract]
    public class CpclPayload
    {
        /// <summary>
        /// Gets or sets media sense mode.
        /// </summary>
        [JsonPropertyName("media.sense_mode")]
        [DataMember(Name = "media.sense_mode")]
        public string MediaSenseMode { get; set; }

        /// <summary>
        /// Gets or sets media top offset.
        /// </summary>
        [JsonPropertyName("media.tof")]
        [DataMember(Name = "media.tof")]
        public string MediaTof { get; set; }

        /// <summary>
        /// Gets or sets media type.
        /// </summary>
        [JsonPropertyName("media.type")]
        [DataMember(Name = "media.type")]
        public string MediaType { get; set; }

        /// <summary>
        /// Gets or sets the direct thermal print mode.
        /// </summary>
        [JsonPropertyName("media.printmode")]
        [DataMember(Name = "media.printmode")]
        public string MediaPrintMode { get; set; }

        /// <summary>
        /// Gets or sets the feed length.
        /// </summary>
        [JsonPropertyName("media.feed_length")]
        [DataMember(Name = "media.feed_length")]
        public string MediaFeedLength { get; set; }

        /// <summary>
        /// Gets or sets the amount of extra paper, in dots, to feed when you exceed the length of the sensed media.
        /// </summary>
        [JsonPropertyName("media.feed_skip")]
        [DataMember(Name = "media.feed_skip")]
        public string MediaFeedSkip { get; set; }

        /// <summary>
        /// Gets or sets the SGD parameter that sets the printer buffer height.
        /// </summary>
        [JsonPropertyName("line_print.buffer_height")]
        [DataMember(Name = "line_print.buffer_height")]
        public string LinePrintBufferHeight { get; set; }
    }
}
