using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Intel.Ccs.Collector.Models
{
    /// <summary>
    /// The error body of a rejected manifest post, read with System.Text.Json.
    /// </summary>
    public class ErrorResponse
    {
        [JsonPropertyName("message")]
        public string Message { get; set; }

        [JsonPropertyName("errors")]
        public List<ErrorDto> Errors { get; set; }
    }

    /// <summary>
    /// One error of a rejected manifest post.
    /// </summary>
    public class ErrorDto
    {
        [JsonPropertyName("code")]
        public string Code { get; set; }

        [JsonPropertyName("detail")]
        public string Detail { get; set; }
    }
}
