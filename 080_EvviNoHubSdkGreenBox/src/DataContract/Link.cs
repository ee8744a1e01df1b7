using Newtonsoft.Json;

namespace EvviNo.Hub.Sdk.GreenBox.DataContract
{
    /// <summary>
    /// Holds information about the link and rel of a web service
    /// </summary>
    /// <remarks>
    /// Example JSON
    /// <code>
    /// {
    ///   "href": "{baseUrl}/SampleApps_2015.1.7/Install.aspx",
    ///   "rel": "Install"
    /// }
    /// </code>
    /// </remarks>
    public class Link
    {
        /// <summary>
        /// Gets or sets the relation.
        /// </summary>
        /// <value>The relation.</value>
        [JsonProperty(PropertyName = "rel")]
        public string? Relation { get; set; }

        /// <summary>
        /// Gets or sets the hyperlink.
        /// </summary>
        /// <value>The hyperlink.</value>
        [JsonProperty(PropertyName = "href")]
        public string? HRef { get; set; }
    }
}
