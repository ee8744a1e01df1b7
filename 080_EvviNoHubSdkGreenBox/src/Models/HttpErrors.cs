/*
 * Wraps an error response whose errors array holds HttpError entries.
 */
using Newtonsoft.Json;

namespace EvviNo.Hub.Sdk.GreenBox.Models;

public class HttpErrors
{
    [JsonProperty(PropertyName = "errors")]
    public List<HttpError> Errors { get; set; }
}
