/*
 * Newtonsoft-mapped result of a device action event search: a page of DeviceActionEvent items with
 * a separate total count, status code, success flag and error. IsSuccessful has no JsonProperty
 * and keeps its property name.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;

namespace LanvaRen.UEM.EventLog.Client.Response;

public class DeviceActionEventsSearchResponse : IResponse
{
    [JsonProperty("total_count")]
    public long TotalCount { get; set; }

    [JsonProperty("device_action_events")]
    public IReadOnlyCollection<DeviceActionEvent> DeviceActionEvents { get; set; }

    [JsonProperty("status_code")]
    public HttpStatusCode HttpStatusCode { get; set; }

    public bool IsSuccessful { get; set; }

    [JsonProperty("error")]
    public ErrorResponse Error { get; set; }
}

public class DeviceActionEvent
{
    [JsonProperty("action_uuid")]
    public Guid ActionUuid { get; set; }

    [JsonProperty("resource_uuid")]
    public string ResourceUuid { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("target")]
    public string Target { get; set; }

    [JsonProperty("action_details")]
    public string ActionDetails { get; set; }

    [JsonProperty("last_status")]
    public ActionStatus LastStatus { get; set; }

    [JsonProperty("status_reason")]
    public string StatusReason { get; set; }

    [JsonProperty("created_by")]
    public string CreatedBy { get; set; }

    [JsonProperty("created_on")]
    public DateTime CreatedOn { get; set; }

    [JsonProperty("attributes_data")]
    public Dictionary<string, KeyValuePair<string, string>> AttributesData { get; set; }
}
