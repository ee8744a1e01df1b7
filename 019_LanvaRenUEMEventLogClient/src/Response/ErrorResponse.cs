/*
 * Error body in which JSON "code" maps to ErrorCode, "title" to Message, and "errors" maps each
 * key to an array of strings.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LanvaRen.UEM.EventLog.Client.Response;

public class ErrorResponse
{
    [JsonProperty("code")]
    public int ErrorCode { get; set; }

    [JsonProperty("title")]
    public string Message { get; set; }

    [JsonProperty("errors")]
    public IDictionary<string, string[]> Errors { get; set; }
}
