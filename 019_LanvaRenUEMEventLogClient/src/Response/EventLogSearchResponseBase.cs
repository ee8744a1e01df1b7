/*
 * Event list and total count shared by search responses; TotalCount is a long sent separately from
 * the EventLogs list.
 */
using LanvaRen.UEM.SchemaRegistry.V1.Uem;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LanvaRen.UEM.EventLog.Client.Response;

using EventLog = LanvaRen.UEM.SchemaRegistry.V1.Uem.EventLog;

public class EventLogSearchResponseBase
{
    [JsonProperty("event_logs")]
    public IReadOnlyCollection<EventLog> EventLogs { get; set; }

    [JsonProperty("total_count")]
    public long TotalCount { get; set; }
}
