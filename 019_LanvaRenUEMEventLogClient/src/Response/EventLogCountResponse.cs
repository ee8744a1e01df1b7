/*
 * Count result: TotalCount is a long read from "total_count", alongside the status code, success
 * flag and error that other responses also carry.
 */
using Newtonsoft.Json;
using System.Net;

namespace LanvaRen.UEM.EventLog.Client.Response;

public class EventLogCountResponse : IResponse
{
    [JsonProperty("status_code")] public HttpStatusCode HttpStatusCode { get; set; }
    public bool IsSuccessful { get; set; }
    [JsonProperty("error")] public ErrorResponse Error { get; set; }
    [JsonProperty("total_count")] public long TotalCount { get; set; }
}
