using Newtonsoft.Json;

namespace EvviNo.Hub.Sdk.GreenBox.DataContract
{
    /// <summary>
    /// Data Contract for SuiteTokenResponse
    /// </summary>
    public class SuiteTokenResponse
    {
        /// <summary>
        /// Gets or sets the suite token.
        /// </summary>
        /// <value>The suite token.</value>
        [JsonProperty(PropertyName = "suiteToken")]
        public string? SuiteToken { get; set; }
    }
}
