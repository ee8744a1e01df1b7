namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// A client HTTP error.
    /// </summary>
    public class HttpError
    {
        /// <summary>
        /// Gets or sets the error code.
        /// </summary>
        [JsonProperty("code")]
        public string? Code { get; set; }

        /// <summary>
        /// Gets or sets message.
        /// </summary>
        [JsonProperty("message")]
        public string? Message { get; set; }

        /// <summary>
        /// Gets or sets parameters.
        /// </summary>
        [JsonProperty("parameters")]
        public string? Parameters { get; set; }

        /// <summary>
        /// Gets or sets error code in a second way.
        /// </summary>
        [JsonProperty("error")]
        public string? Error
        {
            // "error" and "code" share one backing value, so whichever key the JSON sends fills
            // Code. If both are present, the later one read wins.
            get { return this.Code; }
            set { this.Code = value; }
        }

        /// <summary>
        /// Gets or sets error description in a second way.
        /// </summary>
        [JsonProperty("error_description")]
        public string? ErrorDescription
        {
            // "error_description", "description" and "message" all map to Message. The last one
            // deserialized overwrites the others.
            get { return this.Message; }
            set { this.Message = value; }
        }

        /// <summary>
        /// Gets or sets description in a second way.
        /// </summary>
        [JsonProperty("description")]
        public string? Description
        {
            get { return this.Message; }
            set { this.Message = value; }
        }
    }
}
