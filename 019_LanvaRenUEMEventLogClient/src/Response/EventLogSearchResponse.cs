/*
 * Adds a status code, success flag and error to the event log list and total from
 * EventLogSearchResponseBase.
 */
using Newtonsoft.Json;
using System.Net;

namespace LanvaRen.UEM.EventLog.Client.Response;

public class EventLogSearchResponse : EventLogSearchResponseBase, IResponse
{
    [JsonProperty("status_code")] public HttpStatusCode HttpStatusCode { get; set; }
    public bool IsSuccessful { get; set; }
    [JsonProperty("error")] public ErrorResponse Error { get; set; }
}
