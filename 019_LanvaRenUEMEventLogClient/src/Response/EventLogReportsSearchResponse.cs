/*
 * Point-in-time page that wraps an EventLogSearchResponse; HttpStatusCode and IsSuccessful carry
 * no JsonProperty, unlike the status_code mapping elsewhere.
 */
using Newtonsoft.Json;
using System.Net;

namespace LanvaRen.UEM.EventLog.Client.Response;

public class EventLogReportsSearchResponse : PitSearchResponse<EventLogSearchResponse>, IResponse
{
    public HttpStatusCode HttpStatusCode { get; set; }

    public bool IsSuccessful { get; set; }

    [JsonProperty("error")] public ErrorResponse Error { get; set; }
}
