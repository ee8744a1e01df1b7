using Newtonsoft.Json;

namespace LanvaRen.UEM.IngestionService.Client.Response
{
    /// <summary>
    /// Object <c>FaultResponse</c> represents a collection of batched requests to
    /// Ingestion Service; holding the "identifier" as well as an error "message".
    /// </summary>
    public sealed class FaultResponse
    {
        /// <summary>
        /// Holds an identifer for errors which occur in a batch request
        /// </summary>
        [JsonProperty(PropertyName = "identifier")]
        public string Identifier { get; set; }

        /// <summary>
        /// A message reprsenting the error
        /// </summary>
        [JsonProperty(PropertyName = "message")]
        public string Message { get; set; }
    }
}
