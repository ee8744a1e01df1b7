namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Models
{
    using System.Collections.Generic;

    using Newtonsoft.Json;

    /// <summary>
    /// Defines haw http errors should be deserialized.
    /// </summary>
    public class HttpErrors
    {
        /// <summary>
        /// Gets or sets http errors.
        /// </summary>
        [JsonProperty("errors")]
        public List<HttpError>? Errors { get; set; }
    }
}
