/*
 * Status, success flag and error for a cache clear; IsSuccessful lacks JsonProperty, so Newtonsoft
 * uses its property name.
 */
using Newtonsoft.Json;
using System.Net;

namespace LanvaRen.UEM.EventLog.Client.Response;

public class ClearSysLogConfigCacheResponse : IResponse
{
    [JsonProperty("status_code")] public HttpStatusCode HttpStatusCode { get; set; }
    public bool IsSuccessful { get; set; }
    [JsonProperty("error")] public ErrorResponse Error { get; set; }
}
