using Newtonsoft.Json;
using System.Collections.Generic;

namespace LanvaRen.UEM.IngestionService.Client.Response
{
    /// <summary>
    /// Object <c>ErrorResponse</c> represents a 400 response for all requests to
    /// Ingestion Service; indicating the Request object provided by the client is not valid in some way.
    /// </summary>
    public sealed class ErrorResponse
    {
        /// <summary>
        /// An Http status code returned from the service.
        /// </summary>
        [JsonProperty(PropertyName = "code")]
        public int ErrorCode { get; set; }

        /// <summary>
        /// A Http status code message such as Request Error or Internal Server Error
        /// </summary>
        [JsonProperty(PropertyName = "title")]
        public string Message { get; set; }
        
        /// <summary>
        /// Each item in the HTTP request inspected that has a value that has caused an error.
        /// Field names are the names as they appear in the expected request body.
        /// </summary>
        [JsonProperty(PropertyName = "errors")]
        public IDictionary<string, string[]> Errors { get; set; }
    }
}
